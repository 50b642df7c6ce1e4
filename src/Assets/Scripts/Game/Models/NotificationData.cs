/*
 * Holds the notification preference that NotificationSettings loads and saves.
 */
using TalreBex.Helpers;

namespace Assets.Scripts.Game.Models
{
    public class NotificationData
    {
        public NotificationData()
        {
        }

        public bool IsHourlyBonus { get; set; }
    }
}
