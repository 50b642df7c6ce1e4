/*
 * Named integer error codes 1001 to 1004 for access token and account states.
 */
namespace Assets.Scripts.Game
{
    public static class AppError
    {
        public static int Invalid_AccessToken = 1001;

        public static int Account_Disabled = 1002;

        public static int Account_Not_Exists = 1003;

        public static int NeedRefresh_AccessToken = 1004;
    }
}
