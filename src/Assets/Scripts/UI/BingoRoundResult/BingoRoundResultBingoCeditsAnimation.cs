/*
 * Shows the bingo-credits part of a round result: the reward text counts up from 0 to the awarded
 * amount over two seconds while each moveable icon flies toward a target. SetStartPosition resets
 * the text beforehand, and the Animate coroutine runs the sequence, waits for it, then puts the
 * icons back.
 */
using System.Collections;
using Assets.Scripts.UI.Sound;
using DG.Tweening;
using TalreBex.AssetsManagment;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.BingoRoundResult
{
    public class BingoRoundResultBingoCeditsAnimation:MonoBehaviour
    {
        [SerializeField]
        RectTransform [] bingoCreditsMoveableRTs;
        [SerializeField]
        private Text bingoCreditsRewardText;
        [SerializeField]
        RectTransform flyTarget;

        public void SetStartPosition()
        {
            bingoCreditsRewardText.text = "0";
        }

        private Sequence AnimateSequence(int bingoCredits)
        {
            // Reads the first icon's size (sizeDelta), not its position, and hands it to the fly
            // helper for every icon.
            Vector2 clonePosition = bingoCreditsMoveableRTs[0].sizeDelta;
            Sequence sequence = DOTween.Sequence();

            // The counter tween starts at 0 whatever the text shows, so the label climbs from 0 to
            // bingoCredits in 2 seconds.
            sequence.Join(
                    DOTween.To(() => 0,
                               (x) => { bingoCreditsRewardText.text = x.ToString(); },
                               bingoCredits,
                               2f));

            PlaySoundBingoCreditsAdded();

            // Spreads the icon flights across the 2-second count, e.g. 4 icons gives a 0.5 s step
            // passed with each index.
            float delay = 2f / bingoCreditsMoveableRTs.Length;
            for (var i = 0; i < bingoCreditsMoveableRTs.Length; i++)
            {
                DotweenHelper.AnimateCurrencyFly(sequence, bingoCreditsMoveableRTs[i], flyTarget.anchoredPosition,
                                                 new Vector2(53,62),clonePosition, delay, i);
            }

            sequence.Play();

            return sequence;
        }

        public IEnumerator Animate(int bingoCredits)
        {
            // Zero or negative credits skip everything, so the text keeps the "0" set by
            // SetStartPosition and no sound plays.
            if (bingoCredits > 0)
            {
                // Each icon is snapped to the first icon's recorded start after the flight, so a
                // later run starts from the same place.
                var bingoCreditsCp = bingoCreditsMoveableRTs[0].anchoredPosition;
                yield return AnimateSequence(bingoCredits).WaitForCompletion();

                foreach (var bg in bingoCreditsMoveableRTs)
                {
                    bg.anchoredPosition = bingoCreditsCp;
                }
            }
        }

        private void PlaySoundBingoCreditsAdded()
        {
            string key = "ResultPanel.BingoCreditsAdded";
            string path = SoundManger.Instance.GetPath(key);
            AudioGlobalManager.Instance.Audio.TryPlayEffect(path);
        }

    }
}
