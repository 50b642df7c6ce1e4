/*
 * Shows the latest called balls of the active bingo round as a row of at most five. Each frame,
 * Update compares the round's called-ball count with how many balls it has already applied. New
 * balls come from BallsPool, start left of the row and slide into place when exactly one has
 * arrived. The newest number is voiced, and balls pushed past five return to the pool. Init must
 * run and isInited must be true before Update does anything.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Assets.Scripts.UI.Screens;
using Assets.Scripts.UI.Sound;
using Bingo;
using DG.Tweening;
using JetBrains.Annotations;
using TalreBex;
using TalreBex.AssetsManagment;
using TeldaRen;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Bingo
{
    public class BallsGrid : MonoBehaviour
    {
        [SerializeField] private BallWithNumber ballPrefab;
        [SerializeField] private GridLayoutGroup grid;
        [SerializeField] private Button hideAllBallsButton;
        [SerializeField] private BallsHistory allBallsView;
        [SerializeField] private BallsPool ballsPool;

        /// <summary>
        /// Final spots, newest first: SetCorrectPositions gives the last ball in the list index 0
        /// and the oldest the highest index.
        /// </summary>
        private readonly Vector2[] positions = new Vector2[] {
            new Vector2(-140f, 1.75f),new Vector2(-40f,1.75f),
            new Vector2(60, 1.75f),new Vector2(160,1.75f),
            new Vector2(280f,1.75f)};

        public bool isInited;
        private readonly Vector2 startPosition = new Vector2(-240, 1.75f);
        private readonly List<BallWithNumber> balls = new List<BallWithNumber>();
        private BingoRound bingoRound;
        /// <summary>
        /// Cached after the first read; Init clears it so the next read picks up the current active
        /// round.
        /// </summary>
        private BingoRound Round => bingoRound ?? (bingoRound = GameLogic.Instance.BingoIsland.ActiveBingoRound);
        private float timer = 0.8f;
        private Sequence seq;
        private BingoScreen bingoScreen;
        private int appliedBallCount;

        [UsedImplicitly]
        void OnDestroy()
        {
        }

        public void Init(BingoScreen bingoScreen)
        {
            this.bingoScreen = bingoScreen;
            // A fresh sequence is completed at once so seq is never null when Update calls
            // Complete.
            this.seq = DOTween.Sequence();
            this.bingoRound = null;
            // Starting from zero, the first Update after Init applies every ball already called,
            // without animation if there is more than one.
            this.appliedBallCount = 0;
            this.seq.Complete();
            for (int i = 0; i < balls.Count; i++)
            {
                ballsPool.PoolObject(balls[i]);
            }

            balls.Clear();
            allBallsView.gameObject.SetActive(false);
            allBallsView.Init();
        }

        public void OnShowBallsHistoryClick()
        {
            EventTrackingManager.UiInteraction("history", "open", string.Empty, gameObject);
            PlaySoundBingoPopupOpen();
            allBallsView.Show();
        }

        [UsedImplicitly]
        void Update()
        {
            if (!isInited)
            {
                return;
            }
            ReadOnlyCollection<BingoRoundLogic.CalledBall> calledBalls = Round.CalledBalls;
            if (appliedBallCount < calledBalls.Count)
            {
                bingoScreen.CheckDaubNotifications();
                // Finishes any slide still running before more balls arrive.
                this.seq.Complete();

                // True only when exactly one new ball came since the last frame; when catching up
                // on several, they are placed directly.
                bool isAnimate = (calledBalls.Count - appliedBallCount <= 1);
                PlaySoundCalledBall(calledBalls[calledBalls.Count - 1]);

                for (var i = appliedBallCount; i < calledBalls.Count; i++)
                {
                    this.GetBallFromPool(calledBalls[i], isAnimate);
                }

                appliedBallCount = calledBalls.Count;
            }
        }
        
        private void PlaySoundCalledBall(BingoRoundLogic.CalledBall calledBall)
        {
            const string elementName = "CalledBalls";
            // For number 42 the key is "CalledBalls.42", which SoundManger maps to a path.
            string key = string.Format("{0}.{1}", elementName, calledBall.Number);
            SoundManger soundManger = LSingleton<SoundManger>.Instance;
            string path = soundManger.GetPath(key);
            AudioGlobalManager audio = LSingleton<AudioGlobalManager>.Instance;
            audio.Audio.TryPlayVoice(path, false);
		}
        
		private void PlaySoundBingoPopupOpen()
		{
			SoundManger soundManger = LSingleton<SoundManger>.Instance;
            const string soundKey = "BingoPopup.PopupOpen";
			string path = soundManger.GetPath(soundKey);

			LSingleton<AudioGlobalManager>.Instance.Audio.TryPlayEffect(path, false);
		}

        private void GetBallFromPool(BingoRoundLogic.CalledBall calledBall, bool isAnimate)
        {
            // Snaps the existing balls to their final spots before a new one joins.
            SetCorrectPositions();

            BallWithNumber newBall = ballsPool.Get();

            balls.Add(newBall);
            newBall.transform.SetParent(grid.transform);
            newBall.transform.localScale = Vector3.one;

            // Starts at x -240, one step left of the newest spot. The slide moves each ball +110
            // and then -10, a net 100 to the right.
            newBall.rectTransform.anchoredPosition = startPosition;
            newBall.Init(calledBall);

            // Once a sixth ball is added, the oldest one (index 0) goes back to the pool.
            if (balls.Count > 5)
            {
                var ball = balls[0];
                ballsPool.PoolObject(ball);
                balls.Remove(ball);
            }
            if (isAnimate)
            {
                seq = DOTween.Sequence();

                FormSequence();
                seq.Play();
            }
            else
            {
                SetCorrectPositions();
            }
        }

        private void FormSequence()
        {
            int ballsCount = balls.Count;
            MoveBalls(ballsCount);
        }

        private void SetCorrectPositions()
        {
            for (int i = 0; i < balls.Count; i++)
            {
                var correctPositionIndex = balls.Count - 1 - i;
                balls[i].rectTransform.anchoredPosition = positions[correctPositionIndex];
            }
        }

        private void MoveBalls(int count)
        {
            // Ball i starts i*localTimer after the first and moves for 5*localTimer, so the
            // sequence lasts (count+4)*localTimer, which equals timer. With five balls, localTimer
            // = 0.8/9 ≈ 0.089s and each move takes ≈0.444s. The last ball starts at ≈0.356s and
            // ends at 0.8s.
            var seqCount = 4 + count;
            var localTimer = timer / seqCount;
            var index = count - 1;
            var fTime = 0f;
            var localMoveTimer = localTimer * 5;

            for (int i = 0; i < count; i++)
            {
                // index - i runs from the newest ball to the oldest. Each ball uses 80% of its
                // move time for the 110 overshoot and 20% for the 10 pull-back.
                seq.Insert(fTime, balls[index - i].rectTransform.DOAnchorPosX(110, localMoveTimer * 0.8f).SetRelative().SetEase(Ease.Linear));
                seq.Insert(fTime + localMoveTimer * 0.8f, balls[index - i].rectTransform.DOAnchorPosX(-10, localMoveTimer * 0.2f).SetRelative().SetEase(Ease.Linear));

                fTime += localTimer;
            }

            // The newest ball spins one full clockwise turn during its overshoot.
            seq.Insert(0f, balls[index].rectTransform.DORotate(new Vector3(0, 0, -360), localMoveTimer * 0.8f, RotateMode.FastBeyond360));
        }
    }
}
