/*
 * Per-player record of a named bonus and the integer UTC time it was last collected.
 */
namespace Assets.Scripts.Game.ApiModels.Data
{
    public class PlayerBonusItemData
    {
        public PlayerBonusItemData()
        { }

        public string Name
        {
            get; set;
        }

        public int LastCollectedDataTimeUtc
        {
            get; set;
        }
    }
}
