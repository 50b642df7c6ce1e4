using System;

namespace Newtonsoft.Json.ObservableSupport
{
#if (!NET35 && !NET20) || (UNITY_WSA || WINDOWS_PHONE) && !NET35 && !NET20
    /// <summary>
    /// Defines <see cref="AddingNew"/> event and trigger it.
    /// </summary>
    /// <param name="sender">Object.</param>
    /// <param name="e">Event arguments.</param>
    public delegate void AddingNewEventHandler(Object sender, AddingNewEventArgs e);
#endif
}
