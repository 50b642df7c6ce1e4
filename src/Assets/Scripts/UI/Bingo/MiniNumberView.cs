/*
 * An empty component whose Init takes a card cell and does nothing.
 */
using static Bingo.BingoRoundLogic;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Bingo
{
    public class MiniNumberView : MonoBehaviour
    {
        public void Init(CardCell c)
        {
        }
    }
}
