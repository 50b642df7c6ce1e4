/*
 * Plain holder for two integer conditions, a minimum level and a time.
 */
namespace Assets.Scripts.Game.ApiModels.Data
{
    public class ConditionsConfiguration
    {
        public int MinLevel { get; set; }
        public int Time { get; set; }
    }
}
