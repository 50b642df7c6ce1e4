/*
 * Loads notification preferences from storage under the "NotificationData" key, falling back to a
 * default when none are stored, and writes them back on Save. The property setter is private, so
 * callers change fields on the loaded object and then call Save. Init has to finish first,
 * otherwise Save writes a null NotificationData.
 */
using System.Threading.Tasks;
using Assets.Scripts.Game.Models;
using TalreBex;
using TalreBex.Helpers;
using TeldaRen;

namespace Assets.Scripts.Game
{
    public class NotificationSettings
    {
        public NotificationSettings()
        {
            
        }
        #region storages

        Task<NotificationData> GetNotificationSettingData()
        {
            return GameStorage.GetData<NotificationData>("NotificationData");
        }

        Task SaveNotificationSettingData(NotificationData notificationData)
        {
            return GameStorage.SaveData<NotificationData>(notificationData, "NotificationData");
        }

        #endregion 

        public NotificationData NotificationData { get; private set; }
        
        public Task Init()
        {
            return Task.FromResult<object>(null)
                         .OkTaskVoid(() => GetNotificationSettingData()
                         .OkVoid((task) => {
                             // A null result is treated as nothing stored yet, and the default
                             // turns the hourly bonus notification on.
                             if (task.Result != null) {
                                 NotificationData = task.Result;
                             }
                             else {
                                 NotificationData = new NotificationData() {
                                     IsHourlyBonus = true
                                 };
                             }
                         }));
        }
        
        /// <summary>
        /// Writes the current object as a whole under the same key that Init reads.
        /// </summary>
        public Task Save()
        {
            return SaveNotificationSettingData(NotificationData);
        }
    }
}
