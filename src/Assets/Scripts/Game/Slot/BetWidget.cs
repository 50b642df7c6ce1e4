/*
 * Shows the current bet as formatted text. Assigning CurrentBet, directly or through UpdateValue,
 * stores the number and rewrites the label at once, with no animation.
 */
using Assets.Scripts.UI.Utils;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game.Slot
{
    public class BetWidget : MonoBehaviour
    {
        [SerializeField] private Text valueText;

        private int value;

        public void UpdateValue(int newValue)
        {
            CurrentBet = newValue;
        }

        public int CurrentBet
        {
            get
            {
                return value;
            }
            set
            {
                this.value = value;
                valueText.text = TextFormatUtils.FormatNumber(this.value, false, 1000000, 1000);
            }
        }
    }
}
