/*
 * Shows one reward entry: Init records the reward type from its settings as the entry's key and
 * puts the settings' icon sprite on its image.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Components
{
    public class TreasureChestLinkRewardItem : MonoBehaviour
    {
        [SerializeField]
        private Image Icon;

        private string key;

        public void Init(TreasureChestLinkRewardSettings settings)
        {
            key = settings.RewardType;
            Icon.sprite = settings.Icon;
        }

        public void SetData(TreasureChestRewardItemInput input)
        {

        }
    }
}
