/*
 * Holds a user's account fields: access token, user and real names, email, guest flag, social id,
 * country, language and gender, plus a nested settings object.
 */
namespace Assets.Scripts.Game.ApiModels.Data
{
    public class UserData
    {
        public string AccessToken { get; set; }

        public string UserName { get; set; }

        public string UserEmail { get; set; }

        public bool IsGuest { get; set; }

        public string FacebookId { get; set; }

        public string UserId { get; set; }

        public string Country { get; set; }

        public string Language { get; set; }

        public string Gender { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public UserSettingsData Settings { get; set; }
    }
}
