/*
 * Local notification entry identified by Name, with the title and message text to show.
 */
namespace Assets.Scripts.Game.ApiModels.Data
{
    public class NotificationItem
    {
        public NotificationItem()
        {
        }

        public string Name
        {
            get; set;
        }

        public string Title
        {
            get; set;
        }

        public string Message
        {
            get; set;
        }
    }
}
