namespace Newtonsoft.Json.Utilities
{
#if !HAVE_LINQ
    /// <summary>
    /// Represents a trivial delegate.
    /// </summary>
    public delegate object D1();
#endif
}
