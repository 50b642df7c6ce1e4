using System.Text;
using Assets.Scripts.Game;
using Assets.Scripts.Game.ApiModels.Data;
using static Assets.Scripts.Game.GameApp;
using TalreBex;
using TalreBex.Event;
using TalreBex.UI.Canvas;
using TeldaRen;
using UnityEngine;

namespace Assets.Scripts.Validator
{
    /// <summary>
    /// Developer check that syncs room settings, validates the global configuration and each open
    /// room, then shows the report in an error popup and writes it to the error log.
    /// </summary>
    public class Validate
    {
        public static void Run()
        {
            // Leaves silently when the game, its configuration or the user data is not ready yet,
            // so nothing is downloaded or shown.
            if (GameLogic.Instance == null || GameLogic.Instance.AppFetcher.GameConfiguration == null || Auther.UserData == null)
                return;

            var appFetcher = GameLogic.Instance.AppFetcher;
            var conf = GameLogic.Instance.AppFetcher.GameConfiguration;
            var user = Auther.UserData;
            // A player outside an active test is reported as group 0.
            var testGroupId = user.Settings.is_test_active == 1 ? user.Settings.ab_group_id : 0;

            var validator = new Validator();
            var downloadProgress = new TalreBex.Storage.DownloadBucketProgress();

            // Raised before the download starts; "2005" is raised once the sync promise settles.
            EventHub.Instance.RaiseEvent("2004");

            appFetcher.SyncBingoLobyyConfigurations(downloadProgress)
                .UThenRaiseEvent("2005")
                .OkVoid(() =>
                {
                    var a1 = validator.ValidateGlobal(conf).ToStringDump();
                    
                    var sb = new StringBuilder();
                    
                    sb.AppendLine($"testGroupId: {testGroupId}");
                    sb.AppendLine("GameConfiguration:\n");
                    sb.AppendLine(a1);
                    sb.AppendLine("\n");

                    if (conf.BingoLobby != null)
                        foreach (var lobbyItem in conf.BingoLobby)
                        {
                            // Rooms marked coming soon are skipped and get no section in the
                            // report.
                            if (lobbyItem.IsComingSoon) continue;

                            // The room settings may be missing here; the result is passed to
                            // ValidateBingo as is.
                            var bingoConf = appFetcher.BingoStorage.TryGetInner(lobbyItem.Alias);
                            var a3 = validator.ValidateBingo(bingoConf, conf, lobbyItem.Alias).ToStringDump();

                            sb.AppendLine($"BingoConfiguration[{lobbyItem.Alias}]:\n");
                            sb.AppendLine(a3);
                            sb.AppendLine("\n");
                        }

                    var finalGlSection = sb.ToString();
                    TalreBex.UI.Canvas.PopupHelper.ShowErrorPopup(finalGlSection);
                    LLogger.Current.Error(finalGlSection);

                }, null)
                .UCatchError("SyncBingoLobyyConfigurations");
        }
    }
}
