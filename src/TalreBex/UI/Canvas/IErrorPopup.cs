/*
 * Popup whose displayed message is set through SetText.
 */
using UnityEngine;
using TalreBex.UI.Canvas;

namespace TalreBex.UI.Canvas
{

    public interface IErrorPopup
    {
        void SetText( string text );
    }
}
