/*
 * Runs the app's startup and lifecycle handling from one Unity component. On Start it clears
 * pending local notifications, restarts the game if GameLogic is missing, and otherwise waits for
 * the audio manager and the screen, popup and blocker containers before sending the player to the
 * lobby or through auto-login. Pausing schedules reminder notifications and saves player storage.
 * Resuming cancels those notifications and restarts the game when the player was away longer than
 * the DeltaDNA session timeout. Quit and destroy report a round end at most once per component,
 * and quit also backs up storage and schedules fresh reminders.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Assets.Scripts.Game;
using Assets.Scripts.Game.ApiModels.Data;
using Assets.Scripts.UI.Popups;
using Assets.Scripts.UI.Screens;
using JetBrains.Annotations;
using TalreBex;
using TalreBex.AssetsManagment;
using TalreBex.UI.Canvas;
using Facebook.Unity;
using TeldaRen;
using TalreBex.Storage;
using UnityEngine;

namespace Assets.Scripts.UI {
    public class GameCanvas : MonoBehaviour {
        /// <summary>
        /// Set by CheckForEndRoundEvent so that OnApplicationQuit and OnDestroy, which both call
        /// it, report a round end at most once.
        /// </summary>
        private bool isCheckForEndRound;
        /// <summary>
        /// UTC time of the last pause, read on resume. It starts as DateTime.MinValue, so a resume
        /// with no recorded pause gives a very large away time.
        /// </summary>
        private DateTime lastActive;
        /// <summary>
        /// Set as the last step of OnApplicationQuit, so any notification scheduling requested
        /// after that returns early.
        /// </summary>
        private bool isApplicationQuit;

        [UsedImplicitly]
        void Start() {
            isCheckForEndRound = false;
            CancelNotifications();
            // Without GameLogic nothing below can run, so the error is logged, the game is
            // restarted and the readiness chain is never built.
            if(GameLogic.Instance == null) {
                LLogger.Current.Error("[MainGame] GameLogic.Instance is null");
                GameLogic.Restart();
                return;
            }


            // The chain starts from an already completed task, and each step supplies one
            // subsystem's readiness task in turn. OnGlobalReady is the final step, and any failure
            // is reported under the "MainLogin" label.
            Task.FromResult(default(object))
                .OkTaskVoid(() => LSingleton<AudioGlobalManager>.Instance.WaitReady)
                .OkTaskVoid(() => ScreensContainer.OnReady)
                .OkTaskVoid(() => PopupsContainer.OnReady)
                .OkTaskVoid(() => ScreenBlockerWidget.OnReady)
                .OkVoid(
                    () => {
                        OnGlobalReady();
                    })
                .UCatchError("MainLogin");
        }

        /// <summary>
        /// A logged-in player goes straight to the lobby. Otherwise a transitional screen shows one
        /// progress bar made of two buckets, auto-login and lobby loading, weighted 0.25 and 0.75.
        /// </summary>
        private void UpdateState() {
            if(GameLogic.IsLogged) {
                GameLogic.Instance.GoToLobby();
            }
            else {
                TransitionalScreen screen = ScreensContainer.Get<TransitionalScreen>("Screen.Transitional");
                var autoLoginProgress = new DownloadBucketProgress(1);
                var goToLobbyProgress = new DownloadBucketProgress();
                var autoLoginProgressMeta = new MetaDownloadBucketProgress(
                    new List<IProgress>() { autoLoginProgress, goToLobbyProgress },
                    new List<float>() { 0.25f, 0.75f });
                screen.SetDownloadProgress(autoLoginProgressMeta);
                // The auto-login bucket is updated once before AutoLogin starts and once after it
                // finishes; the lobby bucket is handed to GoToLobby to fill.
                autoLoginProgress.Set(1, 0, 1);
                GameLogic.Instance.GoToTransitionScene();
                GameLogic.Instance.AutoLogin()
                    .OkVoid(
                        () => {
                            autoLoginProgress.Set(1, 1, 0);
                            // Login state is checked again after AutoLogin because the attempt may
                            // have failed; in that case the login page is shown instead of the
                            // lobby.
                            if (GameLogic.IsLogged) {
                                GameLogic.Instance.GoToLobby(goToLobbyProgress);
                            }
                            else {
                                GameLogic.Instance.GoToLoginPage();
                            }
                        })
                    .UCatchError("AutoLogin");
            }
        }

        private void OnGlobalReady() {
            UpdateState();
        }

        /// <summary>
        /// Both null checks let this run during teardown. The save is not awaited, and its errors
        /// go to UCatchError.
        /// </summary>
        private void SyncPlayer() {
            if(GameLogic.Instance != null && GameLogic.Instance.PlayerStorage != null)
                GameLogic.Instance.PlayerStorage.Save(false).UCatchError("PlayerStorage.Save");
        }

        /// <summary>
        /// Backs up player storage only when GameLogic and its storage both exist.
        /// </summary>
        private void SaveNotCollectedLevelUps() {
            if (GameLogic.Instance == null)
                return;

            PlayerStorage playerStorage = GameLogic.Instance.PlayerStorage;
            if (playerStorage == null)
                return;

            playerStorage.Backup();
        }
		
		private void CheckForEndRoundEvent()
        {
            if(isCheckForEndRound)
                return;

            isCheckForEndRound = true;

			// Tracking fires only when an island exists and has an active bingo round; the
			// null-conditional covers a missing island.
			if (Context.ContextLogic.Island?.ActiveBingoRound != null)
				EventTrackingManager.RoundEnded(true);
        }

        [UsedImplicitly]
        void OnApplicationPause(bool pauseStatus) {
            if (pauseStatus) {
                lastActive = DateTime.UtcNow;
            }

            try {
                if (pauseStatus) {
                    SendHourlyBonusNotification();
                    SendAchievementsNotification(true);
                    SyncPlayer();
                }
                else {
                    CancelNotifications();
                }
            }
            catch (Exception exc) {
                PopupHelper.ShowErrorPopup(exc.ToString());
            }

            if (pauseStatus == false) {
                // Example: with a 300 s session timeout, resuming after 400 s resets lastActive
                // and restarts the game, while resuming after 200 s continues the session.
                double afkTime = (DateTime.UtcNow - lastActive).TotalSeconds;
                if(afkTime > DeltaDNA.Singleton<DeltaDNA.DDNA>.Instance.Settings.SessionTimeoutSeconds) {
                    lastActive = DateTime.MinValue;
                    GameLogic.Restart();
                }
            }
        }

        /// <summary>
        /// Schedules only when the bonus is not ready now (a nonzero seconds count) and the
        /// hourly-bonus setting is on; any exception, including a missing GameLogic, is logged
        /// rather than raised.
        /// </summary>
        public void SendHourlyBonusNotification() {
            if (isApplicationQuit)
                return;

            try {
                NotificationSettings notificationSettings = GameApp.NotificationSettings;
                if (notificationSettings == null)
                    return;

                PlayerStorage playerStorage = GameLogic.Instance.PlayerStorage;
                int secondsLeftToHourlyBonus = playerStorage.SecondLeftToHourlyBonus();
                if (secondsLeftToHourlyBonus != 0 && notificationSettings.NotificationData.IsHourlyBonus) {
                    UM_NotificationController.Instance.ScheduleLocalNotification("Hourly bonus", "Your hourly bonus is ready!", secondsLeftToHourlyBonus);
                }
            }
            catch {
                LLogger.Current.Error("Local notification schedule try catch");
            }
        }

        /// <summary>
        /// pause selects the delay, 300 s on pause and 5 s on quit. The whole method is gated on
        /// the IsHourlyBonus setting and on a non-empty achievement list.
        /// </summary>
        public void SendAchievementsNotification(bool pause) {
            if (isApplicationQuit)
                return;

            try {
                NotificationSettings notificationSettings = GameApp.NotificationSettings;
                if (notificationSettings == null || !notificationSettings.NotificationData.IsHourlyBonus)
                    return;

                PlayerStorage playerStorage = GameLogic.Instance.PlayerStorage;
                List<AchievementUserType> playerAchievements = playerStorage.Achievements;
                if (playerAchievements == null || playerAchievements.Count <= 0)
                    return;

                bool hasCollectedRewards = false;
                bool hasAlmostReady = false;
                // The integer part of Progress is compared with RewardObtained, and a fractional
                // part of at least 0.9 counts as almost ready. Example: Progress 2.95 with
                // RewardObtained 1 sets both flags and ends the loop.
                foreach (AchievementUserType playerAchievement in playerAchievements) {
                    int progressInt = (int)playerAchievement.Progress;
                    if (progressInt > playerAchievement.RewardObtained) {
                        hasCollectedRewards = true;
                    }

                    if ((playerAchievement.Progress - progressInt) >= 0.9f) {
                        hasAlmostReady = true;
                    }

                    if (hasAlmostReady && hasCollectedRewards)
                        break;
                }
                var delayInSeconds = pause ? 5 * 60 : 5;
                if (hasAlmostReady) {
                    UM_NotificationController.Instance.ScheduleLocalNotification("Achievement", "Just a bit more to complete the next achievement!", delayInSeconds);
                }

                if (hasCollectedRewards) {
                    UM_NotificationController.Instance.ScheduleLocalNotification("Achievement", "Oops, you completed an achievement but forgot to collect it...", delayInSeconds);
                }

            }
            catch {
                LLogger.Current.Error("Local notification schedule try catch");
            }
        }

        /// <summary>
        /// Called at Start, on resume and on quit, and does nothing when the notification
        /// controller does not exist.
        /// </summary>
        public void CancelNotifications()
        {
            if (UM_NotificationController.Instance == null)
                return;

            UM_NotificationController.Instance.CancelAllLocalNotifications();
        }

        [UsedImplicitly]
        void OnApplicationQuit() {
            CheckForEndRoundEvent();
            SaveNotCollectedLevelUps();
            CancelNotifications();

            SendHourlyBonusNotification();
            SendAchievementsNotification(false);

            isApplicationQuit = true;
        }

        [UsedImplicitly]
        void OnDestroy()
        {
            CheckForEndRoundEvent();
            SyncPlayer();
        }
    }
}
