/*
 * Collects the screen key strings, each of the form Screen. followed by the screen name. The
 * StringConst attribute from the canvas library marks the class with the argument ui-key; the
 * strings themselves are compile-time constants.
 */
using TalreBex.UI.Canvas;

namespace Assets.Scripts.UI
{
    [StringConst("ui-key")]
    public static class ScreenKeys
    {
        public const string DownloadingScreen = "Screen.Downloading";
        public const string LoginScreen = "Screen.Login";
        public const string TransitionalScreen = "Screen.Transitional";
        public const string BingoScreen = "Screen.Bingo";
        public const string LobbyScreen = "Screen.Lobby";
        public const string BuyCardScreen = "Screen.BuyCard";
        public const string SlotLobbyScreen = "Screen.SlotLobby";
        public const string SlotScreen = "Screen.Slot";
    }
}
