/*
 * Records which game version the player rated and the integer rate given.
 */
namespace Assets.Scripts.Game.ApiModels.Data
{
    public class GameRateData
    {
        public GameRateData()
        {
        }

        public string RatedGameVersion
        {
            get; set;
        }

        public int Rate
        {
            get; set;
        }
    }
}
