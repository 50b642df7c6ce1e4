/*
 * Runs the game's account flows against FakeFetcher as the server: guest registration, auto login
 * after a restart, logoff, a Facebook join and the merge prompt, the configuration cache and level
 * unlocks, contact us, and the player's sync. Each test starts on GameHarness.NewDevice, carries
 * on across GameHarness.Restart, and runs each async step to its end with GameHarness.Run.
 * RecordingServer passes every request on to FakeFetcher unchanged and keeps its url, body and
 * token, so a test can check what was sent and in what order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Assets.Scripts;
using Assets.Scripts.Game;
using Assets.Scripts.Game.ApiModels;
using Assets.Scripts.Game.ApiModels.Data;
using TalreBex.Fetcher;
using TalreBex.UI.Canvas;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// J03, J04, J05, J14 and J16: the accounts, the configuration and lobby, contact us and the
    /// player's sync, on the game's FakeFetcher as the server.
    /// </summary>
    public class AccountTests
    {
        [Fact]
        public void J03_AGuestIsRegistered_LoggedInWithItsTokenAfterARestart_AndLoggedOff()
        {
            var game = GameHarness.NewDevice();
            GameHarness.Run(game.AppFetcher.RegisterGuest());
            Assert.True(GameLogic.IsLogged);
            Assert.Equal("Player_Guest", game.AppFetcher.PlayerData.Nickname);

            // A new RecordingServer goes to Restart, so Requests holds only what happens after the
            // relaunch, and index 0 is the auto login.
            var server = new RecordingServer();
            game = GameHarness.Restart(server);
            Assert.False(GameLogic.IsLogged);
            // AutoLogin has to log in with the guest's token kept from before the restart; the
            // first request is that login, made with that token.
            GameHarness.Run(game.AutoLogin());
            Assert.True(GameLogic.IsLogged);
            Assert.Equal(("/players_api/login", "123"), (server.Requests[0].Url, server.Requests[0].Token));
            Assert.Equal(82242, game.AppFetcher.PlayerData.CoinsBalance);

            // After Logoff the next restart finds no login to resume, so AutoLogin leaves the
            // player logged out.
            GameHarness.Run(game.AppFetcher.Logoff());
            Assert.False(GameLogic.IsLogged);
            game = GameHarness.Restart();
            GameHarness.Run(game.AutoLogin());
            Assert.False(GameLogic.IsLogged);
        }

        [Fact]
        public void J04_AGuestJoinsFacebook_AndAnotherGuestOnTheBoundTokenIsAskedToMerge()
        {
            var game = GameHarness.NewDevice();
            GameHarness.Run(game.AppFetcher.RegisterGuest());
            Assert.True(GameHarness.Run(game.FacebookJoin()).Value);

            // The token bound by the join is read here and reused below, so the second guest meets
            // an already bound token.
            var token = Facebook.Unity.AccessToken.CurrentAccessToken.TokenString;
            Assert.Equal("myId", GameApp.Auther.PlayerAuthData.FacebookId);
            Assert.False(GameApp.Auther.UserData.IsGuest);
            Assert.Equal("Player_Facebook", game.AppFetcher.PlayerData.Nickname);
            Assert.True(GameHarness.Run(game.AppFetcher.IsFacebookTokenBound(token)).Value);

            // Another guest on the token now bound is asked to merge; declining keeps the guest.
            GameHarness.Run(game.AppFetcher.Logoff());
            GameHarness.Run(game.AppFetcher.RegisterGuest());
            // The merge popup is wired before the Facebook registration goes on, so it is there
            // when the flow asks to merge.
            var merge = WiredScene.Wired<BasePopup>("Popup.ConfirmAccountMerge");
            WiredScene.Popups(merge);
            // The task is started but not awaited; it waits on the popup, so frames are run until
            // the popup is Visible, and pressing cancel then lets it end with false.
            var declined = game.ContinueFacebookRegistration(token);
            Assert.True(FrameLoop.RunUntil(() => merge.ShowState == ShowStateType.Visible, 5));
            merge.OnCancelButtonPress();
            Assert.False(GameHarness.Run(declined).Value);
            Assert.True(GameApp.Auther.UserData.IsGuest);
        }

        [Fact]
        public void J05_TheConfigurationIsCachedByVersion_AndRoomsUnlockByLevel()
        {
            var game = GameHarness.NewDevice();
            GameHarness.Run(game.AppFetcher.RegisterGuest());
            // The first fetch gives version 1, which stays on the device, so after Restart it is
            // there before any login; a fetch after login brings version 2.
            GameHarness.Run(game.AppFetcher.GetGameConfiguration());
            Assert.Equal(1, game.AppFetcher.GameConfiguration.Version);

            game = GameHarness.Restart();
            Assert.Equal(1, game.AppFetcher.GameConfiguration.Version);
            GameHarness.Run(game.AutoLogin());
            GameHarness.Run(game.AppFetcher.GetGameConfiguration());
            Assert.Equal(2, game.AppFetcher.GameConfiguration.Version);

            var player = GameHarness.EnterLobby(game).PlayerStorage;
            Assert.Equal(1, player.Level);
            Assert.Empty(player.BingoUnlockController.NewUnlockedItems);
            // 150 experience takes the player from level 1 to 2, which lists the room with alias
            // dev_second as newly unlocked.
            GainExperience(player, 150);
            Assert.Equal(2, player.Level);
            Assert.Equal(new[] { "dev_second" }, player.BingoUnlockController.NewUnlockedItems.Select(i => i.Alias));
        }

        [Fact]
        public void J14_AMessageToSupportIsSentWithTheDeviceData()
        {
            var server = new RecordingServer();
            var game = GameHarness.NewDevice(server);
            GameHarness.Run(game.AppFetcher.RegisterGuest());
            // Only the email and description come from the test; the version, device type and
            // operating system are filled in by the game.
            GameHarness.Run(game.AppFetcher.ContactUs("player@example.com", "The ball was not called"));

            var sent = server.Requests.Last();
            Assert.Equal("/feedback_api/contact_us", sent.Url);
            var message = (ContactUsRequestModel)sent.Body;
            Assert.Equal(("player@example.com", "The ball was not called"), (message.Email, message.Description));
            Assert.Equal((GameApp.GameVersion, GameApp.DeviceType), (message.GameVersion, message.DeviceType));
            Assert.False(string.IsNullOrEmpty(message.OperatingSystem));
            Assert.Equal("123", sent.Token);
        }

        [Fact]
        public void J16_UnsyncedChangesAreSent_AndLevelUpsSurviveARestart()
        {
            var server = new RecordingServer();
            var game = GameHarness.NewDevice(server);
            GameHarness.Run(game.AppFetcher.RegisterGuest());
            GameHarness.Run(game.AppFetcher.GetGameConfiguration());
            var player = GameHarness.EnterLobby(game).PlayerStorage;
            // A Save with nothing changed since entering the lobby sends no set_data.
            GameHarness.Run(player.Save());
            Assert.DoesNotContain(server.Requests, r => r.Url == "/players_api/set_data");

            GainExperience(player, 150);
            player.ApplyReward(new RewardItem { Coins = 7 });
            // Of the two Saves only one sends set_data, as Assert.Single checks, so the second
            // finds nothing left to send.
            GameHarness.Run(player.Save());
            GameHarness.Run(player.Save());
            var sent = Assert.Single(server.Requests, r => r.Url == "/players_api/set_data");
            // The body carries the balance after the reward and the new level 2.
            Assert.Equal((50, 2), (((SetPlayerDataRequestModel)sent.Body).Player.CoinsBalance, ((SetPlayerDataRequestModel)sent.Body).Player.Level));

            // Backup before Restart keeps the level-up, so the relaunched lobby holds one level-up
            // item, for level 2.
            GameHarness.Run(player.Backup());
            game = GameHarness.Restart();
            GameHarness.Run(game.AutoLogin());
            GameHarness.Run(game.AppFetcher.GetGameConfiguration());
            Assert.Equal(new[] { 2 }, GameHarness.EnterLobby(game).PlayerStorage.LevelController.LelelUpItems.Select(i => i.Level));
        }

        /// <summary>
        /// Experience as ApplyReward gives it, without the achievements check of its level-up
        /// (the server's configuration here has no achievements).
        /// </summary>
        private static void GainExperience(PlayerStorage player, int experience)
        {
            player.LevelController.AddExperience(experience);
            player.NotifyStatsChanged();
        }

        /// <summary>
        /// The game's FakeFetcher, noting each request's url, body and access token.
        /// </summary>
        private sealed class RecordingServer : IFetcher
        {
            private readonly FakeFetcher server = new FakeFetcher();

            /// <summary>
            /// Appended in call order, before the request is forwarded, so a request is noted even
            /// when its fetch fails.
            /// </summary>
            public readonly List<(string Url, object Body, string Token)> Requests = new List<(string Url, object Body, string Token)>();

            public Task<TOutput> Fetch<TInput, TOutput>(string url, TInput inputObject, string accessToken = null, string baseUrl = null, string method = null, Func<string, string, Type, ResponseResult> parseResponse = null)
                where TInput : class
                where TOutput : class
            {
                Requests.Add((url, inputObject, accessToken));
                // Every argument goes through unchanged, so the game sees FakeFetcher's own
                // responses.
                return server.Fetch<TInput, TOutput>(url, inputObject, accessToken, baseUrl, method, parseResponse);
            }
        }
    }
}
