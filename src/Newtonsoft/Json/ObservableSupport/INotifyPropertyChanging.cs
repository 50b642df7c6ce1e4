namespace Newtonsoft.Json.ObservableSupport
{
#if (!NET35 && !NET20 && !NET40 && !PORTABLE40) || (UNITY_WSA || WINDOWS_PHONE) && !NET35 && !NET20
    /// <summary>
    /// Defines <see cref="PropertyChanging"/> event and trigger it.
    /// </summary>
    public interface INotifyPropertyChanging
    {
        /// <summary>
        /// Occurs when property changed.
        /// </summary>
        event PropertyChangingEventHandler PropertyChanging;
    }
#endif
}
