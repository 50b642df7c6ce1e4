/*
 * Declares a lobby button that takes its PopupInstance through Init, exposes it along with type
 * and template strings as read-only properties, and offers UpdateState to refresh itself.
 */
using Assets.Scripts.Game.Popups;

namespace Assets.Scripts.UI.Popups
{
    public interface IFastLobbyButton
    {
        string Type { get; }
        string Template { get; }
        PopupInstance PopupInstance { get; }

        void Init(PopupInstance popupInstance);
        void UpdateState();
    }
}
