/*
 * Shows the maintenance window while the synced time is inside it and closes itself when it isn't.
 * SetMaintenanceData shows the start and end as local times and shows or hides the popup to match;
 * hiding always loads the loading scene, so the automatic hide at the end of maintenance restarts
 * the game from there.
 */
using Assets.Scripts.Game;
using Assets.Scripts.Game.ApiModels.Data;
using Assets.Scripts.UI.Utils;
using JetBrains.Annotations;
using TalreBex;
using TalreBex.Helpers;
using TalreBex.UI.Canvas;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Assets.Scripts.UI.Popups
{
    public class MaintenancePopup : BasePopup
    {
        public UnityEngine.UI.Text MaintenanceTimeText;

        private MaintenanceData maintenanceData;

        public void SetMaintenanceData(MaintenanceData maintenance)
        {
            maintenanceData = maintenance;

            var inMaintenanceTime = GameApp.Maintainer.IsMaintenanceTime(GameApp.TimeSyncer.SecondsTimeStamp());

            if (inMaintenanceTime)
            {
                var startMaintenanceTime = TimeHelper.SecondsTimeStampToDateTimeUtc(maintenanceData.StartDateTimeUtc)
                    .ToLocalTime();
                var endMaintenanceTime = TimeHelper.SecondsTimeStampToDateTimeUtc(maintenanceData.EndDateTimeUtc)
                    .ToLocalTime();
                MaintenanceTimeText.text = startMaintenanceTime + " - " + endMaintenanceTime;
            }

            // Outside the window the text keeps its previous value; a visible popup is hidden,
            // which triggers the scene load in OnHiding.
            if (!inMaintenanceTime && ShowState == ShowStateType.Visible)
            {
                Hide();
            }

            if (inMaintenanceTime && ShowState == ShowStateType.Hide)
            {
                Show(false);
            }
        }

        [UsedImplicitly]
        private void Update()
        {
        }

        protected override void OnHiding()
        {
            base.OnHiding();

            SceneManager.LoadScene("LoadingScene");
        }
    }
}
