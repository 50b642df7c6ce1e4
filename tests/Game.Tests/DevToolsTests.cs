/*
 * Drives ConsoleDevMenu through ConsolePanel, which types text into a wired input field, presses
 * the run button and returns what the log text holds. Each test starts on a fresh device in the
 * lobby. Scene objects come from WiredScene, which sets serialized fields by reflection while the
 * object is inactive. The validator tests break one configuration value and then read the report
 * from the error popup, an ErrorLog, or a Validator dump.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Assets.Scripts;
using Assets.Scripts.UI;
using Assets.Scripts.UI.Dev;
using Assets.Scripts.UI.Popups;
using Assets.Scripts.UI.Sound;
using Assets.Scripts.Validator;
using TalreBex.AssetsManagment;
using TalreBex.UI;
using TalreBex.UI.Canvas;
using TeldaRen;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// J17: the dev console's commands as ConsoleDevMenu registers them, and the validator.
    /// </summary>
    public class DevToolsTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance per test, so this captures the provider that
        /// GameHarness.Restart and the validator test replace, and Dispose puts it back after each
        /// test.
        /// </summary>
        private readonly ILogProvider previousProvider = LLogger.CurrentProvider;

        public void Dispose()
        {
            LLogger.CurrentProvider = previousProvider;
        }

        [Fact]
        public void J17_TheConsoleRunsEachCommandTyped()
        {
            var game = GameHarness.InLobby();
            var purchaseComplete = WiredScene.Wired<BasePopup>("PurchaseComplete");
            // Registers the popup under its object name, which the "pKeys" and "popup" commands
            // are then expected to show.
            WiredScene.Popups(purchaseComplete);
            var fpsCounter = WiredScene.Wired<FpsCounter>("Fps");
            // Starts hidden so that the "fps" command's effect can be seen as the counter becoming
            // active.
            fpsCounter.gameObject.SetActive(false);
            WiredScene.Wired<DevPanel>("DevPanel", ("showHideMenuButton", WiredScene.UI<Button>()),
                ("backMenuButton", WiredScene.UI<Button>()), ("fpsCounter", fpsCounter));
            var console = new ConsolePanel();

            Assert.Contains("deeplink", console.Type("help"));
            Assert.Contains("PurchaseComplete", console.Type("pKeys"));
            Assert.Contains("anti_cooldown_booster", console.Type("bKeys"));

            console.Type("exp 50");
            console.Type("booster double_xp_booster 3");
            Assert.Equal(50, game.PlayerStorage.Experience);
            Assert.Equal(3, game.PlayerStorage.BoosterBalance["double_xp_booster"]);

            Assert.Contains("! show popup 'PurchaseComplete' done", console.Type("popup PurchaseComplete"));
            Assert.True(purchaseComplete.gameObject.activeSelf);
            console.Type("fps");
            Assert.True(fpsCounter.gameObject.activeSelf);

            // Feeds an attribution JSON with a link through the AppsFlyer callback; the "deeplink"
            // command is then expected to print that link's query.
            AppsFlyerTrackerCallbacks.Instance.onAppOpenAttribution("{\"link\":\"https://game.example/open/bonus?c=spring\"}");
            Assert.Contains("uri.Query: ?c=spring", console.Type("deeplink"));

            console.Type("logout");
            // Pumps frames for up to 10 seconds until the logout has taken effect.
            Assert.True(FrameLoop.RunUntil(() => !GameLogic.IsLogged, 10));
            var engineLog = new List<string>();
            // Application.logMessageReceived is a static event, so the handler is removed right
            // after "restart" to stop it from collecting later tests' messages.
            Application.LogCallback record = (text, trace, type) => engineLog.Add(text);
            Application.logMessageReceived += record;
            Assert.Contains("! restart invoke done", console.Type("restart"));
            Application.logMessageReceived -= record;
            Assert.Contains(engineLog, e => e.StartsWith("Scene 'LoadingScene'"));
        }

        [Fact]
        public void J17_AnUnknownCommandIsAnswered_AndAMissingArgumentThrowsFromItsHandler()
        {
            var game = GameHarness.InLobby();
            var console = new ConsolePanel();

            // An unknown command echoes a newline, "> ", the typed text, another newline, and then
            // "command not found".
            Assert.Equal("\n> nothing 1\ncommand not found", console.Type("nothing 1"));
            // The help command typed in capitals still runs, so command names are matched
            // regardless of case.
            Assert.Contains("! show all actions done", console.Type("HELP"));
            // "exp" alone is bad input: the handler reads a second word that is not there.
            Assert.Throws<IndexOutOfRangeException>(() => console.Type("exp"));
            // Experience is still zero, so the handler throws before changing anything.
            Assert.Equal(0, game.PlayerStorage.Experience);
        }

        [Fact]
        public void J17_TheValidatorReportsAFaultOfTheConfigurationInTheErrorPopupAndLog()
        {
            var game = GameHarness.InLobby();
            var errorPopup = WiredScene.Wired<ErrorPopup>("Popup.Error", ("TextFild", WiredScene.UI<Text>()));
            WiredScene.Popups(errorPopup);
            var log = new ErrorLog();
            LLogger.CurrentProvider = log;
            // Sets the third level entry's Level to 2, so it no longer exceeds the previous
            // entry's, as the expected message shows.
            game.AppFetcher.GameConfiguration.LevelsConfigurations[2].Level = 2;

            Validate.Run();

            // Validate.Run reports through the frame loop, so frames are pumped until the log
            // holds an error.
            Assert.True(FrameLoop.RunUntil(() => log.Errors.Count > 0, 10));
            var report = errorPopup.TextFild.text;
            // The popup shows exactly the first logged error text.
            Assert.Equal(report, log.Errors[0]);
            Assert.Contains("GameConfiguration.LevelsConfigurations[2].Level == 2 but expexted '> prev.Level'", report);
            // The dev_first room's section is also in the report, so validation goes on to the
            // bingo configurations after the game configuration fault.
            Assert.Contains("BingoConfiguration[dev_first]:", report);
        }

        [Fact]
        public void J17_KeysOutsideTheAllowedNamesAndASpawnWithoutACollectionName_AreReported_AndTheRoomIsStillChecked()
        {
            var game = GameHarness.InLobby();
            var room = GameHarness.Run(game.AppFetcher.GetBingoConfiguration("dev_first"));
            // Adds keys outside the allowed names, each with a copy of an existing value, so only
            // the key itself is at fault.
            room.ChestConfig.ChestRewardsLottery["no_step"] = room.ChestConfig.ChestRewardsLottery.Values.First();
            room.SpotsConfig.SpotRewardsLottery["no_spot"] = room.SpotsConfig.SpotRewardsLottery.Values.First();
            room.CollectionsSpawnProbability[0].collection_name = null;

            var report = new Validator().ValidateBingo(room, game.AppFetcher.GameConfiguration, "dev_first").ToStringDump();

            Assert.Contains(".ChestConfig.ChestRewardsLottery[no_step][KEY] == no_step but expexted", report);
            Assert.Contains(".SpotsConfig.SpotRewardsLottery[no_spot][KEY] == no_spot but expexted", report);
            // The null collection_name prints as nothing, which leaves two spaces after "==".
            Assert.Contains(".CollectionsSpawnProbability[0]collection_name ==  but expexted 'collection_*'", report);
            // ChestTypes being null is still reported after the earlier faults, which shows the
            // whole room is checked.
            Assert.Contains(".ChestConfig.ChestTypes == null", report);
        }

        /// <summary>
        /// The console panel as the dev scene wires it: an input field and a text log; its
        /// commands are registered in Start.
        /// </summary>
        private class ConsolePanel
        {
            private readonly InputField input = WiredScene.UI<InputField>();
            private readonly Text log = WiredScene.UI<Text>();
            private readonly ConsoleDevMenu menu;

            public ConsolePanel()
            {
                menu = WiredScene.Wired<ConsoleDevMenu>("Console", ("inputField", input), ("receivedMessages", log));
                // One frame lets the menu's Start run, so its commands exist before the first
                // Type.
                FrameLoop.Step();
            }

            /// <summary>The run button pressed on typed text; the log it leaves.</summary>
            public string Type(string text)
            {
                // Clearing the log first makes the return value hold only this command's output.
                log.text = string.Empty;
                input.text = text;
                menu.OnRunClickButton();
                return log.text;
            }
        }
    }

    /// <summary>Keeps the texts of the error log.</summary>
    internal class ErrorLog : ILogProvider
    {
        public readonly List<string> Errors = new List<string>();

        public void Log(LogLevel logLevel, string tag, string text, Dictionary<string, string> meta)
        {
            // Only Error-level texts are kept; the tag and meta are ignored.
            if (logLevel == LogLevel.Error) Errors.Add(text);
        }
    }

    /// <summary>
    /// What the game's scenes would hold, made in code: components get their [SerializeField]
    /// references before they wake, as a loaded scene gives them.
    /// </summary>
    internal static class WiredScene
    {
        public static T UI<T>() where T : Component
        {
            // RectTransform is added because UI components are built on it.
            return new GameObject(typeof(T).Name, typeof(RectTransform)).AddComponent<T>();
        }

        public static T Wired<T>(string name, params (string field, object value)[] refs) where T : Component
        {
            var go = new GameObject(name, typeof(RectTransform));
            // AddComponent on an inactive object delays Awake, so the references below are set
            // before the component wakes.
            go.SetActive(false);
            var component = go.AddComponent<T>();
            foreach (var (field, value) in refs)
            {
                // A missing field name throws MissingFieldException here, so a misspelled
                // reference fails the test at once.
                Field(typeof(T), field).SetValue(component, value);
            }
            // Activation runs Awake and OnEnable with every reference already in place.
            go.SetActive(true);
            return component;
        }

        /// <summary>The popups container; each popup is registered under its object's name once it starts.</summary>
        public static void Popups(params BasePopup[] popups)
        {
            var container = Wired<PopupsContainer>("Popups");
            foreach (var popup in popups)
            {
                // Each popup's Key is its object name, which is how tests and commands address it.
                popup.Key = popup.name;
                popup.transform.SetParent(container.transform);
            }
            // One frame lets the container and the popups start before a test shows any of them.
            FrameLoop.Step();
        }

        /// <summary>The scene's SoundManger, each sound key bound to its file under Resources/Sounds.</summary>
        public static void Sounds()
        {
            var settings = new SoundSettings();
            foreach (var binding in settings.DataList)
            {
                // Points each binding at an mp3 named after its key.
                binding.Path = "Assets/Resources/Sounds/" + binding.Name + ".mp3";
            }
            new GameObject("SoundManger").AddComponent<SoundManger>().SoundSettings = settings;
        }

        /// <summary>An amount drawn in glyphs; with no glyphs bound each digit is a blank.</summary>
        public static ImageText2 Digits()
        {
            // An empty symbol list is what leaves every digit blank.
            return Wired<ImageText2>("Amount", ("symbolMapAsset", new SymbolMapAsset { Symbols = new List<SymbolBinding>() }));
        }

        private static FieldInfo Field(Type type, string name)
        {
            // Walks up the base types, because GetField with NonPublic does not return a private
            // field declared on a base class.
            for (; type != null; type = type.BaseType)
            {
                var field = type.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (field != null) return field;
            }
            throw new MissingFieldException(name);
        }
    }
}
