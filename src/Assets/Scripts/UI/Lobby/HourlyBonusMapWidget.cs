/*
 * Every frame, shows either a countdown to the next hourly bonus or its collect state. A click
 * tries to claim the bonus and opens the reward popup only when the claim succeeds.
 */
using System;
using Assets.Scripts.Game;
using Assets.Scripts.UI.Popups;
using Assets.Scripts.UI.Utils;
using DG.Tweening;
using TalreBex.UI.Canvas;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Lobby
{
    public class HourlyBonusMapWidget : MonoBehaviour
    {
        [SerializeField]
        private Text timeLeft;
        [SerializeField]
        private GameObject timmerGO;
        [SerializeField]
        private GameObject collectGO;

        void Update()
        {
            UpdateTimer();
        }


        private void UpdateTimer()
        {
            if (GameLogic.Instance == null || GameLogic.Instance.PlayerStorage == null)
                return;

            int secondLeft = GameLogic.Instance.PlayerStorage.SecondLeftToHourlyBonus();


            // Zero or negative seconds mean the bonus is ready, so the timer is hidden and the
            // collect state shown.
            if (secondLeft <= 0)
            {
                timmerGO.SetActive(false);
                collectGO.SetActive(true);
            }
            else
            {
                timmerGO.SetActive(true);
                collectGO.SetActive(false);

                TimeSpan barTime = TimeSpan.FromSeconds(secondLeft);
                // For example, 3725 seconds shows "01:02:05". The Hours part drops whole days, so
                // 90000 seconds shows "01:00:00".
                string format = $"{barTime.Hours:D2}:{barTime.Minutes:D2}:{barTime.Seconds:D2}";
                timeLeft.text = format;
            }
        }

        public void OnButtonClick()
        {
            // The popup opens only when GetHourlyBonus reports a successful collection.
            bool isCollected = GameLogic.Instance.PlayerStorage.GetHourlyBonus();
            if (isCollected)
            {
                ShowHourlyBonusPopup();
            }
        }

        private void ShowHourlyBonusPopup()
        {
            HourlyBonusPopup hourlyBonusPopup = PopupsContainer.Get<HourlyBonusPopup>("Popup.HourlyBonus");
            // The reward shown comes from HourlyBonusRewardHelper; errors from Show are handled
            // under "ShowHourlyBonusPopup".
            hourlyBonusPopup.SetData(HourlyBonusRewardHelper.Instance.GetReward(), false, false);
            hourlyBonusPopup.Show().UCatchError("ShowHourlyBonusPopup");
        }

    }
}
