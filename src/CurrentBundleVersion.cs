/// <summary>
/// Build version numbers. Unity's build step generates this class; this is its plain form.
/// </summary>
public static class CurrentBundleVersion
{
    public static readonly string BundleVersion = "1.18";
    public static readonly int AndoridBundleVersionCode = 18;
    public static readonly string IosBuildNumber = "18";
}
