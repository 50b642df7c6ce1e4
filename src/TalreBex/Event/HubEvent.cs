/*
 * Event identifiers kept as numeric strings, so they compare as text. Codes 2000 to 2005 pair
 * start and end for blocking, obscuring and long-running work, 2006 and 2007 cover popups, and
 * 4000 to 4002 cover bundle loading with progress between.
 */
namespace TalreBex.Event
{
    public static class HubEvent
    {
        public const string ScreenBlockingActionStarted = "2000";
        public const string ScreenBlockingActionEnded = "2001";

        public const string ScreenObscuringActionStarted = "2002";
        public const string ScreenObscuringActionEnded = "2003";

        public const string LongRuningProcessStarted = "2004";
        public const string LongRuningProcessEnded = "2005";

        public const string PopupAppeared = "2006";
        public const string PopupDisappeared = "2007";

        public const string BundleLoadStarted = "4000";
        public const string BundleLoadProgress = "4001";
        public const string BundleLoadEnded = "4002";
    }
}
