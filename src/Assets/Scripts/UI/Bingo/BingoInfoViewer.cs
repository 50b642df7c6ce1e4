/*
 * Each frame, shows the player and card counts of the active bingo round once the round has
 * started and the player has joined; otherwise it clears them. When the number of bingos left
 * changes, it updates the won text and plays a numbered sound for 1 to 15 left. While 10 or fewer
 * remain, it pulses the text with a looping scale animation.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using JetBrains.Annotations;
using TalreBex;
using TalreBex.AssetsManagment;
using TeldaRen;
using Bingo;
using Assets.Scripts.UI.Bingo.Chat;
using Assets.Scripts.UI.Sound;

namespace Assets.Scripts.UI.Bingo
{
    public class BingoInfoViewer : MonoBehaviour
    {
        [SerializeField] private Text bingoLeftText;
        [SerializeField] private Text playersCount;
        [SerializeField] private Text cardCount;
        [SerializeField] private ChatView chat;
        [SerializeField] private RectTransform bingoLeftRT;
        private Sequence seq;
        private int lastBingosLeft;

        public void Init()
        {
            chat.Init();
        }

        [UsedImplicitly]
        private void Update()
        {
            IBingoIsland bingoIsland = GameLogic.Instance.BingoIsland;
            BingoRound bingoRound = bingoIsland.ActiveBingoRound;

            if (bingoRound.RoundStartMilliseconds > 0 && bingoRound.IsPlayerJoint)
            {
                playersCount.text = bingoRound.PlayersCount.ToString();
                cardCount.text = bingoRound.CardsCount.ToString();

                // Unity's overloaded bool is false when the Text is unassigned or destroyed, which
                // skips the bingo text entirely.
                if (bingoLeftText)
                {
                    AddBingoLeftAnimation(bingoRound);
                }
            }
            else
            {
                playersCount.text = null;
                cardCount.text = null;
            }
        }

        private void PlaySoundBingoLeft(int bingosLeft)
        {
            const string elementName = "BingoLeft";
            string key = string.Format("{0}.{1}", elementName, bingosLeft);
            SoundManger soundManger = LSingleton<SoundManger>.Instance;
            string path = soundManger.GetPath(key);
            AudioGlobalManager audio = LSingleton<AudioGlobalManager>.Instance;
            audio.Audio.TryPlayEffect(path, false);
        }

        private void AddBingoLeftAnimation(BingoRound round)
        {
            int bingosLeft = round.BingosLeft;
            int totalBingoWinLimit = round.TotalBingosWinLimit;
            int remainedBingoLimit = totalBingoWinLimit - bingosLeft;
            // Runs only when the value changes. lastBingosLeft starts at 0, so a first reading of
            // 0 leaves the text unwritten.
            if (lastBingosLeft == bingosLeft)
            {
                return;
            }
            else
            {
                lastBingosLeft = bingosLeft;
            }

            bool animate = (bingosLeft <= 10);

            if (bingosLeft < 16 && bingosLeft > 0)
            {
                PlaySoundBingoLeft(bingosLeft);
            }

            // With a limit of 30 and 12 left, this reads "18/30 Bingos Won!".
            bingoLeftText.text = remainedBingoLimit + "/" + totalBingoWinLimit + " Bingos Won!";

            if (!animate)
            {
                if (seq != null)
                {
                    // Ends the endless looping before completing and killing the pulse. The scale
                    // is then reset so the text is not left enlarged.
                    seq.SetLoops(1);
                    seq.Complete();
                    seq.Kill();
                    seq = null;
                }

                bingoLeftRT.localScale = Vector3.one;
                return;
            }

            // Built once and left looping (SetLoops(-1)) through later changes: up to 1.1x in
            // 0.15s, back to 1x in 0.3s.
            if (seq == null)
            {
                seq = DOTween.Sequence();

                seq.Append(bingoLeftRT.DOScale(1.1f, 0.15f).SetEase(Ease.Linear));
                seq.Append(bingoLeftRT.DOScale(1, 0.3f).SetEase(Ease.Linear));

                seq.SetLoops(-1);

                seq.Play();
            }
        }
    }
}
