/*
 * Sets up one bingo ball view: the called number becomes its text, and the column letter from
 * BingoColorsHelper picks both the text colour and the ball sprite.
 */
using Bingo;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Bingo
{
    public class BallWithNumber : MonoBehaviour
    {
        [SerializeField] private Image image;
        [SerializeField] private Text text;
        [SerializeField] private Sprite magentaBall;
        [SerializeField] private Sprite yellowBall;
        [SerializeField] private Sprite greenBall;
        [SerializeField] private Sprite blueBall;
        [SerializeField] private Sprite redBall;

        /// <summary>
        /// Public so BallsGrid can place the ball through its anchored position.
        /// </summary>
        public RectTransform rectTransform;

        public void Init(BingoRoundLogic.CalledBall numberStruct)
        {
            text.text = numberStruct.Number.ToString();
            // Defaults kept when the column matches none of the five cases: white text and no
            // sprite.
            var color = Color.white;
            Sprite sprite = null;
            switch (BingoColorsHelper.GetColorByValue(numberStruct.Number))
            {
                case BingoColors.B:
                    color = new Color(0.9f, 0.15f, 0.95f);
                    sprite = magentaBall;
                    break;
                case BingoColors.I:
                    color = new Color(0.9f, 0.7f, 0.25f);
                    sprite = yellowBall;
                    break;
                case BingoColors.N:
                    color = new Color(0.1f, 0.55f, 0.58f);
                    sprite = blueBall;
                    break;
                case BingoColors.G:
                    color = new Color(0.25f, 0.7f, 0.1f);
                    sprite = greenBall;
                    break;
                case BingoColors.O:
                    color = new Color(0.8f, 0.15f, 0.15f);
                    sprite = redBall;
                    break;
            }

            text.color = color;
            image.sprite = sprite;
        }
    }
}
