#if !NET20

namespace Newtonsoft.Json.ObservableSupport
{
#if (!NET35 && !NET20) || (UNITY_WSA || WINDOWS_PHONE) && !NET35 && !NET20
    /// <summary>
    /// Describes the action that caused a <see cref="CollectionChanged"/> event.
    /// </summary>
    public enum NotifyCollectionChangedAction
    {
        /// <summary>Add item to collection.</summary>
        Add = 0,
        /// <summary>Remove item from a collection.</summary>
        Remove = 1,
        /// <summary>Replace item in collection.</summary>
        Replace = 2,
        /// <summary>Move item.</summary>
        Move = 3,
        /// <summary>Reset collection.</summary>
        Reset = 4
    }
#endif
}
#endif
