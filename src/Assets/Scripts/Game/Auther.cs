/*
 * Keeps the player's login state and the PlayerAuthData record that GameStorage persists under the
 * key "PlayerAuthData". Init loads that record, or starts an empty one, and must complete before
 * any member that dereferences PlayerAuthData is used. Server responses pass through
 * HandleResponseAuther. On success it copies the returned user's fields into the record, saves it
 * and marks the player logged in; on account or token errors it wipes the stored record and marks
 * the player logged out. IsLogged raises IsAuthentificationChanged only when its value actually
 * changes.
 */
namespace Assets.Scripts.Game
{
    using Assets.Scripts.Game.ApiModels;
    using Assets.Scripts.Game.ApiModels.Data;
    using Assets.Scripts.Game.Events;
    using Assets.Scripts.Game.Models;
    using TalreBex;
    using TalreBex.Response;
    using TeldaRen;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;

    public class Auther
    {
        private bool isLogged;

        public Auther()
        {
        }

        private Task<PlayerAuthData> GetPlayerAuthData()
        {
            return GameStorage.GetData<PlayerAuthData>("PlayerAuthData");
        }

        private Task SavePlayerAuthData(PlayerAuthData playerAuthData)
        {
            return GameStorage.SaveData<PlayerAuthData>(playerAuthData, "PlayerAuthData");
        }

        public Task Init()
        {
            // Resetting here raises the change event if the player was logged in.
            this.IsLogged = false;
            return TaskHelpersThen.OkTaskVoid((Task)Task.FromResult<object>(null), () => TaskHelpersThen.OkVoid(this.GetPlayerAuthData(), task =>
            {
                if (task.Result != null)
                {
                    this.PlayerAuthData = task.Result;
                }
                else
                {
                    this.PlayerAuthData = new PlayerAuthData();
                }
            }, null), null);
        }

        public Task Logoff()
        {
            LLogger.Current.Debug("[Auther] Logoff");
            this.UserData = null;
            // The in-memory record keeps its other fields, while storage receives a fresh empty
            // record through Clean.
            this.PlayerAuthData.AccessToken = null;
            this.PlayerAuthData.UserName = null;
            this.PlayerAuthData.UserId = null;
            this.PlayerAuthData.UserData = null;
            this.PlayerAuthData.ProviderAuthDatas = null;
            // IsLogged drops to false in the continuation passed with Clean's task, not at once.
            return TaskHelpersThen.SThenVoid(this.Clean(), task1 =>
            {
                this.IsLogged = false;
                return task1;
            }, null);
        }

        public Task Clean()
        {
            return this.SavePlayerAuthData(new PlayerAuthData());
        }

        private Task Save()
        {
            return this.SavePlayerAuthData(this.PlayerAuthData);
        }

        public bool IsHasAccessToken()
        {
            return !string.IsNullOrEmpty(this.GetAccessToken());
        }

        public string GetAccessToken()
        {
            return (this.PlayerAuthData != null) ? this.PlayerAuthData.AccessToken : null;
        }

        public void HandleRegistration(bool isNewUser)
        {
            if (isNewUser)
            {
                this.PlayerAuthData.IsFirstSession = true;
                this.PlayerAuthData.RegistrateSecondsTimeStamp = GameApp.TimeSyncer.SecondsTimeStamp();
            }
            else
            {
                this.PlayerAuthData.IsFirstSession = false;
            }
            // The save task is not awaited, so this method returns before the record is written.
            this.Save();
        }

        public void HandleLogin()
        {
            // Changes only the in-memory record; nothing is saved here.
            this.PlayerAuthData.IsFirstSession = false;
        }

        /// <summary>
        /// Merges by provider Name: an existing entry takes the new UserData and UserId; otherwise
        /// the given object itself is added to the list.
        /// </summary>
        private void SetPtoviderData(ProviderAuthData providerAuthData)
        {
            if (this.PlayerAuthData.ProviderAuthDatas == null)
            {
                this.PlayerAuthData.ProviderAuthDatas = new List<ProviderAuthData>();
            }
            var proverData = (from element in this.PlayerAuthData.ProviderAuthDatas
                where element.Name == providerAuthData.Name
                select element).FirstOrDefault();
            if (proverData != null)
            {
                proverData.UserData = providerAuthData.UserData;
                proverData.UserId = providerAuthData.UserId;
            }
            else
            {
                this.PlayerAuthData.ProviderAuthDatas.Add(providerAuthData);
            }
        }

        public Task<T> HandleResponseAuther<T>(Task<T> task) where T: class
        {
            // A successful result counts only if it implements IUserData and carries a User;
            // otherwise control falls through to the error checks below.
            if (!task.IsFaulted)
            {
                var asIUserData = task.Result as IUserData;
                if ((asIUserData != null) && (asIUserData.User != null))
                {
                    this.UserData = asIUserData.User;
                    var userData = asIUserData.User;
                    this.PlayerAuthData.AccessToken = userData.AccessToken;
                    this.PlayerAuthData.FacebookId = userData.FacebookId;
                    this.PlayerAuthData.IsGuest = userData.IsGuest;
                    this.PlayerAuthData.UserName = userData.UserName;
                    this.PlayerAuthData.UserId = userData.UserId;
                    this.PlayerAuthData.Settings = userData.Settings;
                    this.PlayerAuthData.Country = userData.Country;
                    this.PlayerAuthData.Language = userData.Language;
                    this.PlayerAuthData.Gender = userData.Gender;
                    this.PlayerAuthData.FirstName = userData.FirstName;
                    this.PlayerAuthData.LastName = userData.LastName;
                    this.PlayerAuthData.UserEmail = userData.UserEmail;
                    LLogger.Current.SetParameter("UserId", userData.UserId);
                    
                    this.IsLogged = true;
                    // The caller gets the original task back, but only through the save chain.
                    return TaskHelpersThen.SThen<T>(this.Save(), task1 => task, null);
                }
            }
            
            ResponseException responseException = TalreBex.Response.TaskHelpers.GetResponseException(task);
            // Only these four error codes log the player out; any other failure is passed back
            // unchanged.
            if ((responseException != null) && ((((responseException.ErrorCode == AppError.Invalid_AccessToken) || (responseException.ErrorCode == AppError.Account_Disabled)) || (responseException.ErrorCode == AppError.Account_Not_Exists)) || (responseException.ErrorCode == AppError.NeedRefresh_AccessToken)))
            {
                LLogger.Current.Error("[Auther] HandleResponseAuther", responseException);
                this.IsLogged = false;
                // Storage is reset to an empty record, while the in-memory record is left as it
                // is.
                return TaskHelpersThen.SThen<T>(this.Clean(), task1 => task, null);
            }
            
            return task;
        }

        public PlayerAuthData PlayerAuthData { get; private set; }

        public UserData UserData { get; private set;}

        public event GameEventHandler<object> IsAuthentificationChanged;

        protected virtual void OnIsAuthentificationChanged(object e)
        {
            GameEventHandler<object> handler = this.IsAuthentificationChanged;
            if (handler != null)
            {
                handler(e);
            }
        }

        public bool IsLogged
        {
            get
            {
                return this.isLogged;
            }
            private set
            {
                // Assigning the same value raises no event.
                if (value != this.isLogged)
                {
                    this.isLogged = value;
                    this.OnIsAuthentificationChanged(null);
                }
            }
        }
    }
}
