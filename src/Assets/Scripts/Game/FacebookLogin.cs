/*
 * Wraps the Facebook Unity SDK's callback-based login and profile calls in tasks. LoginTask runs
 * Init, which initializes the SDK if needed and then calls Login. Login, or OnLoginComplete after
 * the login dialog, settles a shared TaskCompletionSource with the access token, a cancellation or
 * an error. GetProfile separately queries the Graph "/me" endpoint and maps the returned name, id
 * and email into a Profile.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;


namespace Assets.Scripts.Game
{
    public class FacebookLogin
    {
        /// <summary>
        /// GetProfile fills only userName, userId and userEmail; token stays null.
        /// </summary>
        public class Profile
        {
            public string userName { get; set; }
            public string userId   { get; set; }
            public string userEmail { get; set; }
            public string token     { get; set; }



        }

        #region Members
        /// <summary>
        /// Shared by Init and the SDK callbacks; Init replaces it on every LoginTask call, so
        /// callbacks settle whichever source is current.
        /// </summary>
        private TaskCompletionSource<string> loginTcs;
        #endregion

        public FacebookLogin() { }

        #region Private Methods
        private void Init()
        {
            // Created before any SDK call so that OnInitComplete or OnLoginComplete always has a
            // source to settle.
            loginTcs = new TaskCompletionSource<string>();

            if (!Facebook.Unity.FB.IsInitialized)
            {
                Facebook.Unity.FB.Init(OnInitComplete, null);
            }
            else
            {
                Facebook.Unity.FB.ActivateApp();
                Login();
            }
        }

        private void OnInitComplete()
        {
            if (Facebook.Unity.FB.IsInitialized)
            {
                Facebook.Unity.FB.ActivateApp();
                Login();

            }
            else
            {
                // A failed SDK init faults the login task instead of leaving it pending forever.
                loginTcs.TrySetException(new Exception("OnInitComplete Failed"));
            }
        }

        private void Login()
        {
            // An existing session skips the login dialog and returns the cached token at once.
            if (!Facebook.Unity.FB.IsLoggedIn)
            {                
                var perms = new List<string>() { "public_profile", "email","user_location","user_birthday" };
                Facebook.Unity.FB.LogInWithReadPermissions(perms, OnLoginComplete);
            }
            else
            {
                var token = Facebook.Unity.AccessToken.CurrentAccessToken.TokenString;
                loginTcs.TrySetResult(token);
            }
        }

        private void OnLoginComplete(Facebook.Unity.ILoginResult result)
        {
            // Success is read from the SDK's login state; a dialog the user closed maps to a
            // cancelled task, and anything else becomes an exception carrying result.Error.
            if (Facebook.Unity.FB.IsLoggedIn)
            {
                var token = result.AccessToken.TokenString;
                loginTcs.TrySetResult(token);
            }
            else if (result.Cancelled)
            {
                loginTcs.TrySetCanceled();
            }
            else
            {
                loginTcs.TrySetException(new Exception(result.Error));
            }
        }
        #endregion

        public Task<Profile> GetProfile()
        {
            var tcs = new TaskCompletionSource<Profile>();

            Facebook.Unity.FB.API("/me", Facebook.Unity.HttpMethod.GET, (result) =>
            {
                string name = null;
                string userId = null;
                string userEmail = null;

                // A null result or dictionary, or a missing key, leaves that field null; the task
                // still completes with a Profile rather than faulting.
                if (result != null && result.ResultDictionary != null)
                {
                    var resultDictionary = result.ResultDictionary;
                    name = resultDictionary.ContainsKey("name") ? resultDictionary["name"].ToString() : null;
                    userId = resultDictionary.ContainsKey("id") ? resultDictionary["id"].ToString() : null;
                    userEmail = resultDictionary.ContainsKey("email") ? resultDictionary["email"].ToString() : null;
                }

                tcs.TrySetResult(new Profile()
                {
                    userName = name,
                    userId = userId,
                    userEmail = userEmail
                   
                });

            }, new Dictionary<string, string>() { { "locale", "en_US" }, { "fields", "name, email" } });
            return tcs.Task;
        }

        /// <summary>
        /// Each call starts a fresh login flow; the task completes with the access token string.
        /// </summary>
        public Task<string> LoginTask()
        {
            Init();
            return loginTcs.Task;
        }
    }

   

}    
