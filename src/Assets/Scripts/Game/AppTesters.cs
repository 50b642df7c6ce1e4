/*
 * Stress-tests bingo round generation. Each run installs a fresh bingo island with a given
 * configuration, joins its active round with a number of cards, and updates the island until the
 * round holds player cards. Test wraps one run and sorts its outcome into a BingoTestResultItem.
 * AllBingoStressTest.Run syncs the lobby configurations and runs 100 tests for each card count
 * from 1 to 4 on every lobby entry that is not coming soon. It then shows the tallies in an error
 * popup and the error log. Runs share GameLogic.Instance.BingoIsland, so Exit runs at the end of
 * each run, on success and on failure, to quit the island and clear that slot.
 */
namespace Assets.Scripts.Game
{
    using Assets.Scripts.Game;
    using Assets.Scripts.Game.ApiModels.Data;
    using global::Bingo;
    using TalreBex;
    using TalreBex.Event;
    using TalreBex.Storage;
    using TalreBex.UI.Canvas;
    using TeldaRen;
    using System;
    using System.Collections.Generic;
    using System.Text;

    public class BingoStressTest
    {
        /// <summary>
        /// Quits the active round only if the player joined it, then quits the island and clears
        /// GameLogic.Instance.BingoIsland; does nothing when no island is set.
        /// </summary>
        private static void Exit()
        {
            IBingoIsland island = GameLogic.Instance.BingoIsland;
            if (island == null)
            {
                return;
            }
            long bingoTimeStamp = GameLogic.Instance.BingoPausableTime.MillisecondsTimeStamp();
            BingoRound activeBingoRound = island.ActiveBingoRound;
            if ((activeBingoRound != null) && activeBingoRound.IsPlayerJoint)
            {
                activeBingoRound.Quit(bingoTimeStamp);
            }
            if (GameLogic.Instance.BingoIsland != null)
            {
                island.Quit(bingoTimeStamp);
                GameLogic.Instance.BingoIsland = null;
            }
        }

        public static List<Exception> Enter(int cardsCount, BingoConfigurationData config)
        {
            // Sets a zero round-start interval and the given configuration on the shared context
            // before the island is fetched from the rooms manager.
            Context.BingoSimulationContext context = GameLogic.Instance.BingoContext.BingoSimulationContext ;
            context.IsRoundStartsIntervalSeconds = true;
            context.RoundStartsIntervalSeconds = 0;
            Context.ContextLogic.IslandConfiguration = config;
            long time = GameLogic.Instance.BingoPausableTime.MillisecondsTimeStamp();
            IBingoIsland island = GameLogic.Instance.BingoRoomsManager.GetBingoIsland(time);
            // Any island left in the global slot is quit before the new one takes its place.
            if (GameLogic.Instance.BingoIsland != null)
            {
                GameLogic.Instance.BingoIsland.Quit(time);
                GameLogic.Instance.BingoIsland = null;
            }
            GameLogic.Instance.BingoIsland = island;

            BingoRound activeBingoRound = island.ActiveBingoRound;
            activeBingoRound.Join(cardsCount, time);
            // The proxy is given a number per exception type. The exceptions it collects come back
            // to the caller as the silent exceptions of the run.
            var proxy = new CollectExceptionBeforeThrow(new Dictionary<Type, int>()
            {
                {typeof(BingoGenerateException), 100},
                {typeof(Exception), 10},
            });
            // Every update uses the same timestamp, one second after the join time. The loop ends
            // only once the active round has player cards, and a false result from the proxy skips
            // that check.
            while (true)
            {
                try
                {
                    if (proxy.Run(() =>
                    {
                        island.Update(time + 1000);
                    }) == false)
                    {
                        continue;
                    }
                }
                catch (Exception)
                {
                    // An exception that escapes the proxy still tears the island down before it is
                    // rethrown to Test.
                    Exit();
                    throw;
                }
                if (activeBingoRound.PlayerCards != null)
                {
                    break;
                }
            }
            Exit();
            return proxy.exceptions;
        }

        /// <summary>
        /// Exactly one property of the result is set: the silent exception list (possibly empty) on
        /// a normal finish, GenerateException for an AggregateException, or Exception for anything
        /// else.
        /// </summary>
        public static BingoTestResultItem Test(int cardsCount, BingoConfigurationData config)
        {
            try
            {
                List<Exception> silentExceptions = Enter(cardsCount, config);
                return new BingoTestResultItem
                {
                    SilentExceptions = silentExceptions,
                };
            }
            catch (AggregateException e)
            {
                return new BingoTestResultItem
                {
                    GenerateException = e,
                };
            }
            catch (Exception e)
            {
                return new BingoTestResultItem
                {
                    Exception = e,
                };
            }
        }
    }

    public class BingoTestResultItem
    {
        public List<Exception> SilentExceptions
        {
            get; set;
        }

        public AggregateException GenerateException
        {
            get; set;
        }

        public Exception Exception
        {
            get; set;
        }
    }

    public static class AllBingoStressTest
    {
        public static void Run()
        {
            // Needs the game logic, the game configuration and the user data; without any of them
            // nothing runs.
            if ((GameLogic.Instance == null) || (GameLogic.Instance.AppFetcher.GameConfiguration == null) || (GameApp.Auther.UserData == null))
            {
                return;
            }
            AppFetcher fetcher = GameLogic.Instance.AppFetcher;
            GameConfigurationData conf = GameLogic.Instance.AppFetcher.GameConfiguration;
            UserData userData = GameApp.Auther.UserData;
            // The A/B group appears in the report only while the user's test flag is 1; otherwise
            // 0 is shown.
            int testGroupId = (userData.Settings.is_test_active == 1) ? userData.Settings.ab_group_id : 0;
            DownloadBucketProgress downloadBucketProgress = new DownloadBucketProgress();

            // Events 2004 and 2005 are raised before and after the lobby configuration sync.
            EventHub.Instance.RaiseEvent(2004.ToString());

            fetcher.SyncBingoLobyyConfigurations(downloadBucketProgress).UThenRaiseEvent(2005.ToString()).OkVoid(() =>
            {
                StringBuilder builder = new StringBuilder();
                builder.AppendLine($"testGroupId: {testGroupId}");
                builder.AppendLine("\n");
                if (conf.BingoLobby != null)
                {
                    foreach (BingoLobbyConfigItem configItem in conf.BingoLobby)
                    {
                        if (configItem.IsComingSoon)
                        {
                            continue;
                        }
                        BingoConfigurationData bingoConf = fetcher.BingoStorage.TryGetInner(configItem.Alias);
                        builder.AppendLine($"\nBingoConfiguration[{configItem.Alias}]:");
                        // Each lobby entry that is not coming soon gets 4 card counts times 100
                        // runs, 400 tests in all, each on a fresh island.
                        for (int cardsCount = 1; cardsCount <= 4; cardsCount ++)
                        {
                            int successCount = 0;
                            int errorRuntimeCountOk = 0;
                            int errorSilentCountOk = 0;
                            int errorGenerateCountOk = 0;
                            var count = cardsCount;
                            for (int i = 0; i < 100; i++)
                            {
                                BingoTestResultItem resultItem = BingoStressTest.Test(count, bingoConf);
                                // Each run counts in exactly one bucket, checked in the order
                                // runtime, silent, generate, success.
                                if (resultItem.Exception != null)
                                {
                                    errorRuntimeCountOk++;
                                }
                                else if ((resultItem.SilentExceptions != null) && (resultItem.SilentExceptions.Count > 0))
                                {
                                    errorSilentCountOk++;
                                }
                                else if (resultItem.GenerateException != null)
                                {
                                    errorGenerateCountOk++;
                                }
                                else
                                {
                                    successCount++;
                                }
                                // Only runtime failures and runs with silent exceptions add a
                                // detail line; generate failures show only in the tally.
                                if ((resultItem.Exception != null) || ((resultItem.SilentExceptions != null) && (resultItem.SilentExceptions.Count > 0)))
                                {
                                    builder.AppendLine($"SilentExceptionsCount={((resultItem.SilentExceptions != null) ? resultItem.SilentExceptions.Count : 0)}, Exception={resultItem.Exception}\n");
                                }
                            }
                            builder.AppendLine($"cardsCount {cardsCount} ok {successCount} runtime {errorRuntimeCountOk} silent {errorSilentCountOk} generate {errorGenerateCountOk}\n");

                        }
                    }
                }

                string str = builder.ToString();
                PopupHelper.ShowErrorPopup(str);
                LLogger.Current.Error(str);
            }).UCatchError("SyncBingoLobyyConfigurations");
        }
    }
}
