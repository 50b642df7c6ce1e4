/*
 * Base for response models: the server's UTC time as a long, plus maintenance info that subclasses
 * inherit.
 */
using Assets.Scripts.Game.ApiModels.Data;

namespace Assets.Scripts.Game.ApiModels
{
    public class BaseResponseModel
    {
        public long ServerTimeUtc
        {
            get; set;
        }

        public MaintenanceData Maintenance
        {
            get; set;
        }
    }
}
