/*
 * Serializable records of a signed-in player: access token and ids, guest and first-session flags,
 * profile fields, settings, and one ProviderAuthData per linked sign-in provider, carrying that
 * provider's user id and its own user data.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Game.ApiModels.Data;

namespace Assets.Scripts.Game.Models {
    [Serializable]
    public class PlayerAuthData {

        public PlayerAuthData() {
        }

        public string AccessToken { get; set; }
        public string UserName { get; set; }
        public string UserId { get; set; }
        public bool IsGuest { get; set; }
        public bool IsFirstSession { get; set; }
        /// <summary>
        /// Registration time as a seconds timestamp, held in an int.
        /// </summary>
        public int RegistrateSecondsTimeStamp { get; set; }
        public string FacebookId { get; set; }
        /// <summary>
        /// Typed as object so any payload shape fits; readers must cast it themselves.
        /// </summary>
        public object UserData { get; set; }

        public string Country { get; set; }
        public string Language { get; set; }
        public string Gender { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string UserEmail { get; set; }

        public UserSettingsData Settings { get; set; }
        public List<ProviderAuthData> ProviderAuthDatas { get; set; }
    }

    [Serializable]
    public class ProviderAuthData {

        public ProviderAuthData() {
        }
        
        public string Name { get; set; }
        public string UserId { get; set; }
        public object UserData { get; set; }
        
    }
}
