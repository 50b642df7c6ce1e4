#if !NET20

namespace Newtonsoft.Json.ObservableSupport
{
#if (!NET35 && !NET20) || (UNITY_WSA || WINDOWS_PHONE) && !NET35 && !NET20
    /// <summary>
    /// Defines <see cref="CollectionChanged"/> event and trigger it.
    /// </summary>
    public interface INotifyCollectionChanged
    {
        /// <summary>
        /// Occurs when collection has been changed.
        /// </summary>
        event NotifyCollectionChangedEventHandler CollectionChanged;
    }
#endif
}
#endif
