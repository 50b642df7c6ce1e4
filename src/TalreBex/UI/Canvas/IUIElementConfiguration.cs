/*
 * Declares a UI element's id, type and template. It also defines enums for show states and popup
 * results; Ok is explicitly zero, so it is the default PopupResult.
 */
using System;
using TalreBex.Helpers;

namespace TalreBex.UI.Canvas
{
    public interface IUIElementConfiguration
    {
        string Id { get; }
        string Type { get; }
        string Template { get; }
    }

        public enum ShowStateType
        {
            OnShowing,
            Visible,
            OnHidding,
            Hide
        }
 
        public enum PopupResult
        {
            Ok = 0,
            Cancel,
            Close,

        }


}
