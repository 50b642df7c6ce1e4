/*
 * Builds analytics events for DeltaDNA and sends a smaller set of install and purchase events to
 * AppsFlyer. Most DeltaDNA methods follow one path: call InitDDNA, which starts the SDK once a
 * user ID exists, create a GameEvent, append shared parameter blocks through the private helpers,
 * add their own parameters, then call RecordEvent. Some state is shared between calls.
 * RoundStarted fills the static spot-position list that RoundEnded reads, and callers set the
 * static popup and offer properties before Transaction or UiInteraction reads them. Some events
 * trigger others: GameStarted goes on to record login and attribution events, and LevelUp and the
 * purchase and registration events also send AppsFlyer events.
 */
namespace Assets.Scripts
{
    using System;
    using System.Collections.Generic;
    using Assets.Scripts.Game;
    using Assets.Scripts.Game.ApiModels.Data;
    using GameConfigurationData = Assets.Scripts.Game.ApiModels.Data.GameConfigurationData;
    using RewardItem = Assets.Scripts.Game.ApiModels.Data.RewardItem;
    using Assets.Scripts.Game.Models;
    using Assets.Scripts.UI.Popups;
    using Context;
    using Context.BuyCardOptions;
    using Facebook.Unity;
    using global::TalreBex.UI.Canvas;
    using Slotmachine;
    using Bingo;

    using UnityEngine;

    /// <summary>
    /// Manager class for DeltaDNA
    /// </summary>
    public class EventTrackingManager
    {
        #region Fields
        /// <summary>
        /// Row and column pairs of every card cell that held a spot when RoundStarted ran.
        /// RoundStarted clears and refills it, and RoundEnded checks marked spot cells against it
        /// to decide whether each spot counts as original or as coming from a booster. The pairs
        /// carry no card index, so a position recorded on any card matches the same position on
        /// every card.
        /// </summary>
        private static List<Tuple<int, int>> cellsWithSpotOnStart = new List<Tuple<int, int>>();
        #endregion

        #region Properties
        #endregion

        #region Private methods

        /// <summary>
        /// Finds the first booster config entry whose booster_name equals the given name and
        /// returns its booster_quality. If the game configuration, its booster list or a matching
        /// entry is missing, it returns "unknown_quality" instead, so callers never get null from a
        /// failed lookup.
        /// </summary>
        private static string GetBoosterType(string name)
        {
            if (ContextLogic.GameConfiguration != null && ContextLogic.GameConfiguration.BoostersConfig != null)
            {
                List<Context.Boosters.BoostersConfigData> allBoosters = ContextLogic.GameConfiguration.BoostersConfig;
                Context.Boosters.BoostersConfigData boosterData = allBoosters.Find((x) => x.booster_name == name);
                if (boosterData != null)
                {
                    return boosterData.booster_quality;
                }
            }
            return "unknown_quality";
        }

        /// <summary>
        /// Adds the player block: level, XP, coin and bingo credit balances, total boosters, and
        /// the summed size of all collections. When there is no player storage it returns before
        /// adding anything, so the event goes out without these keys.
        /// </summary>
        private static void PlayerData(DeltaDNA.GameEvent gameEvent)
        {
            // playerData
            PlayerStorage storage = GameLogic.Instance.PlayerStorage;
            if (storage == null)
            {
                return;
            }

            // Sums each collection's Count. For example, collections holding 2, 0 and 5 items give
            // totalCollectablesBalance 7.
            int totalCollectablesCount = 0;
            foreach (CollectionUserType collection in storage.Collections)
            {
                totalCollectablesCount += collection.Count;
            }

            gameEvent.AddParam("userLevel", storage.Level)
                     .AddParam("userXP", storage.Experience)
                     .AddParam("coinsBalance", storage.CoinsBalance)
                     .AddParam("bingoCreditBalance", storage.BingoCreditsBalance)
                     .AddParam("boostersBalance", storage.TotalBoostersCount)
                     .AddParam("totalCollectablesBalance", totalCollectablesCount);
        }

        /// <summary>
        /// Adds the registration block. firstSession comes straight from GameLogic, and firstDay is
        /// derived from the time elapsed since registration.
        /// </summary>
        private static void RegistrationData(DeltaDNA.GameEvent gameEvent)
        {
            // registrationData
            PlayerAuthData auth = GameApp.Auther.PlayerAuthData;
            // Both operands are second timestamps, so the difference is the age of the account in
            // seconds.
            var diffSec = GameApp.TimeSyncer.SecondsTimeStamp() - auth.RegistrateSecondsTimeStamp;
            // 24 * 60 * 60 is 86400 seconds. An account registered exactly 86400 seconds ago still
            // counts as firstDay true, while one registered 90000 seconds ago gives false.
            bool firstDay = diffSec <= 24 * 60 * 60; // in seconds
            gameEvent.AddParam("firstSession", GameLogic.IsFirstSession).AddParam("firstDay", firstDay);
        }

        /// <summary>
        /// Adds the bingo room block. Each key is added only when its source exists: roomName from
        /// a non-empty island configuration name, roundID from the island's active round, and
        /// gameLocation from the GameObject name of the current screen.
        /// </summary>
        private static void BingoRoomData(DeltaDNA.GameEvent gameEvent)
        {
            // bingoRoomData
            BingoConfigurationData islandConfig = ContextLogic.IslandConfiguration;
            BaseUI baseUI = ScreensContainer.Instance.GetCurrentScreen();
            // An empty name is skipped as well as a missing configuration, so roomName is never
            // sent blank from here.
            if (islandConfig != null && !string.IsNullOrEmpty(islandConfig.Name))
            {
                gameEvent.AddParam("roomName", islandConfig.Name);
            }

            IBingoIsland island = ContextLogic.Island;

            if (island != null)
            {
                BingoRound bingoRound = island.ActiveBingoRound;
                if (bingoRound != null)
                {
                    gameEvent.AddParam("roundID", bingoRound.RoundNo);
                }
            }

            if (baseUI != null)
            {
                gameEvent.AddParam("gameLocation", baseUI.name);
            }
        }

        /// <summary>
        /// Adds the slot room block. It uses the active slot machine's lobby item name as roomName
        /// and the current screen's name as gameLocation, which are the same keys BingoRoomData
        /// writes.
        /// </summary>
        private static void SlotRoomData(DeltaDNA.GameEvent gameEvent)
        {
            // slotRoomData
            BaseUI baseUI = ScreensContainer.Instance.GetCurrentScreen();
            // Both the GameLogic singleton and its slot machine controller are checked, so this
            // helper can run when no slot controller exists. In that case it adds only
            // gameLocation.
            if (GameLogic.Instance != null && GameLogic.Instance.SlotmachineController != null)
            {
                Slotmachine.Logic.Slotmachine activeSlot = GameLogic.Instance.SlotmachineController.ActiveSlotmachine;
                if (activeSlot != null)
                {
                    gameEvent.AddParam("roomName", activeSlot.LobbyItem.Name);
                }
            }

            if (baseUI != null)
            {
                gameEvent.AddParam("gameLocation", baseUI.name);
            }
        }

        /// <summary>
        /// Adds clientVersion from the SDK instance and userLocale taken from the device language
        /// code.
        /// </summary>
        private static void GeneralData(DeltaDNA.GameEvent gameEvent)
        { 
            // generalData
            gameEvent.AddParam("clientVersion", DeltaDNA.DDNA.Instance.ClientVersion)
                     .AddParam("userLocale", DeltaDNA.ClientInfo.LanguageCode);
        }

        /// <summary>
        /// Adds the user settings block from the authenticated player's settings. It returns
        /// without adding anything if the auther, its auth data or the settings are missing.
        /// </summary>
        private static void UserSettingData(DeltaDNA.GameEvent gameEvent)
        {
            if (GameApp.Auther == null || GameApp.Auther.PlayerAuthData == null || GameApp.Auther.PlayerAuthData.Settings == null)
            {
                return;
            }

            UserSettingsData settings = GameApp.Auther.PlayerAuthData.Settings;

            // Maps the numeric population to a short label. PopulationAUsers gives "a" and
            // PopulationWithIndent gives "none"; any other id, including unknown values, falls
            // through to "b".
            string populationName = string.Empty;
            if (settings.population_id == (int)UserSettingsData.Populations.PopulationAUsers)
            {
                populationName = "a";
            }
            else if (settings.population_id == (int)UserSettingsData.Populations.PopulationWithIndent)
            {
                populationName = "none";
            }
            else
            {
                populationName = "b";
            }

            // isTestUserMetric sends the raw integer flag, while isTestUser and isAbTestActive
            // convert the matching flags to booleans by comparing them with the Yes enum values.
            gameEvent.AddParam("isTestUserMetric", settings.is_test_user)
                     .AddParam("isTestUser", (settings.is_test_user == (int)UserSettingsData.TestUser.Yes ? true : false))
                     .AddParam("abTestGroup", settings.ab_group)
                     .AddParam("isAbTestActive", (settings.is_test_active == (int)UserSettingsData.TestActive.Yes ? true : false))
                     .AddParam("populationName", populationName)
                     .AddParam("userSegmentID", settings.segmentation);
        }

        /// <summary>
        /// Converts a reward into a DeltaDNA Product. Currencies are added only when non-zero, each
        /// booster becomes a BOOSTER item with its configured quality, and collections become
        /// COLLECTION items. For example, a reward of 50 coins and two boosters named X gives Coins
        /// 50 plus one BOOSTER item X with amount 2.
        /// </summary>
        private static DeltaDNA.Product ProductByReward(RewardItem reward)
        {
            DeltaDNA.Product product = new DeltaDNA.Product();

            // virtual curencies
            if (reward.BingoCredits != 0)
            {
                product.AddVirtualCurrency("BingoCredits", "PREMIUM_GRIND", reward.BingoCredits);
            }

            if (reward.Coins != 0)
            {
                product.AddVirtualCurrency("Coins", "PREMIUM_GRIND", reward.Coins);
            }

            // boosters
            if (reward.Boosters != null && reward.Boosters.Count > 0)
            {
                foreach (KeyValuePair<string, int> booster in reward.Boosters)
                {
                    product.AddItem(booster.Key, "BOOSTER", booster.Value, GetBoosterType(booster.Key));
                }
            }

            // collections
            BingoConfigurationData islandConfig = ContextLogic.IslandConfiguration;
            // Collections need the current island configuration, because their quality comes from
            // its spawn probability list. Without that configuration no collection items are
            // added.
            if (islandConfig != null && reward.Collections != null && reward.Collections.Count > 0)
            {
                foreach (CollectionUserType coll in reward.Collections)
                {
                    // A collection whose Id has no entry with a matching collection_name is
                    // dropped from the product without a log.
                    Context.Collections.CollectionsSpawnProbabilityData collSpawnItem = islandConfig.CollectionsSpawnProbability.Find((x) => x.collection_name == coll.Id);
                    if (collSpawnItem != null)
                    {
                        product.AddItem(collSpawnItem.collection_name, "COLLECTION", coll.Count, collSpawnItem.collection_quality);
                    }
                }
            }

            return product;
        }

        /// <summary>
        /// Wraps a single coin amount as a Product. Zero is still added, so a spin that wins
        /// nothing reports Coins 0 as received.
        /// </summary>
        private static DeltaDNA.Product ProductByCoins(int coins)
        {
            DeltaDNA.Product product = new DeltaDNA.Product();

            product.AddVirtualCurrency("Coins", "PREMIUM_GRIND", coins);

            return product;
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Starts the DeltaDNA SDK once per run. It returns early if there is no SDK instance, if
        /// the SDK has already started, or if no authenticated user ID exists yet. Because every
        /// event method calls it first, the SDK starts on the first event that follows login.
        /// </summary>
        private static void InitDDNA()
        {
            if (DeltaDNA.DDNA.Instance == null)
            {
                return;
            }
            // This check keeps repeated calls from every event method from restarting the SDK or
            // attaching the push and error handlers again.
            if (DeltaDNA.DDNA.Instance.HasStarted)
            {
                return;
            }

            PlayerAuthData auth = GameApp.Auther.PlayerAuthData;
            if (auth == null || string.IsNullOrEmpty(auth.UserId))
            {
                return;
            }

            string userID = auth.UserId;

            // The SDK's own automatic newPlayer, clientDevice and gameStarted events are turned
            // off. This class records its own versions of those events, with the shared parameter
            // blocks added.
            DeltaDNA.DDNA.Instance.Settings.OnFirstRunSendNewPlayerEvent = false;
            DeltaDNA.DDNA.Instance.Settings.OnInitSendClientDeviceEvent = false;
            DeltaDNA.DDNA.Instance.Settings.OnInitSendGameStartedEvent = false;

            // Only these four environment names are recognised. For any other name both flags stay
            // false unless the fetcher check below forces test mode, and the method then returns
            // before StartSDK.
            bool useTest = GameApp.EnvironmentName == "staging" || GameApp.EnvironmentName == "development";
            bool useLive = GameApp.EnvironmentName == "live" || GameApp.EnvironmentName == "prelive";
            // If the fetcher is a WWWFetcher whose BaseUrl lacks the expected backend host string,
            // test mode is forced and live mode cleared, whatever the environment name says.
            if (GameApp.Fetcher is global::TalreBex.Fetcher.WWWFetcher)
            {
                global::TalreBex.Fetcher.WWWFetcher curFetcher = GameApp.Fetcher as global::TalreBex.Fetcher.WWWFetcher;
                string curFetcherBaseUrl = curFetcher.BaseUrl;
                if (!curFetcherBaseUrl.Contains("game-backend.example"))
                {
                    useTest = true;
                    useLive = false;
                }
            }

            if (useTest)
            {
                DeltaDNA.DDNA.Instance.Settings.DebugMode = true;
            }
            else if (useLive)
            {
                DeltaDNA.DDNA.Instance.Settings.DebugMode = false;
            }

            // The client version is set before StartSDK, so it is in place when the SDK starts and
            // later events read it.
            DeltaDNA.DDNA.Instance.ClientVersion = GameApp.GameVersion;

            // The development key goes with test mode and the production key with live mode. The
            // collect and engage URLs are the same in both cases.
            if (useTest)
            {
                DeltaDNA.DDNA.Instance.StartSDK(GameApp.DDNAKeyDevelopment, GameApp.DDNACollectURL, GameApp.DDNAEngageURL, userID);
            }
            else if (useLive)
            {
                DeltaDNA.DDNA.Instance.StartSDK(GameApp.DDNAKeyProduction, GameApp.DDNACollectURL, GameApp.DDNAEngageURL, userID);
            }
            else
            {
                // With neither mode selected the SDK stays unstarted. Push registration, the
                // clientDevice event and the error hook are then skipped, and the next event
                // method runs all these checks again.
                return;
            }

            RegisterForPushNotifications();

            // track clientDevice
            ClientDevice();

            // Every message reaching the logger's error hook is recorded as a techError with an
            // empty errorType. The handler is attached only on the path that reached StartSDK.
            TeldaRen.LLogger.OnErrorLog += (text) =>
            {
                EventTrackingManager.TechError(string.Empty, text);
            };
        }

        /// <summary>
        /// Registers for push notifications. To receive push notifications we first need to register our device with the appropriate system. Registering apns enables your game to receive notification messages using Apple's Push Notification service. You will receive your push token in one of the methods OnDidRegisterForPushNotifications or OnDidFailToRegisterForPushNotifications.
        /// </summary>
        public static void RegisterForPushNotifications()
        {
            // On iOS and Android the handlers are attached before registration is requested, so
            // the result callbacks can fire. On every other platform this method does nothing.
            if (Application.platform == RuntimePlatform.IPhonePlayer) // iOS
            {
                DeltaDNA.DDNA.Instance.IosNotifications.OnDidFailToRegisterForPushNotifications += OnDidFailToRegisterForPushNotifications;
                DeltaDNA.DDNA.Instance.IosNotifications.OnDidRegisterForPushNotifications += OnDidRegisterForPushNotifications;
                DeltaDNA.DDNA.Instance.IosNotifications.RegisterForPushNotifications();
            }
            else if (Application.platform == RuntimePlatform.Android) // Android
            {
                DeltaDNA.DDNA.Instance.AndroidNotifications.OnDidFailToRegisterForPushNotifications += OnDidFailToRegisterForPushNotifications;
                DeltaDNA.DDNA.Instance.AndroidNotifications.OnDidRegisterForPushNotifications += OnDidRegisterForPushNotifications;
                DeltaDNA.DDNA.Instance.AndroidNotifications.RegisterForPushNotifications(false);
            }
        }

        private static void OnDidRegisterForPushNotifications(string data)
        {
        }

        private static void OnDidFailToRegisterForPushNotifications(string data)
        {
        }

        private static void OnDidLaunchWithPushNotification(string data)
        {
        }

        private static void OnDidReceivePushNotification(string data)
        {
        }

        /// <summary>
        /// Starts a DeltaDNA session, then records gameStarted. That call goes on to send the
        /// AppsFlyer login event and the adSetAttribution and appOpenAttribution events.
        /// </summary>
        public static void NewSession()
        {
            // InitDDNA must run first, because NewSession is called on the SDK instance that
            // InitDDNA starts.
            InitDDNA();

            DeltaDNA.DDNA.Instance.NewSession();

            GameStarted();
        }

        /// <summary>
        /// Records the user's record when newPlayer
        /// </summary>
        public static void NewPlayer()
        {
            // Records newPlayer with the shared blocks, then sends AppsFlyer's registration event
            // through CompleteRegistration.
            InitDDNA();

            // new player
            DeltaDNA.GameEvent eventNewPlayer = new DeltaDNA.GameEvent("newPlayer");
            // userCountry is added only when the device reports a country code.
            if (DeltaDNA.ClientInfo.CountryCode != null)
            {
                eventNewPlayer.AddParam("userCountry", DeltaDNA.ClientInfo.CountryCode);
            }

            UserSettingData(eventNewPlayer);

            PlayerData(eventNewPlayer);

            // userSettingData
            UserSettingData(eventNewPlayer);

            // registrationData
            RegistrationData(eventNewPlayer);

            DeltaDNA.DDNA.Instance.RecordEvent(eventNewPlayer);

            // CompleteRegistration sends nothing to AppsFlyer when there is no authenticated user
            // ID.
            Assets.Scripts.EventTrackingManager.CompleteRegistration();
        }

        /// <summary>
        /// Records the user's record when clientDevice
        /// </summary>
        public static void ClientDevice()
        {
            // Records device details. It is called from InitDDNA right after the SDK starts and
            // can also be called directly.
            InitDDNA();

            // A null or empty DeviceUDID is sent as an empty string, so deviceUDID is present on
            // every clientDevice event.
            DeltaDNA.GameEvent eventClientDevice = new DeltaDNA.GameEvent("clientDevice")
                 .AddParam("deviceName", DeltaDNA.ClientInfo.DeviceName)
                 .AddParam("deviceType", DeltaDNA.ClientInfo.DeviceType)
                 .AddParam("hardwareVersion", DeltaDNA.ClientInfo.DeviceModel)
                 .AddParam("operatingSystem", DeltaDNA.ClientInfo.OperatingSystem)
                 .AddParam("operatingSystemVersion", DeltaDNA.ClientInfo.OperatingSystemVersion)
                 .AddParam("timezoneOffset", DeltaDNA.ClientInfo.TimezoneOffset)
                 .AddParam("deviceUDID", String.IsNullOrEmpty(GameApp.DeviceUDID) ? String.Empty : GameApp.DeviceUDID)
                 .AddParam("userLanguage", DeltaDNA.ClientInfo.LanguageCode);

            // manufacturer is optional and is added only when the device reports one.
            if (DeltaDNA.ClientInfo.Manufacturer != null)
            {
                eventClientDevice.AddParam("manufacturer", DeltaDNA.ClientInfo.Manufacturer);
            }

            UserSettingData(eventClientDevice);

            PlayerData(eventClientDevice);

            // userSettingData
            UserSettingData(eventClientDevice);

            // registrationData
            RegistrationData(eventClientDevice);

            DeltaDNA.DDNA.Instance.RecordEvent(eventClientDevice);
        }

        /// <summary>
        /// Records the user's record when gameStart
        /// </summary>
        public static void GameStarted()
        {
            // Records gameStarted with the locale, push identifiers and config data version. It
            // then chains three more calls: the AppsFlyer login, adSetAttribution and
            // appOpenAttribution.
            InitDDNA();

            // This uses ClientInfo.Locale, whereas GeneralData fills userLocale from the language
            // code.
            DeltaDNA.GameEvent eventGameStarted = new DeltaDNA.GameEvent("gameStarted")
                 .AddParam("clientVersion", DeltaDNA.DDNA.Instance.ClientVersion)
                 .AddParam("userLocale", DeltaDNA.ClientInfo.Locale);

            // The push token and Android registration ID are added only when non-empty. On a first
            // launch they may not have arrived yet.
            if (!String.IsNullOrEmpty(DeltaDNA.DDNA.Instance.PushNotificationToken))
            {
                eventGameStarted.AddParam("pushNotificationToken", DeltaDNA.DDNA.Instance.PushNotificationToken);
            }

            if (!String.IsNullOrEmpty(DeltaDNA.DDNA.Instance.AndroidRegistrationID))
            {
                eventGameStarted.AddParam("androidRegistrationID", DeltaDNA.DDNA.Instance.AndroidRegistrationID);
            }

            UserSettingData(eventGameStarted);

            // playerData
            PlayerData(eventGameStarted);

            // userSettingData
            UserSettingData(eventGameStarted);

            // registrationData
            RegistrationData(eventGameStarted);

            // data version
            GameConfigurationData gameConfiguration = GameLogic.Instance.AppFetcher.GameConfiguration;
            // dataVersion is the configuration's Version as a string and is added only when the
            // fetched game configuration exists.
            if (gameConfiguration != null)
            {
                eventGameStarted.AddParam("dataVersion", gameConfiguration.Version.ToString());
            }

            DeltaDNA.DDNA.Instance.RecordEvent(eventGameStarted);

            // Login, AdSetAttribution and AppOpenAttribution run after gameStarted is recorded, so
            // the attribution events follow it in the queue.
            Login();

            AdSetAttribution();

            AppOpenAttribution();
        }

        /// <summary>
        /// Records the user's record when registered is completed
        /// </summary>
        public static void RegistrationCompleted()
        {
            // Records registrationCompleted with the shared blocks and, like NewPlayer, also sends
            // AppsFlyer's registration event.
            InitDDNA();

            DeltaDNA.GameEvent eventRegistrationCompleted = new DeltaDNA.GameEvent("registrationCompleted");

            UserSettingData(eventRegistrationCompleted);

            // playerData
            PlayerData(eventRegistrationCompleted);

            // userSettingData
            UserSettingData(eventRegistrationCompleted);

            // registrationData
            RegistrationData(eventRegistrationCompleted);

            DeltaDNA.DDNA.Instance.RecordEvent(eventRegistrationCompleted);

            Assets.Scripts.EventTrackingManager.CompleteRegistration();
        }

        /// <summary>
        /// Records the user's record when techError
        /// </summary>
        public static void TechError(string type, string message)
        {
            // Records techError with the shared blocks, the error type and a message cut to at
            // most 500 characters.
            InitDDNA();

            DeltaDNA.GameEvent eventTechError = new DeltaDNA.GameEvent("techError");

            UserSettingData(eventTechError);

            // playerData
            PlayerData(eventTechError);

            // userSettingData
            UserSettingData(eventTechError);

            // registrationData
            RegistrationData(eventTechError);

            string messageShortn = string.Empty;
            // Long messages keep only their first 500 characters. For example, a 620-character
            // message is sent as characters 0 to 499, and a 300-character message is sent
            // unchanged.
            if (message.Length > 500)
            {
                messageShortn = message.Substring(0, 500);
            }
            else
            {
                messageShortn = message;
            }

            eventTechError.AddParam("errorType", type)
                          .AddParam("errorMessage", messageShortn);

            DeltaDNA.DDNA.Instance.RecordEvent(eventTechError);
        }

        /// <summary>
        /// Records the user's record when uploadStarted
        /// </summary>
        public static void UploadStarted()
        {
            // Records uploadStarted with the shared player, settings and registration blocks only.
            InitDDNA();

            DeltaDNA.GameEvent eventUploadStarted = new DeltaDNA.GameEvent("uploadStarted");

            UserSettingData(eventUploadStarted);

            // playerData
            PlayerData(eventUploadStarted);

            // userSettingData
            UserSettingData(eventUploadStarted);

            // registrationData
            RegistrationData(eventUploadStarted);

            DeltaDNA.DDNA.Instance.RecordEvent(eventUploadStarted);
        }

        /// <summary>
        /// Records the user's record when uploadEnded
        /// </summary>
        public static void UploadEnded()
        {
            // Records uploadEnded with the same shared blocks as uploadStarted.
            InitDDNA();

            DeltaDNA.GameEvent eventUploadEnded = new DeltaDNA.GameEvent("uploadEnded");

            UserSettingData(eventUploadEnded);

            // playerData
            PlayerData(eventUploadEnded);

            // userSettingData
            UserSettingData(eventUploadEnded);

            // registrationData
            RegistrationData(eventUploadEnded);

            DeltaDNA.DDNA.Instance.RecordEvent(eventUploadEnded);
        }

        /// <summary>
        /// Records the user's record when gameEnded
        /// </summary>
        public static void GameEnded()
        {
            // Records gameEnded with the shared blocks only.
            InitDDNA();

            DeltaDNA.GameEvent eventGameEnded = new DeltaDNA.GameEvent("gameEnded");

            UserSettingData(eventGameEnded);

            // playerData
            PlayerData(eventGameEnded);

            // userSettingData
            UserSettingData(eventGameEnded);

            // registrationData
            RegistrationData(eventGameEnded);

            DeltaDNA.DDNA.Instance.RecordEvent(eventGameEnded);
        }

        /// <summary>
        /// Records the user's record when socialConnect
        /// </summary>
        public static void SocialConnectFacebook()
        {
            // Records socialConnect for Facebook, adding the player's profile fields from the auth
            // data. The auth data is used without a null check, so the player must already be
            // authenticated.
            InitDDNA();

            PlayerAuthData auth = GameApp.Auther.PlayerAuthData;

            DeltaDNA.GameEvent eventSocialConnect = new DeltaDNA.GameEvent("socialConnect");

            UserSettingData(eventSocialConnect);

            // playerData
            PlayerData(eventSocialConnect);

            // userSettingData
            UserSettingData(eventSocialConnect);

            // registrationData
            RegistrationData(eventSocialConnect);

            // Each profile field that is null is sent as an empty string, so every key is present.
            // Gender is also upper-cased, so "male" becomes "MALE".
            eventSocialConnect.AddParam("socialPlatform", "FACEBOOK")
                              .AddParam("fbID", auth.FacebookId == null ? string.Empty : auth.FacebookId)
                              .AddParam("signUpCountry", auth.Country == null ? string.Empty : auth.Country)
                              .AddParam("gender", auth.Gender == null ? string.Empty : auth.Gender.ToUpper())
                              .AddParam("language", auth.Language == null ? string.Empty : auth.Language)
                              .AddParam("email", auth.UserEmail == null ? string.Empty : auth.UserEmail)
                              .AddParam("firstName", auth.FirstName == null ? string.Empty : auth.FirstName)
                              .AddParam("lastName", auth.LastName == null ? string.Empty : auth.LastName);

            DeltaDNA.DDNA.Instance.RecordEvent(eventSocialConnect);
        }

        /// <summary>
        /// Records the user's record when playerMerged
        /// </summary>
        public static void PlayerMerged()
        {
            // Records playerMerged after switching the SDK to the current user ID, and sends the
            // previous ID as oldUserID.
            InitDDNA();

            // The old ID must be read before the assignment below, or oldUserID would equal the
            // new ID.
            string oldUserID = DeltaDNA.DDNA.Instance.UserID;

            PlayerAuthData auth = GameApp.Auther.PlayerAuthData;
            if (auth == null || string.IsNullOrEmpty(auth.UserId))
            {
                // Without an authenticated user the method returns before changing the SDK user,
                // and no event is recorded.
                return;
            }
            string userID = auth.UserId;
            DeltaDNA.DDNA.Instance.UserID = userID;

            DeltaDNA.GameEvent eventPlayerMerged = new DeltaDNA.GameEvent("playerMerged");

            UserSettingData(eventPlayerMerged);

            // playerData
            PlayerData(eventPlayerMerged);

            // userSettingData
            UserSettingData(eventPlayerMerged);

            // registrationData
            RegistrationData(eventPlayerMerged);

            eventPlayerMerged.AddParam("oldUserID", oldUserID);

            DeltaDNA.DDNA.Instance.RecordEvent(eventPlayerMerged);
        }

        /// <summary>
        /// Records the user's record when adSetAttribution
        /// </summary>
        public static void AdSetAttribution()
        {
            // Records adSetAttribution with the shared blocks plus AppsFlyer conversion data, if
            // any has arrived. It also writes a debug log line in both cases.
            InitDDNA();

            DeltaDNA.GameEvent eventAdSetAttribution = new DeltaDNA.GameEvent("adSetAttribution");

            UserSettingData(eventAdSetAttribution);

            // playerData
            PlayerData(eventAdSetAttribution);

            // userSettingData
            UserSettingData(eventAdSetAttribution);

            // registrationData
            RegistrationData(eventAdSetAttribution);

            // Conversion data comes from the AppsFlyer callbacks object. It stays null until
            // AppsFlyer has delivered it, and in that case only the shared blocks are sent.
            ConversionData data = AppsFlyerTrackerCallbacks.Instance.ConversionData;
            if (data != null)
            {
                // Every attribution field that is null is sent as an empty string, so all seven
                // keys appear together whenever data exists.
                eventAdSetAttribution.AddParam("adset", data.adset == null ? string.Empty : data.adset)
                                     .AddParam("adset_id", data.adset_id == null ? string.Empty : data.adset_id)
                                     .AddParam("campaign", data.campaign == null ? string.Empty : data.campaign)
                                     .AddParam("campaign_id", data.campaign_id == null ? string.Empty : data.campaign_id)
                                     .AddParam("media_source", data.media_source == null ? string.Empty : data.media_source)
                                     .AddParam("ad_id", data.ad_id == null ? string.Empty : data.ad_id)
                                     .AddParam("af_status", data.af_status == null ? string.Empty : data.af_status);
            }

            if (data != null)
            {
                TeldaRen.LLogger.Current.DebugTag("adSetAttribution", new object[] {
                            "af_status: " + (data.af_status == null ? string.Empty : data.af_status) +
                            ", ad_id: " + (data.ad_id == null ? string.Empty : data.ad_id) +
                            ", media_source: " + (data.media_source == null ? string.Empty : data.media_source) +
                            ", campaign_id: " + (data.campaign_id == null ? string.Empty : data.campaign_id) +
                            ", adset: " + (data.adset == null ? string.Empty : data.adset) +
                            "; adset_id: " + (data.adset_id == null ? string.Empty : data.adset_id) +
                            "; campaign: " + (data.campaign == null ? string.Empty : data.campaign)
                        });
            }
            else
            {
                TeldaRen.LLogger.Current.DebugTag("adSetAttribution", new object[] { "conversionData is NULL" });
            }

            DeltaDNA.DDNA.Instance.RecordEvent(eventAdSetAttribution);
        }

        /// <summary>
        /// Records the user's record when appOpenAttribution
        /// </summary>
        public static void AppOpenAttribution()
        {
            // Records appOpenAttribution from AppsFlyer's app-open deep link data. Unlike most
            // events here it adds none of the shared player or settings blocks.
            InitDDNA();

            DeltaDNA.GameEvent eventAppOpenAttribution = new DeltaDNA.GameEvent("appOpenAttribution");

            AppOpenAttribution appOpenAttributionData = AppsFlyerTrackerCallbacks.Instance.AppOpenAttribution;
            string platform = string.Empty;

            if (appOpenAttributionData != null)
            {
                // The deep link fields are sent with an _appOpen suffix. Each null field becomes
                // an empty string.
                eventAppOpenAttribution.AddParam("af_deeplink_appOpen", appOpenAttributionData.af_deeplink == null ? string.Empty : appOpenAttributionData.af_deeplink)
                                       .AddParam("af_status_appOpen", appOpenAttributionData.af_status == null ? string.Empty : appOpenAttributionData.af_status)
                                       .AddParam("campaign_appOpen", appOpenAttributionData.campaign == null ? string.Empty : appOpenAttributionData.campaign)
                                       .AddParam("host_appOpen", appOpenAttributionData.host == null ? string.Empty : appOpenAttributionData.host)
                                       .AddParam("media_source_appOpen", appOpenAttributionData.media_source == null ? string.Empty : appOpenAttributionData.media_source)
                                       .AddParam("path_appOpen", appOpenAttributionData.path == null ? string.Empty : appOpenAttributionData.path);

                // The deep link host is handed to the freebies controller as its push promo code.
                // This is a side effect outside analytics, and the host is passed on even when
                // null.
                GameLogic.Instance.FreebiesController.AppsflyerPushPromocode = appOpenAttributionData.host;
                Debug.LogError("Got the APPSFLYER DEEPLINK: " + appOpenAttributionData.af_deeplink);

                eventAppOpenAttribution.AddParam("scheme_appOpen", appOpenAttributionData.scheme == null ? string.Empty : appOpenAttributionData.scheme);
            }

            if (appOpenAttributionData != null)
            {
                TeldaRen.LLogger.Current.DebugTag("appOpenAttribution", new object[] {
                            "af_deeplink: " + (appOpenAttributionData.af_deeplink == null ? string.Empty : appOpenAttributionData.af_deeplink) +
                            ", af_status: " + (appOpenAttributionData.af_status == null ? string.Empty : appOpenAttributionData.af_status) +
                            ", campaign: " + (appOpenAttributionData.campaign == null ? string.Empty : appOpenAttributionData.campaign) +
                            ", host: " + (appOpenAttributionData.host == null ? string.Empty : appOpenAttributionData.host) +
                            ", install_time: " + (global::TalreBex.Helpers.TimeHelper.ToSecondsTimeStamp(appOpenAttributionData.install_time)) +
                            ", media_source_appOpen: " + (appOpenAttributionData.media_source == null ? string.Empty : appOpenAttributionData.media_source) +
                            ", path: " + (appOpenAttributionData.path == null ? string.Empty : appOpenAttributionData.path) +
                            ", platform: " + (platform == null ? string.Empty : platform) +
                            ", scheme: " + (appOpenAttributionData.scheme == null ? string.Empty : appOpenAttributionData.scheme)
                        });
            }
            else
            {
                TeldaRen.LLogger.Current.DebugTag("appOpenAttribution", new object[] { "conversionData is NULL" });
            }

            DeltaDNA.DDNA.Instance.RecordEvent(eventAppOpenAttribution);
        }

        /// <summary>
        /// Where the purchase started. Callers set it, and Transaction sends it as buyPanelID when
        /// non-empty. Nothing in this class clears it.
        /// </summary>
        public static string PlaceOfPurchase { get; set; }
        /// <summary>
        /// Popup ID as text, set by callers. Transaction and UiInteraction send it as the integer
        /// popupID only when it parses as an int.
        /// </summary>
        public static string PopupId { get; set; }
        /// <summary>
        /// Title of the popup the purchase came from, sent as popupName by Transaction and by
        /// UiInteraction when the name is "transaction".
        /// </summary>
        public static string PopupTitle { get; set; }
        /// <summary>
        /// Offer behind the current purchase flow. UiInteraction reads it for offerName and offerID
        /// when the interaction name is "transaction".
        /// </summary>
        public static OfferItemConfiguration Offer { get; set; }

        /// <summary>
        /// Records the user's record when transaction
        /// </summary>
        public static void Transaction(PurchaseData purchaseData, OfferItemConfiguration offer, BuyCardOptionData buyCardData, RewardItem rewardItem)
        {
            // Records a transaction for either an offer or a bingo card purchase, then passes the
            // offer to Purchase for AppsFlyer. The offer branch takes priority: buyCardData is
            // used only when offer is null. If both are null, empty products and an empty
            // transactionName are sent.
            InitDDNA();

            // transaction
            DeltaDNA.GameEvent eventTransaction = new DeltaDNA.GameEvent("transaction");

            UserSettingData(eventTransaction);

            // playerData
            PlayerData(eventTransaction);

            // userSettingData
            UserSettingData(eventTransaction);

            // registrationData
            RegistrationData(eventTransaction);

            // bingoRoomData
            BingoRoomData(eventTransaction);

            // The current screen is dereferenced without a null check, so a screen must be
            // showing. On the slot screen the slot room block is added after the bingo room block.
            BaseUI baseUI = ScreensContainer.Instance.GetCurrentScreen();
            if (baseUI.name.ToLower() == "slotscreen")
            {
                SlotRoomData(eventTransaction);
            }

            DeltaDNA.Product productSpent = new DeltaDNA.Product();
            DeltaDNA.Product productReceived = new DeltaDNA.Product();
            string transactionType = string.Empty;

            if (offer != null)
            {
                // Received products come from the rewardItem argument, not from offer.Reward, so
                // the caller must pass the reward that was actually granted.
                productReceived = ProductByReward(rewardItem);

                // virtual curencies
                if (offer.BingoCredits > 0)
                {
                    productSpent.AddVirtualCurrency("BingoCredits", "PREMIUM_GRIND", offer.BingoCredits);
                }
                else if (offer.Coins > 0)
                {
                    productSpent.AddVirtualCurrency("Coins", "PREMIUM_GRIND", offer.Coins);
                }
                else
                {
                    productSpent.SetRealCurrency("USD", offer.Price);
                }

                // define transaction type
                if (offer.Reward.BingoCredits > 0)
                {
                    transactionType = "buyCredits";
                }
                else if (offer.Reward.Coins > 0)
                {
                    transactionType = "buyCoins";
                }
                else if (
                    (offer.Reward.Boosters != null && offer.Reward.Boosters.Count > 0)
                    || (offer.Reward.BoostersRestriction != null && offer.Reward.BoostersRestriction.Count > 0)
                    || (offer.Reward.SpecificBoosters != null && offer.Reward.SpecificBoosters.Count > 0)
                )
                {
                    transactionType = "buyBoosters";
                }
                else if (offer.Reward.DaubAlertHours > 0 || offer.Reward.DaubAlertOnRounds == 1)
                {
                    transactionType = "buyDaubAlert";
                }
                else if (offer.Reward.RewardCommonQualityCollection > 0 || offer.Reward.RewardRareQualityCollection > 0 || offer.Reward.RewardUniqueQualityCollection > 0)
                {
                    transactionType = "buyFromSpareCollectionsShop";
                }
                else if (offer.Title == "PawnShopReroll")
                {
                    transactionType = "pawnShopReroll";
                }

                // tradeNumber is the reroll price step for the offer's price list length plus the
                // player's current free rerolls. For example, a step of 2 with 1 free reroll gives
                // 3. SpareCollectionTrade uses the same formula.
                if (offer.Reward.RewardCommonQualityCollection > 0 || offer.Reward.RewardRareQualityCollection > 0 || offer.Reward.RewardUniqueQualityCollection > 0)
                {
                    int priceStepIndex = GameLogic.Instance.PlayerStorage.GetPawnShopRerollPriceStep(offer.RerollPurchaseCoinsPrice.Count) + GameLogic.Instance.PlayerStorage.GetPawnShopCurrentFreeRerolls();
                    eventTransaction.AddParam("tradeNumber", priceStepIndex);
                }

                eventTransaction.AddParam("offerID", offer.OfferId)
                                .AddParam("offerName", offer.Title);
            }
            else if (buyCardData != null)
            {
                // Card purchases are modelled as one "bingoCard" CARD item with the card count,
                // paid for with the price in bingo credits.
                productReceived.AddItem("bingoCard", "CARD", buyCardData.cards_count, string.Empty);
                productSpent.AddVirtualCurrency("BingoCredits", "PREMIUM_GRIND", buyCardData.price.bingo_credits);
                transactionType = "buyBingoCards";
            }


            PlayerStorage storage = GameLogic.Instance.PlayerStorage;

            // transactionType is the constant "PURCHASE"; the derived category travels as
            // transactionName.
            eventTransaction.AddParam("productsReceived", productReceived)
                            .AddParam("productsSpent", productSpent)
                            .AddParam("transactionType", "PURCHASE")
                            .AddParam("transactionName", transactionType);

            // transactionCount is sent only when store purchase data exists, meaning a real-money
            // purchase.
            if (purchaseData != null)
            {
                eventTransaction.AddParam("transactionCount", storage.TransactionCount);
            }

            // Store receipts are attached by platform. Android sends the raw JSON and its
            // signature under GOOGLE, and iOS sends the signed data under APPLE. Other platforms
            // send no receipt.
            if (Application.platform == RuntimePlatform.Android)
            {
                if (purchaseData != null)
                {
                    eventTransaction.AddParam("transactionServer", "GOOGLE")
                                    .AddParam("transactionReceipt", purchaseData.RawJsonData)
                                    .AddParam("transactionReceiptSignature", purchaseData.Signature);
                }
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                if (purchaseData != null)
                {
                    eventTransaction.AddParam("transactionServer", "APPLE")
                                    .AddParam("transactionReceipt", purchaseData.SignedData);
                }
            }


            if (!string.IsNullOrEmpty(PopupId))
            {
                int popupIdInt = 0;
                // A non-numeric popup ID is dropped rather than sent as text. For example, "12" is
                // sent as 12 and "abc" is skipped.
                if (int.TryParse(PopupId, out popupIdInt))
                {
                    eventTransaction.AddParam("popupID", popupIdInt);
                }
            }
            if (!string.IsNullOrEmpty(PopupTitle))
            {
                eventTransaction.AddParam("popupName", PopupTitle);
            }

            if (!string.IsNullOrEmpty(PlaceOfPurchase))
            {
                eventTransaction.AddParam("buyPanelID", PlaceOfPurchase);
            }

            DeltaDNA.DDNA.Instance.RecordEvent(eventTransaction);

            // Purchase returns without sending anything when the offer is null or has no BundleId,
            // so card purchases produce no AppsFlyer event.
            Purchase(offer);
        }

        /// <summary>
        /// Records the user's record when spareCollectionTrade
        /// </summary>
        public static void SpareCollectionTrade(OfferItemConfiguration offer, string priceType, int priceItemAmount, string rewardType, int rewardItemAmount)
        {
            // Records spareCollectionsTrade with the trade's price and reward details. It adds
            // none of the shared blocks. When offer is null it logs and still records the event
            // with no parameters.
            InitDDNA();
            DeltaDNA.GameEvent eventSpareCollectionsTrade = new DeltaDNA.GameEvent("spareCollectionsTrade");
            if (offer != null)
            {
                eventSpareCollectionsTrade.AddParam("offerName", offer.Title);
                eventSpareCollectionsTrade.AddParam("priceType", priceType);
                eventSpareCollectionsTrade.AddParam("priceItemAmount", priceItemAmount);
                eventSpareCollectionsTrade.AddParam("rewardType", rewardType);
                eventSpareCollectionsTrade.AddParam("rewardItemAmount", rewardItemAmount);

                // rerollListEnd is the price step the player storage returns for a reroll price
                // list of this length. Adding the current free rerolls gives the tradeNumber, as
                // in Transaction.
                int rerollListEnd = GameLogic.Instance.PlayerStorage.GetPawnShopRerollPriceStep(offer.RerollPurchaseCoinsPrice.Count);

                int priceStepIndex = rerollListEnd + GameLogic.Instance.PlayerStorage.GetPawnShopCurrentFreeRerolls();
                eventSpareCollectionsTrade.AddParam("tradeNumber", priceStepIndex);
            }
            else
            {
                TeldaRen.LLogger.Current.DebugTag("DDNA", new object[] { "spareCollectionsTrade is Null" });
            }
            DeltaDNA.DDNA.Instance.RecordEvent(eventSpareCollectionsTrade);
        }

        /// <summary>
        /// Records the user's record when achievement
        /// </summary>
        public static void Achievement(AchievementConfigType achievement, int progressStepIndex, bool isCollected = false, RewardItem reward = null)
        {
            // Records an achievement event with both the bingo and the slot room blocks. When the
            // achievement is collected and has a reward, a separate reward event is recorded
            // first.
            InitDDNA();

            // achievement
            DeltaDNA.GameEvent eventAchievement = new DeltaDNA.GameEvent("achievement");

            UserSettingData(eventAchievement);

            // playerData
            PlayerData(eventAchievement);

            // userSettingData
            UserSettingData(eventAchievement);

            // registrationData
            RegistrationData(eventAchievement);

            // bingoRoomData
            BingoRoomData(eventAchievement);

            // slotRoomData
            SlotRoomData(eventAchievement);

            if (achievement != null)
            {
                // Title and Description are indexed by progressStepIndex, so the index must be
                // within both arrays.
                eventAchievement.AddParam("achievementTitle", achievement.Title[progressStepIndex]);
                eventAchievement.AddParam("acheivementType", achievement.MetaType);
                eventAchievement.AddParam("acheivementSubType", achievement.SubType);
                eventAchievement.AddParam("achievementDescription", achievement.Description[progressStepIndex]);
                eventAchievement.AddParam("achievementCollected", isCollected);
                // achievementCompleted is the constant true; only achievementCollected varies with
                // the caller.
                eventAchievement.AddParam("achievementCompleted", true);

                if (reward != null && isCollected)
                {
                    // The reward event is recorded inside this call, before the achievement event
                    // itself, under the reward name "AchievementsReward".
                    Reward(reward, "AchievementsReward");
                }
            }
            else
            {
                TeldaRen.LLogger.Current.DebugTag("DDNA", new object[] { "Achievement IS NULL" });
            }

            DeltaDNA.DDNA.Instance.RecordEvent(eventAchievement);
        }

        /// <summary>
        /// Records the user's record when reward
        /// </summary>
        public static void Reward(RewardItem reward, string rewardName)
        {
            // Records a reward event with the named reward's products and, for collection rewards,
            // how many collection types the player holds in this room. The debug log runs before
            // InitDDNA, so it appears even if the SDK cannot start.
            TeldaRen.LLogger.Current.DebugTag("DDNA", new object[] { "Send EVENT Reward: " + rewardName });
            InitDDNA();

            DeltaDNA.GameEvent eventReward = new DeltaDNA.GameEvent("reward");

            UserSettingData(eventReward);

            // playerData
            PlayerData(eventReward);

            // userSettingData
            UserSettingData(eventReward);

            // registrationData
            RegistrationData(eventReward);

            // bingoRoomData
            BingoRoomData(eventReward);

            if (reward != null)
            {
                DeltaDNA.Product product = ProductByReward(reward);
                // The reward is nested as its own parameter group holding rewardName and
                // rewardProducts, instead of flat keys on the event.
                eventReward.AddParam("reward", new DeltaDNA.Params().AddParam("rewardName", rewardName).AddParam("rewardProducts", product));
                if (reward.Collections != null && reward.Collections.Count > 0)
                {
                    BingoConfigurationData islandConfig = ContextLogic.IslandConfiguration;
                    if (islandConfig != null)
                    {
                        // All is the number of spawnable collections in the island configuration,
                        // and types comes from the collections controller for that same list. For
                        // example, 12 entries with 9 held types gives collectablesLeftInRoom 3.
                        int collAmountOfAll = islandConfig.CollectionsSpawnProbability.Count;
                        int collAmountOfTypes = GameLogic.Instance.CollectionsController.GetCollectionsAmountOfTypes(islandConfig.CollectionsSpawnProbability);
                        int left = collAmountOfAll - collAmountOfTypes;

                        eventReward.AddParam("collectablesBalance", collAmountOfTypes).AddParam("collectablesLeftInRoom", left);
                    }
                }
            }
            else
            {
                // A null reward is logged, and the event is still recorded with only the shared
                // blocks.
                TeldaRen.LLogger.Current.DebugTag("DDNA", new object[] { "Reward is NULL EVENT Reward: " + rewardName });
            }

            DeltaDNA.DDNA.Instance.RecordEvent(eventReward);
        }

        /// <summary>
        /// Records the user's record when collectablesUpdate
        /// </summary>
        public static void CollectablesUpdate()
        {
            // Records collectablesUpdate with the shared blocks and the bingo room block.
            InitDDNA();

            DeltaDNA.GameEvent eventBoosterEnabled = new DeltaDNA.GameEvent("collectablesUpdate");

            UserSettingData(eventBoosterEnabled);

            // playerData
            PlayerData(eventBoosterEnabled);

            // userSettingData
            UserSettingData(eventBoosterEnabled);

            // registrationData
            RegistrationData(eventBoosterEnabled);

            // bingoRoomData
            BingoRoomData(eventBoosterEnabled);

            int totalCollectablesBalance = 0;
            int collectablesLeftInRoom = 0;
            int collectableName = 0;

            eventBoosterEnabled.AddParam("collectableName", collectableName)
                               .AddParam("collectablesLeftInRoom", collectablesLeftInRoom)
                               .AddParam("totalCollectablesBalance", totalCollectablesBalance);

            DeltaDNA.DDNA.Instance.RecordEvent(eventBoosterEnabled);
        }

        /// <summary>
        /// Records the user's record when boosterEnabled
        /// </summary>
        public static void BoosterEnabled(string name)
        {
            // Records boosterEnabled with the booster name and its configured quality; unknown
            // boosters get "unknown_quality".
            InitDDNA();

            // boosterEnabled
            DeltaDNA.GameEvent eventBoosterEnabled = new DeltaDNA.GameEvent("boosterEnabled");

            UserSettingData(eventBoosterEnabled);

            // playerData
            PlayerData(eventBoosterEnabled);

            // userSettingData
            UserSettingData(eventBoosterEnabled);

            // registrationData
            RegistrationData(eventBoosterEnabled);

            // bingoRoomData
            BingoRoomData(eventBoosterEnabled);

            eventBoosterEnabled.AddParam("boosterName", name)
                               .AddParam("boosterType", GetBoosterType(name));

            DeltaDNA.DDNA.Instance.RecordEvent(eventBoosterEnabled);
        }

        /// <summary>
        /// Records the user's record when boosterUsed
        /// </summary>
        public static void BoosterUsed(string name)
        {
            // Records boosterUsed with the same booster name and quality fields as boosterEnabled.
            InitDDNA();

            // boosterUsed
            DeltaDNA.GameEvent eventBoosterUsed = new DeltaDNA.GameEvent("boosterUsed");

            UserSettingData(eventBoosterUsed);

            // playerData
            PlayerData(eventBoosterUsed);

            // userSettingData
            UserSettingData(eventBoosterUsed);

            // registrationData
            RegistrationData(eventBoosterUsed);

            // bingoRoomData
            BingoRoomData(eventBoosterUsed);

            eventBoosterUsed.AddParam("boosterName", name)
                            .AddParam("boosterType", GetBoosterType(name));

            DeltaDNA.DDNA.Instance.RecordEvent(eventBoosterUsed);
        }

        /// <summary>
        /// Records the user's record when roomEntered
        /// </summary>
        public static void RoomEntered()
        {
            // Records roomEntered with the shared blocks and the bingo room block.
            InitDDNA();

            // roomEntered
            DeltaDNA.GameEvent eventRoomEntered = new DeltaDNA.GameEvent("roomEntered");

            UserSettingData(eventRoomEntered);

            // playerData
            PlayerData(eventRoomEntered);

            // userSettingData
            UserSettingData(eventRoomEntered);

            // registrationData
            RegistrationData(eventRoomEntered);

            // bingoRoomData
            BingoRoomData(eventRoomEntered);

            DeltaDNA.DDNA.Instance.RecordEvent(eventRoomEntered);
        }

        /// <summary>
        /// Records lobbyEntered with the caller's lobby type and no room block, since no room is
        /// active in a lobby.
        /// </summary>
        public static void LobbyEntered(string lobbyType)
        {
            InitDDNA();

            // lobbyEntered
            DeltaDNA.GameEvent eventLobbyEntered = new DeltaDNA.GameEvent("lobbyEntered");

            UserSettingData(eventLobbyEntered);

            // playerData
            PlayerData(eventLobbyEntered);

            // userSettingData
            UserSettingData(eventLobbyEntered);

            // registrationData
            RegistrationData(eventLobbyEntered);

            eventLobbyEntered.AddParam("lobbyType", lobbyType);

            DeltaDNA.DDNA.Instance.RecordEvent(eventLobbyEntered);
        }

        /// <summary>
        /// Records the user's record when roomLeft
        /// </summary>
        public static void RoomLeft()
        {
            // Records roomLeft and, when an active round exists, adds daub and bingo claim totals
            // across all of the player's cards.
            InitDDNA();

            // roomLeft
            DeltaDNA.GameEvent eventRoomLeft = new DeltaDNA.GameEvent("roomLeft");

            UserSettingData(eventRoomLeft);

            // playerData
            PlayerData(eventRoomLeft);

            // userSettingData
            UserSettingData(eventRoomLeft);

            // registrationData
            RegistrationData(eventRoomLeft);

            // bingoRoomData
            BingoRoomData(eventRoomLeft);

            IBingoIsland island = ContextLogic.Island;

            if (island != null)
            {
                BingoRound bingoRound = island.ActiveBingoRound;
                if (bingoRound != null)
                {
                    int falseDaubs = 0;
                    int correctDaubs = 0;
                    int correctBingoClaims = 0;
                    int falseBingoClaims = 0;
                    // Each card with a Win adds one correct claim, and each card's BadBingoCount
                    // adds to the false claims. For example, card A won with 2 bad claims and card
                    // B did not win with 1 bad claim, giving 1 correct and 3 false claims.
                    for (int i = 0; i < bingoRound.PlayerCards.Count; i++)
                    {
                        BingoRoundLogic.Card card = bingoRound.PlayerCards[i];
                        if (card.Win != null)
                        {
                            correctBingoClaims++;
                        }

                        falseBingoClaims += card.BadBingoCount;

                        // Marked cells and cells marked before their ball was called are counted
                        // separately, so one cell can add to both correctDaubs and falseDaubs.
                        for (int j = 0; j < card.Cells.GetLength(0); j++)
                        {
                            for (int k = 0; k < card.Cells.GetLength(1); k++)
                            {
                                BingoRoundLogic.CardCell cell = card.Cells[j, k];

                                if (cell.IsMarked)
                                {
                                    correctDaubs++;
                                }
                                if (cell.IsMarkedBeforeBallCalled)
                                {
                                    falseDaubs++;
                                }
                            }
                        }
                    }

                    eventRoomLeft.AddParam("correctBingoClaims", correctBingoClaims)
                                 .AddParam("correctDaubs", correctDaubs)
                                 .AddParam("falseBingoClaims", falseBingoClaims)
                                 .AddParam("falseDaubs", falseDaubs)
                                 .AddParam("roundsPlayed", island.BingoRoomsManager.PlayedRounds);
                }
            }

            DeltaDNA.DDNA.Instance.RecordEvent(eventRoomLeft);
        }

        /// <summary>
        /// Records the user's record when levelUp
        /// </summary>
        public static void LevelUp(int oldLevel)
        {
            // Records levelUp with the previous level, then sends AppsFlyer's level event and, at
            // level 4, its engagement event.
            InitDDNA();

            // levelUp
            DeltaDNA.GameEvent eventLevelUp = new DeltaDNA.GameEvent("levelUp");

            UserSettingData(eventLevelUp);

            // playerData
            PlayerData(eventLevelUp);

            // userSettingData
            UserSettingData(eventLevelUp);

            // registrationData
            RegistrationData(eventLevelUp);

            // bingoRoomData
            BingoRoomData(eventLevelUp);

            eventLevelUp.AddParam("oldLevel", oldLevel);

            DeltaDNA.DDNA.Instance.RecordEvent(eventLevelUp);

            // LevelAchieved reads the level from player storage, so storage must already hold the
            // new level when LevelUp is called.
            LevelAchieved();

            // IsEngaged fires only when the level is exactly 4, so only a level-up that lands on 4
            // sends is_engaged.
            IsEngaged();
        }

        /// <summary>
        /// Records the user's record when uiInteraction
        /// </summary>
        public static void UiInteraction(string name, string action, string message, GameObject uiGO, OfferItemConfiguration offer = null, string transactionName = null, string transactionVector = null)
        {
            // Records uiInteraction with the UI name and action, popup and panel details read from
            // the given GameObject, and an optional message. The offer, transactionName and
            // transactionVector parameters are not read.
            InitDDNA();

            // uiInteraction
            DeltaDNA.GameEvent eventUiInteraction = new DeltaDNA.GameEvent("uiInteraction");

            UserSettingData(eventUiInteraction);

            // playerData
            PlayerData(eventUiInteraction);

            // userSettingData
            UserSettingData(eventUiInteraction);

            // registrationData
            RegistrationData(eventUiInteraction);

            // bingoRoomData
            BingoRoomData(eventUiInteraction);

            eventUiInteraction.AddParam("UIName", name)
                              .AddParam("UIAction", action);

            if (uiGO != null)
            {
                // Both components are looked up on the same GameObject. Popup fields come from
                // BaseConfigurablePopup, and the panel ID comes from BaseUI.
                BaseUI baseUI = uiGO.GetComponent<BaseUI>();
                BaseConfigurablePopup popup = uiGO.GetComponent<BaseConfigurablePopup>();

                if (popup != null && !string.IsNullOrEmpty(popup.PopupID))
                {
                    int popupIdInt = 0;
                    if (int.TryParse(popup.PopupID, out popupIdInt))
                    {
                        eventUiInteraction.AddParam("popupID", popupIdInt);
                    }
                }
                if (popup != null && !string.IsNullOrEmpty(popup.Title))
                {
                    eventUiInteraction.AddParam("popupName", popup.Title);
                }
                // buyPanelID uses the BaseUI Key when there is one and otherwise falls back to the
                // GameObject's name, so it is always set when uiGO is given.
                if (baseUI != null && baseUI.Key != null)
                {
                    eventUiInteraction.AddParam("buyPanelID", baseUI.Key);
                }
                else
                {
                    eventUiInteraction.AddParam("buyPanelID", uiGO.name);
                }

                // For a "transaction" interaction the static PopupId, PopupTitle and Offer set by
                // the purchase flow are also sent, writing popupID and popupName a second time.
                // This happens only inside the uiGO branch, so a null uiGO skips it.
                if (name == "transaction")
                {
                    if (!string.IsNullOrEmpty(PopupId))
                    {
                        int popupIdInt = 0;
                        if (int.TryParse(PopupId, out popupIdInt))
                        {
                            eventUiInteraction.AddParam("popupID", popupIdInt);
                        }
                    }
                    if (!string.IsNullOrEmpty(PopupTitle))
                    {
                        eventUiInteraction.AddParam("popupName", PopupTitle);
                    }

                    if (Offer != null)
                    {
                        eventUiInteraction.AddParam("offerName", Offer.Title)
                                          .AddParam("offerID", Offer.OfferId);
                    }
                }
            }
            // message is optional; a null message leaves the key out entirely.
            if (message != null)
            {
                eventUiInteraction.AddParam("message", message);
            }


            DeltaDNA.DDNA.Instance.RecordEvent(eventUiInteraction);
        }

        /// <summary>
        /// Records the user's record when contentUnlocked
        /// </summary>
        public static void ContentUnlocked(string response, bool isStayPlay)
        {
            // Records contentUnlocked with the caller's response text and the isStayPlay flag.
            InitDDNA();

            // contentUnlocked
            DeltaDNA.GameEvent eventContentUnlocked = new DeltaDNA.GameEvent("contentUnlocked");

            UserSettingData(eventContentUnlocked);

            // playerData
            PlayerData(eventContentUnlocked);

            // userSettingData
            UserSettingData(eventContentUnlocked);

            // registrationData
            RegistrationData(eventContentUnlocked);

            // bingoRoomData
            BingoRoomData(eventContentUnlocked);

            eventContentUnlocked.AddParam("response", response)
                                .AddParam("isStayPlay", isStayPlay);

            DeltaDNA.DDNA.Instance.RecordEvent(eventContentUnlocked);
        }

        /// <summary>
        /// Records the user's record when roundStarted
        /// </summary>
        public static void RoundStarted()
        {
            // Records roundStarted with the number of cards and the counts of bonus spots. It also
            // records the positions of all spot cells so RoundEnded can tell original spots from
            // those added later.
            InitDDNA();

            // roundStarted
            DeltaDNA.GameEvent eventRoundStarted = new DeltaDNA.GameEvent("roundStarted");

            UserSettingData(eventRoundStarted);

            // playerData
            PlayerData(eventRoundStarted);

            // userSettingData
            UserSettingData(eventRoundStarted);

            // registrationData
            RegistrationData(eventRoundStarted);

            // bingoRoomData
            BingoRoomData(eventRoundStarted);

            // The list is cleared before the active round check, so a call with no active round
            // still empties it.
            cellsWithSpotOnStart.Clear();

            IBingoIsland island = ContextLogic.Island;

            if (island != null)
            {
                BingoRound bingoRound = island.ActiveBingoRound;
                if (bingoRound != null)
                {
                    int availableBonusSpots = 0;
                    int availableCoinSpots = 0;
                    int availableGoldenBagSpots = 0;
                    int availableXPSpots = 0;
                    for (int i = 0; i < bingoRound.PlayerCards.Count; i++)
                    {
                        BingoRoundLogic.Card card = bingoRound.PlayerCards[i];

                        for (int j = 0; j < card.Cells.GetLength(0); j++)
                        {
                            for (int k = 0; k < card.Cells.GetLength(1); k++)
                            {
                                BingoRoundLogic.CardCell cell = card.Cells[j, k];

                                // Any non-empty spot type is stored, including types not counted
                                // below, such as "instant_spot". RoundEnded relies on this for its
                                // instant spot check.
                                if (!string.IsNullOrEmpty(cell.SpotType))
                                {
                                    cellsWithSpotOnStart.Add(new Tuple<int, int>(j, k));
                                }

                                switch (cell.SpotType)
                                {
                                    case "coins_spot":
                                        availableCoinSpots++;
                                        break;
                                    case "xp_spot":
                                        availableXPSpots++;
                                        break;
                                    case "golden_bag_spot":
                                        availableGoldenBagSpots++;
                                        break;
                                    default:
                                        break;
                                }
                            }
                        }
                    }

                    // Bonus spots are the sum of the three counted types. For example, 3 coin
                    // spots, 1 XP spot and 2 golden bag spots give 6; other spot types are left
                    // out.
                    availableBonusSpots = availableCoinSpots + availableGoldenBagSpots + availableXPSpots;
                    eventRoundStarted.AddParam("cardsPlayed", bingoRound.PlayerCards.Count)
                                     .AddParam("availableBonusSpots", availableBonusSpots)
                                     .AddParam("availableCoinSpots", availableCoinSpots)
                                     .AddParam("availableGoldenBagSpots", availableGoldenBagSpots)
                                     .AddParam("availableXPSpots", availableXPSpots)
                                     .AddParam("daubAlertOnStart", bingoRound.InitIsDaubAlertOn);
                }
            }

            DeltaDNA.DDNA.Instance.RecordEvent(eventRoundStarted);
        }

        /// <summary>
        /// Records roundEnded with daub, claim and spot totals for the active round. roundAbandoned
        /// tells whether the player left before the round finished. RoundStarted must have run for
        /// this round so the spot positions are current.
        /// </summary>
        public static void RoundEnded(bool roundAbandoned = false)
        {
            InitDDNA();

            // roundEnded
            DeltaDNA.GameEvent eventRoundEnded = new DeltaDNA.GameEvent("roundEnded");

            UserSettingData(eventRoundEnded);

            // playerData
            PlayerData(eventRoundEnded);

            // userSettingData
            UserSettingData(eventRoundEnded);

            // registrationData
            RegistrationData(eventRoundEnded);

            BingoConfigurationData islandConfig = ContextLogic.IslandConfiguration;
            BaseUI baseUI = ScreensContainer.Instance.GetCurrentScreen();
            // A missing island configuration or name is logged as an error with the current
            // screen's name, which needs a current screen. The event is still recorded, just
            // without roomName.
            if (islandConfig == null || string.IsNullOrEmpty(islandConfig.Name))
            {
                TeldaRen.LLogger.Current.Error(new object[] { "BingoRoomData Error (screen " + baseUI.name + "): " + (islandConfig == null ? "islandConfiguration IS NULL" : "islandConfiguration.Name: " + islandConfig.Name) });
            }

            // bingoRoomData
            BingoRoomData(eventRoundEnded);

            IBingoIsland island = ContextLogic.Island;

            if (island != null)
            {
                BingoRound bingoRound = island.ActiveBingoRound;
                if (bingoRound != null)
                {
                    int wrongBadDaubs = 0;
                    int rightDaubs = 0;
                    int cardWins = 0;
                    int falseBingoClaims = 0;
                    int daubBonusSpots = 0;
                    int daubCoinSpots = 0;
                    int daubGoldenBagSpots = 0;
                    int daubXPSpots = 0;
                    int daubBonusSpotsFromBooster = 0;
                    int daubCoinSpotsFromBooster = 0;
                    int daubGoldenBagFromBooster = 0;
                    int daubXPSpotsFromBooster = 0;
                    int daubInstantBingoFromBooster = 0;
                    bool isFullControll = bingoRound.IsFullControllEnabled;
                    for (int i = 0; i < bingoRound.PlayerCards.Count; i++)
                    {
                        BingoRoundLogic.Card card = bingoRound.PlayerCards[i];
                        if (card.Win != null)
                        {
                            cardWins++;
                        }

                        falseBingoClaims += card.BadBingoCount; //false bingo

                        for (int j = 0; j < card.Cells.GetLength(0); j++)
                        {
                            for (int k = 0; k < card.Cells.GetLength(1); k++)
                            {
                                BingoRoundLogic.CardCell cell = card.Cells[j, k];

                                if (cell.IsMarked)
                                {
                                    rightDaubs++;

                                    // A marked spot cell whose position was recorded at round
                                    // start counts as a regular spot; otherwise it counts as
                                    // coming from a booster. For example, a coin spot at (1,2)
                                    // recorded at start adds to daubCoinSpots, and a coin spot at
                                    // (3,0) that was not recorded adds to
                                    // daubCoinSpotsFromBooster.
                                    bool wasCellWithSpotOnStart = cellsWithSpotOnStart.Contains(new Tuple<int, int>(j, k));
                                    switch (cell.SpotType)
                                    {
                                        case "coins_spot":
                                            if (wasCellWithSpotOnStart)
                                                daubCoinSpots++;
                                            else
                                                daubCoinSpotsFromBooster++;
                                            break;
                                        case "xp_spot":
                                            if (wasCellWithSpotOnStart)
                                                daubXPSpots++;
                                            else
                                                daubXPSpotsFromBooster++;
                                            break;
                                        case "golden_bag_spot":
                                            if (wasCellWithSpotOnStart)
                                                daubGoldenBagSpots++;
                                            else
                                                daubGoldenBagFromBooster++;
                                            break;
                                        case "instant_spot":
                                            // Instant spots are counted only when they appear
                                            // after round start; instant spots present from the
                                            // start are not counted at all.
                                            if (!wasCellWithSpotOnStart)
                                                daubInstantBingoFromBooster++;
                                            break;
                                        default:
                                            break;
                                    }
                                }
                                if (cell.IsMarkedBeforeBallCalled)
                                {
                                    wrongBadDaubs++;
                                }
                            }
                        }
                    }

                    // The regular total excludes instant spots, while the booster total includes
                    // them. For example, 2 coin, 1 XP and 1 instant from boosters give
                    // daubBonusSpotsFromBooster 4.
                    daubBonusSpots = daubCoinSpots + daubGoldenBagSpots + daubXPSpots;
                    daubBonusSpotsFromBooster = daubCoinSpotsFromBooster + daubGoldenBagFromBooster + daubXPSpotsFromBooster + daubInstantBingoFromBooster;

                    eventRoundEnded.AddParam("cardsPlayed", bingoRound.PlayerCards.Count)
                                   .AddParam("correctDaubs", rightDaubs)
                                   .AddParam("daubCount", rightDaubs + wrongBadDaubs)
                                   .AddParam("falseBingoClaims", falseBingoClaims)
                                   .AddParam("falseDaubs", wrongBadDaubs)
                                   .AddParam("isFullControl", isFullControll)
                                   .AddParam("winningCards", cardWins)

                                   // bonuses
                                   .AddParam("daubBonusSpots", daubBonusSpots)
                                   .AddParam("daubCoinSpots", daubCoinSpots)
                                   .AddParam("daubGoldenBagSpots", daubGoldenBagSpots)
                                   .AddParam("daubXPSpots", daubXPSpots)
                                   // from boosters
                                   .AddParam("daubBonusSpotsFromBooster", daubBonusSpotsFromBooster)
                                   .AddParam("daubCoinSpotsFromBooster", daubCoinSpotsFromBooster)
                                   .AddParam("daubGoldenBagFromBooster", daubGoldenBagFromBooster)
                                   .AddParam("daubXPSpotsFromBooster", daubXPSpotsFromBooster)
                                   .AddParam("daubInstantBingoFromBooster", daubInstantBingoFromBooster)
                                   .AddParam("isUseDaubAlert", bingoRound.IsPlayerUseDaubAlertOnRound)
                                   .AddParam("isDaubAlertRound", bingoRound.InitIsDaubAlertOn || bingoRound.IsPlayerUseDaubAlertOnRound)
                                   .AddParam("roundAbandoned", roundAbandoned);
                }
            }

            // RoundEnded returns without recording when no SDK instance exists.
            if (DeltaDNA.DDNA.Instance == null)
            {
                return;
            }

            DeltaDNA.DDNA.Instance.RecordEvent(eventRoundEnded);
        }

        /// <summary>
        /// Records the user's record when spinSummary
        /// </summary>
        public static void SpinSummary(bool isAutoSpin, bool isStopPressed, int betAmount, int winAmount, bool isMaxBet, bool isRigged, string riggedGroup, string riggedName, int jackpotWinAmount)
        {
            // Records spinSummary for a slot spin, with the bet as coins spent and the win as
            // coins received. It does not call InitDDNA, so the SDK must already have been started
            // by an earlier event.
            DeltaDNA.GameEvent eventSpinSummary = new DeltaDNA.GameEvent("spinSummary");

            UserSettingData(eventSpinSummary);

            // playerData
            PlayerData(eventSpinSummary);

            // userSettingData
            UserSettingData(eventSpinSummary);

            // registrationData
            RegistrationData(eventSpinSummary);

            // slotRoomData
            SlotRoomData(eventSpinSummary);

            DeltaDNA.Product productSpent = ProductByCoins(betAmount);
            DeltaDNA.Product productRecieved = ProductByCoins(winAmount);
            // isJackpotWin is sent as 1 or 0 rather than a boolean, and jackpotWinAmount is added
            // only for a positive jackpot.
            if (jackpotWinAmount > 0)
            {
                eventSpinSummary.AddParam("isJackpotWin", 1)
                                .AddParam("jackpotWinAmount", jackpotWinAmount);
            }
            else
            {
                eventSpinSummary.AddParam("isJackpotWin", 0);
            }

            eventSpinSummary.AddParam("isAutoSpin", isAutoSpin)
                            .AddParam("isStopPressed", isStopPressed)
                            .AddParam("isRigged", isRigged)
                            .AddParam("riggedGroup", riggedGroup == null ? string.Empty : riggedGroup)
                            .AddParam("riggedName", riggedName == null ? string.Empty : riggedName)

                            .AddParam("productsSpent", productSpent)
                            .AddParam("productsReceived", productRecieved)
                            .AddParam("maxBet", isMaxBet)
                            .AddParam("linesBet", 0)
                            .AddParam("numberWinningLines", 0);

            DeltaDNA.DDNA.Instance.RecordEvent(eventSpinSummary);
        }

        /// <summary>
        /// Initializes AppsFlyer tracking
        /// </summary>
        public static void InitAppsflyer()
        {
            // Debug mode follows the environment name only. Unlike InitDDNA, there is no fetcher
            // URL check here.
            bool useTest = GameApp.EnvironmentName == "staging" || GameApp.EnvironmentName == "development";

            // The callbacks object is initialised on every platform, while the AppsFlyer SDK calls
            // below run only on Android.
            AppsFlyerTrackerCallbacks.Instance.Init();

            if (Application.platform == RuntimePlatform.Android)
            {
                AppsFlyer.init(GameApp.AndroidAppsFlyerDevKey);
                AppsFlyer.setIsDebug(useTest);
                AppsFlyer.setAppID(GameApp.PackageName);
                // Conversion data results go to the callbacks object, named by its GameObject
                // name, through the two named callback methods. AdSetAttribution later reads that
                // data from the callbacks object.
                AppsFlyer.loadConversionData(AppsFlyerTrackerCallbacks.Instance.name, "didReceiveConversionData", "didReceiveConversionDataWithError");
                AppsFlyer.trackAppLaunch();
            }
        }

        /// <summary>
        /// Records the user's record when login
        /// </summary>
        public static void Login()
        {
            // Sets the AppsFlyer customer user ID to the authenticated user and sends af_login
            // with no values. Without a user ID nothing is sent.
            PlayerAuthData auth = GameApp.Auther.PlayerAuthData;
            if (auth == null || string.IsNullOrEmpty(auth.UserId))
            {
                return;
            }

            string userID = auth.UserId;
            AppsFlyer.setCustomerUserID(userID);

            Dictionary<string, string> eventValues = new Dictionary<string, string>();
            AppsFlyer.trackRichEvent("af_login", eventValues);
        }

        /// <summary>
        /// Records the user's record when completeRegistration
        /// </summary>
        public static void CompleteRegistration()
        {
            // Works like Login but sends af_complete_registration. NewPlayer and
            // RegistrationCompleted both call it.
            PlayerAuthData auth = GameApp.Auther.PlayerAuthData;
            if (auth == null || string.IsNullOrEmpty(auth.UserId))
            {
                return;
            }

            string userID = auth.UserId;
            AppsFlyer.setCustomerUserID(userID);

            Dictionary<string, string> eventValues = new Dictionary<string, string>();
            AppsFlyer.trackRichEvent("af_complete_registration", eventValues);
        }

        /// <summary>
        /// Records the user's record when levelAchieved
        /// </summary>
        public static void LevelAchieved()
        {
            // Sends af_level_achieved with the current storage level as a string, for example "7".
            // It reads storage without a null check.
            PlayerStorage storage = GameLogic.Instance.PlayerStorage;

            Dictionary<string, string> eventValues = new Dictionary<string, string>();
            eventValues["af_level"] = storage.Level.ToString();
            AppsFlyer.trackRichEvent("af_level_achieved", eventValues);
        }

        /// <summary>
        /// Records the user's record when isEngaged
        /// </summary>
        public static void IsEngaged()
        {
            // Sends is_engaged only when the stored level is exactly 4.
            PlayerStorage storage = GameLogic.Instance.PlayerStorage;
            if (storage.Level == 4)
            {
                Dictionary<string, string> eventValues = new Dictionary<string, string>();
                AppsFlyer.trackRichEvent("is_engaged", eventValues);
            }
        }

        /// <summary>
        /// Records the user's record when spentCredits
        /// </summary>
        public static void SpentCredits(string type, int count)
        {
            // Sends af_spent_credits with the content type and the count converted to a string.
            Dictionary<string, string> eventValues = new Dictionary<string, string>();
            eventValues["af_content_type"] = type;
            eventValues["af_price"] = count.ToString();
            AppsFlyer.trackRichEvent("af_spent_credits", eventValues);
        }

        /// <summary>
        /// Records the user's record when purchase
        /// </summary>
        public static void Purchase(OfferItemConfiguration offer)
        {
            // Offers without a BundleId are skipped, so only store-bundle offers produce
            // af_purchase.
            if (offer == null)
            {
                return;
            }
            if (string.IsNullOrEmpty(offer.BundleId))
            {
                return;
            }

            PlayerStorage storage = GameLogic.Instance.PlayerStorage;
            // Price is divided by 100, so a Price of 499 gives a revenue of 4.99.
            float price = offer.Price / 100f;

            Dictionary<string, string> eventValues = new Dictionary<string, string>();
            eventValues["af_revenue"] = price.ToString();
            eventValues["af_currency"] = "USD";
            // The content type follows the same order as the spent product in Transaction:
            // credits, then coins, otherwise the dollar price is used as the quantity.
            if (offer.BingoCredits > 0)
            {
                eventValues["af_content_type"] = "BingoCredits";
                eventValues["af_quantity"] = offer.BingoCredits.ToString();
            }
            else if (offer.Coins > 0)
            {
                eventValues["af_content_type"] = "Coins";
                eventValues["af_quantity"] = offer.Coins.ToString();
            }
            else
            {
                eventValues["af_content_type"] = "Dollars";
                eventValues["af_quantity"] = price.ToString();
            }
            eventValues["af_content_id"] = offer.BundleId;
            // af_purchase_counter is read from player storage after the purchase, the same counter
            // Transaction sends as transactionCount.
            eventValues["af_purchase_counter"] = storage.TransactionCount.ToString();
            AppsFlyer.trackRichEvent("af_purchase", eventValues);
        }

        /// <summary>
        /// Records the user's record when startPurchase
        /// </summary>
        public static void StartPurchase(OfferItemConfiguration offer)
        {
            // Mirrors Purchase for the start of a purchase. It sends af_add_to_cart with af_price
            // instead of af_revenue and has no purchase counter.
            if (offer == null)
            {
                return;
            }
            if (string.IsNullOrEmpty(offer.BundleId))
            {
                return;
            }

            // The same cents-to-dollars conversion as in Purchase: 499 becomes 4.99.
            float price = offer.Price / 100f;

            Dictionary<string, string> eventValues = new Dictionary<string, string>();
            eventValues["af_price"] = price.ToString();
            eventValues["af_currency"] = "USD";
            if (offer.BingoCredits > 0)
            {
                eventValues["af_content_type"] = "BingoCredits";
                eventValues["af_quantity"] = offer.BingoCredits.ToString();
            }
            else if (offer.Coins > 0)
            {
                eventValues["af_content_type"] = "Coins";
                eventValues["af_quantity"] = offer.Coins.ToString();
            }
            else
            {
                eventValues["af_content_type"] = "Dollars";
                eventValues["af_quantity"] = price.ToString();
            }
            eventValues["af_content_id"] = offer.BundleId;
            AppsFlyer.trackRichEvent("af_add_to_cart", eventValues);
        }
        #endregion
    }
}
