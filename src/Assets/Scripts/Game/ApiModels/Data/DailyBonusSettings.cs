/*
 * Holds two integer timing values: one for the daily bonus and one for its notification.
 */
namespace Assets.Scripts.Game.ApiModels.Data
{
    public class DailyBonusSettings
    {
        public DailyBonusSettings()
        {
        }

        public int DailyBonusTime
        {
            get; set;
        }

        public int DailyBonusNotificationTime
        {
            get; set;
        }
    }
}
