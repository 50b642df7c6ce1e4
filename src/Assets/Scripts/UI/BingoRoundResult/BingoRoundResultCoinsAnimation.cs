/*
 * Plays the coin reward for a round: the reward text counts up from 0 to the coin total over two
 * seconds while each coin image flies toward a target, then the coins snap back to their start.
 * Animate is a coroutine that runs the DOTween sequence built by AnimateSequence, waits for it to
 * finish and moves every coin back to the first coin's starting position.
 */
using System.Collections;
using DG.Tweening;
using TalreBex.AssetsManagment;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.BingoRoundResult
{
    public class BingoRoundResultCoinsAnimation : MonoBehaviour
    {
        [SerializeField] private RectTransform[] coinsMoveableRTs;
        [SerializeField] private Text coinsRewardText;
        [SerializeField] private RectTransform flyTarget;

        public void SetStartPosition()
        {
            coinsRewardText.text = "0";
        }

        private Sequence AnimateSequence(int coins)
        {
            // Reads element 0, so the coin array must hold at least one entry.
            var coinSize = coinsMoveableRTs[0].sizeDelta;
            var s = DOTween.Sequence();
            s.Join(DOTween.To(() => 0, (x) => { coinsRewardText.text = x.ToString(); }, coins, 2f));
            PlaySoundCoinsAdded();
            // Splits the two seconds across the coins and is passed with each coin's index; with 4
            // coins each gets 0.5.
            var delta = 2f / coinsMoveableRTs.Length;
            for (int i = 0; i < coinsMoveableRTs.Length; i++)
            {
                DotweenHelper.AnimateCurrencyFly(s, coinsMoveableRTs[i], flyTarget.anchoredPosition, new Vector2(54, 63), coinSize, delta, i);
            }
            s.Play();
            return s;
        }

        public IEnumerator Animate(int coins)
        {
            // A reward of zero or less plays no sound and moves no coin.
            if (coins > 0)
            {
                var coinsCp = coinsMoveableRTs[0].anchoredPosition;
                yield return AnimateSequence(coins).WaitForCompletion();
                foreach (var rt in coinsMoveableRTs)
                {
                    rt.anchoredPosition = coinsCp;
                }
            }
        }

        private void PlaySoundCoinsAdded()
        {
            var key = "ResultPanel.CoinsAdded";
            var path = Assets.Scripts.UI.Sound.SoundManger.Instance.GetPath(key);
            AudioGlobalManager.Instance.Audio.TryPlayEffect(path);
        }
    }
}
