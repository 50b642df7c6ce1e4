/*
 * Holds app-wide settings and shared service objects as static members. Init runs once and derives
 * the device type, game version and environment, then builds request headers, the fetcher, the log
 * provider and the list of candidate status URLs, letting stored OverrideSettings take precedence.
 * GetGameStatus depends on the Fetcher and UrlList that Init sets up, so Init must run first. It
 * sends the status request through those URLs and, when a game config comes back, pushes its API
 * and log URLs into the fetcher and log provider. Clean undoes that and is called whenever the
 * status call fails or carries no config.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using TalreBex.Fetcher;
using TalreBex.Convertors;
using TalreBex.AssetsManagment;
using TalreBex;
using TalreBex.Errors;
using TalreBex.UI.Canvas;
using System.Threading.Tasks;
using TalreBex.Helpers;
using TeldaRen;
using DeltaDNA;
using Assets.Scripts.Game.ApiModels;
using Assets.Scripts.Game.ApiModels.Data;
using Newtonsoft.Json;

namespace Assets.Scripts.Game
{
    public static class GameApp
    {
        #region Params
        /// <summary>
        /// Per-service identifiers are public static fields, so any code can read or reassign them
        /// at run time.
        /// </summary>
        public static string DDNAKeyDevelopment = "YOUR_DDNA_DEVELOPMENT_KEY";
        public static string DDNAKeyProduction = "YOUR_DDNA_PRODUCTION_KEY";
        public static string DDNACollectURL = "YOUR_DDNA_COLLECT_URL";
        public static string DDNAEngageURL = "YOUR_DDNA_ENGAGE_URL";

        public static string FyberAndroidAppID = "YOUR_FYBER_ANDROID_APP_ID";
        public static string FyberAndroidSecurityToken = "YOUR_FYBER_ANDROID_SECURITY_TOKEN";
        public static string FyberIosAppID = "YOUR_FYBER_IOS_APP_ID";
        public static string FyberIosSecurityToken = "YOUR_FYBER_IOS_SECURITY_TOKEN";
        
        public static string AdColonyAndroidAppID = "YOUR_ADCOLONY_ANDROID_APP_ID";
        public static string AdColonyIosAppID = "YOUR_ADCOLONY_IOS_APP_ID";
        public static string AdColonyAndroidVideoZoneID = "YOUR_ADCOLONY_ANDROID_VIDEO_ZONE_ID";
        public static string AdColonyAndroidInterstitialZoneID = "YOUR_ADCOLONY_ANDROID_INTERSTITIAL_ZONE_ID";
        public static string AdColonyIosVideoZoneID = "YOUR_ADCOLONY_IOS_VIDEO_ZONE_ID";
        public static string AdColonyIosInterstitialZoneID = "YOUR_ADCOLONY_IOS_INTERSTITIAL_ZONE_ID";

        public static string AndroidAppUrl = "market://details?id=com.bingoisland2";

        public static string AppleId = "YOUR_APPLE_ID";
        public static string AppStoreRateUrl = "http://itunes.apple.com/WebObjects/MZStore.woa/wa/viewContentsUserReviews?id=YOUR_APPLE_ID&pageNumber=0&sortOrdering=2&type=Purple+Software&mt=8";
        public static string PackageName = "com.bingoisland2";

        public static string IosAppsFlyerDevKey = "YOUR_APPSFLYER_DEV_KEY";
        public static string AndroidAppsFlyerDevKey = "YOUR_APPSFLYER_DEV_KEY";

        public static string PrivacyPolicyUrl = "https://www.norvefen.com/policy.html";
        public static string TOCUrl = "https://www.norvefen.com/t&c.html";

        public static string FacebookAppIdDevelopment = "YOUR_FACEBOOK_APP_ID_DEVELOPMENT";
        public static string FacebookAppIdProduction = "YOUR_FACEBOOK_APP_ID_PRODUCTION";

        public static string AudienceNetworkPlacementID = "YOUR_AUDIENCE_NETWORK_PLACEMENT_ID";

        /// <summary>
        /// Null until a status response with a game config arrives; it is also passed to the
        /// fetcher at creation in Init.
        /// </summary>
        public static string BaseUrl { get; private set; }
        public static string BundleUrl { get; private set; }

        public static string Local = "en";
        public static string EnvironmentName = "live";
        public static readonly List<string> DefinesList = new List<string>();
        public static string DefaultLogUrl { get; private set; }

        /// <summary>
        /// These shared objects are created once with the class and are never replaced; Init swaps
        /// only LogProvider, Fetcher and UrlList.
        /// </summary>
        public static readonly GameStorage GameStorage = new GameStorage();
        public static readonly IJsonConvertor JsonConvertor = new JsonNetConvertor();
        public static readonly ISerializer Serializer = new JsonNetSerializer();
        public static readonly Maintainer Maintainer = new Maintainer();
        public static readonly TimeSyncer TimeSyncer = new TimeSyncer();
        public static readonly Auther Auther = new Auther();
        public static readonly Sounder Sounder = new Sounder();
        public static readonly NotificationSettings NotificationSettings = new NotificationSettings();
        
        /// <summary>
        /// Set only at the end of Init, so an exception partway through leaves it false and a later
        /// Init call starts over.
        /// </summary>
        private static bool _initialized = false;
        private static bool _hasGameConfig = false;
        #endregion

        #region Variables
        public static string GameVersion;

        public static bool IsUnityDebugBuild;

        public static string DeviceType;
        public static bool IsUnityDevelopment;
        public static string DeviceUDID;
        
        public static List<string> UrlList;
        public static ILogProvider LogProvider;
        public static IFetcher Fetcher;

        public static bool IsRuntimeDebug = false;
        public static OverrideSettings OverrideSettings;

        public static string Deeplink = String.Empty;

        /// <summary>
        /// True only from a status response that carried a game config until the next Clean.
        /// </summary>
        public static bool HasGameConfig
        {
            get
            {
                return _hasGameConfig;
            }
        }

        public static string RawAppOpenAttribution = String.Empty;
        #endregion

        /// <summary>
        /// Asks one base URL for the game status. The non-null response then passes through
        /// TimeSyncer and then Maintainer, in that order, so the time is synced before any
        /// maintenance handling sees the result.
        /// </summary>
        private static Task<GetGameStatusResponseModel> GetGameStatus(string baseUrl)
        {
            return (
                Fetcher.Fetch<GetGameStatusRequestModel, GetGameStatusResponseModel>(
                    "/common_api/game_status",
                    new GetGameStatusRequestModel(),
                    baseUrl: baseUrl
                )
                    .AssertNotNull()
                    .SThen((task) =>
                        {
                            return GameApp.TimeSyncer.HandleResponseTimeSync(task);
                        })
                    .SThen((task) =>
                        {
                            return GameApp.Maintainer.HandleMaintenance(task);
                        })
           );
        }

        public static Task<GetGameStatusResponseModel> GetGameStatus()
        {
            // Hands UrlList and the single-URL request to TaskHelperQueue.QueueActions, then
            // applies the game config from the resulting response.
            return TaskHelpersThen.OkTaskResult<GetGameStatusResponseModel, GetGameStatusResponseModel>(
                                        TaskHelperQueue.QueueActions(UrlList, (string url) => GetGameStatus(url).AssertNotNull()),
                (t) =>
                        {
                            GameConfigData gameConfig = t.Result.GameConfig;
                            if (gameConfig != null)
                            {
                                // Only one trailing slash is removed, for example "x/api/" becomes
                                // "x/api". This keeps ApiUrl in the same form as the UrlList
                                // entries, which the leading-slash request paths are written for.
                                if (gameConfig.ApiUrl.EndsWith("/"))
                                {
                                    gameConfig.ApiUrl = gameConfig.ApiUrl.Substring(0, gameConfig.ApiUrl.Length - 1);
                                }

                                BaseUrl = gameConfig.ApiUrl;

                                // The fetcher and log provider are updated only when they are the
                                // concrete WWWFetcher and HttpLogProvider types; other
                                // implementations keep their settings.
                                WWWFetcher wwwFetcher = Fetcher as WWWFetcher;
                                if (wwwFetcher != null)
                                {
                                    wwwFetcher.BaseUrl = gameConfig.ApiUrl;
                                }

                                HttpLogProvider httpLogProvider = LogProvider as HttpLogProvider;
                                if (httpLogProvider != null)
                                {
                                    httpLogProvider.LogUrl = gameConfig.LogUrl;
                                }

                                _hasGameConfig = true;
                            }
                            else
                            {
                                // A response without a game config counts as having none, so
                                // earlier URLs are dropped instead of being kept.
                                Clean();
                            }
                            return t;
                        }
                )
                .SThen((Task<GetGameStatusResponseModel> task) =>
                {
                    // A failed request also resets the state, and the faulted task is returned as
                    // is, so callers still observe the failure.
                    if (task.IsFaulted)
                    {
                        Clean();
                    }
                    return task;
                });
        }

        /// <summary>
        /// Returns the fetcher to no base URL and the log provider to the environment's
        /// DefaultLogUrl, then marks the game config as absent.
        /// </summary>
        public static void Clean()
        {
            BaseUrl = null;
            BundleUrl = null;
            WWWFetcher wwwFetcher = Fetcher as WWWFetcher;
            if (wwwFetcher != null)
            {
                wwwFetcher.BaseUrl = BaseUrl;
            }

            HttpLogProvider httpLogProvider = LogProvider as HttpLogProvider;
            if (httpLogProvider != null)
            {
                httpLogProvider.LogUrl = DefaultLogUrl;
            }
            _hasGameConfig = false;
        }

        /// <summary>
        /// Both arguments, when non-null, override the detected device type and the environment
        /// chosen from the defines. A stored OverrideSettings.EnvironmentName wins over both.
        /// </summary>
        public static void Init(string deviceType = null, string environmentName = null)
        {
            // The guard also makes sure OverrideSettings.Get runs once per session, because every
            // Get call uses up one of the stored settings' remaining uses.
            if (_initialized)
            {
                return;
            }

            OverrideSettings = OverrideSettings.Get();
            if (OverrideSettings != null)
            {
                IsRuntimeDebug = OverrideSettings.IsRuntimeDebug;
            }

            // The defines list is rebuilt on each full Init run, and the environment name below is
            // chosen from it.
            DefinesList.Clear();
            
            DefinesList.Add("ENV_LIVE");
            DeviceUDID = SystemInfo.deviceUniqueIdentifier;
            IsUnityDevelopment = Application.isEditor;
            IsUnityDebugBuild = Debug.isDebugBuild;
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                DeviceType = "ios";
            }
            else if (Application.platform == RuntimePlatform.WebGLPlayer)
            {
                DeviceType = "web";
            }
            else
            {
                DeviceType = "android";
            }

            switch (DeviceType)
            {
                case "web":
                    GameVersion = CurrentBundleVersion.BundleVersion;
                    break;
                case "ios":
                    GameVersion = CurrentBundleVersion.BundleVersion;
                    break;
                case "android":
                    GameVersion = CurrentBundleVersion.BundleVersion;
                    break;
            }

            if (DefinesList.Contains("ENV_EN"))
            {
                Local = "en";
            }

            if (DefinesList.Contains("ENV_LIVE"))
            {
                EnvironmentName = "live";
            }
            else if (DefinesList.Contains("ENV_PRELIVE"))
            {
                EnvironmentName = "prelive";
            }
            else if (DefinesList.Contains("ENV_STAGING"))
            {
                EnvironmentName = "staging";
            }
            else if (DefinesList.Contains("ENV_DEVELOPMENT"))
            {
                EnvironmentName = "development";
            }

            // The argument replaces the detected value only after GameVersion has been chosen, but
            // before the headers are built, so the headers send the argument's value.
            if (deviceType != null)
            {
                DeviceType = deviceType;
            }

            if (environmentName != null)
            {
                EnvironmentName = environmentName;
            }

            if (OverrideSettings != null && OverrideSettings.EnvironmentName != null)
            {
                EnvironmentName = OverrideSettings.EnvironmentName;
            }

            #region Environment specific params
            // The headers are captured once here and given to the new fetcher, so changes to
            // GameVersion, Local or DeviceType after Init are not sent.
            Dictionary<string, string> headers = new Dictionary<string, string>{
                { "GameVersion", GameVersion },
                { "Localization", Local },
                { "AppType", DeviceType }
            };

            // Any name other than development, staging or prelive falls through to the live
            // branch, for example "qa" gets the live URLs. Development alone logs through Unity
            // instead of over HTTP.
            if (EnvironmentName == "development")
            {
                DefaultLogUrl = "http://game-dev.example/api/logs_api/set";

                LogProvider = new UnityLogProvider();

                // BaseUrl is normally still null here; GetGameStatus sets the fetcher's base URL
                // once a game config arrives.
                Fetcher = new WWWFetcher(JsonConvertor, BaseUrl, headers, new ResponseParser1(JsonConvertor));

                UrlList = new List<string> {
                    "http://game-dev.example/api",
                };
            }
            else if (EnvironmentName == "staging")
            {
                DefaultLogUrl = "http://game-dev.example/api/logs_api/set";

                LogProvider = new HttpLogProvider(SystemInfo.deviceUniqueIdentifier, DefaultLogUrl, Serializer);

                Fetcher = new WWWFetcher(JsonConvertor, BaseUrl, headers, new ResponseParser1(JsonConvertor));

                UrlList = new List<string> {
                    "http://game-dev.example/api",
                };
            }
            else if (EnvironmentName == "prelive")
            {
                DefaultLogUrl = "http://game-prelive.example/api/logs_api/set";

                LogProvider = new HttpLogProvider(SystemInfo.deviceUniqueIdentifier, DefaultLogUrl, Serializer);

                Fetcher = new WWWFetcher(JsonConvertor, BaseUrl, headers, new ResponseParser1(JsonConvertor));

                UrlList = new List<string> {
                    "http://game-prelive.example/api",
                    "https://game-prelive.example/api"
                };
            }
            else
            { // live
                DefaultLogUrl = "https://game-live.example/api/logs_api/set";

                LogProvider = new HttpLogProvider(SystemInfo.deviceUniqueIdentifier, DefaultLogUrl, Serializer);

                Fetcher = new WWWFetcher(JsonConvertor, BaseUrl, headers, new ResponseParser1(JsonConvertor));

                UrlList = new List<string> {
                    "https://game-live.example/api",
                    "http://game-live.example/api"
                };
            }

            // The log URL override is applied before the provider override, so an HttpLogProvider
            // created below already uses it.
            if (OverrideSettings != null && OverrideSettings.DefaultLogUrl != null)
            {
                DefaultLogUrl = OverrideSettings.DefaultLogUrl;
            }

            // Values other than the two known type names leave the provider chosen by the
            // environment in place.
            if (OverrideSettings != null && OverrideSettings.LogProviderType != null)
            {
                if (OverrideSettings.LogProviderType == "HttpLogProvider")
                {
                    LogProvider = new HttpLogProvider(SystemInfo.deviceUniqueIdentifier, DefaultLogUrl, Serializer);
                }
                else if (OverrideSettings.LogProviderType == "UnityLogProvider")
                {
                    LogProvider = new UnityLogProvider();
                }

            }
            if (OverrideSettings != null && OverrideSettings.UrlList != null)
            {
                UrlList = OverrideSettings.UrlList;
            }

            // The final log URL is set again here, so an overridden DefaultLogUrl also reaches a
            // provider created in the environment branch with the default URL.
            if (LogProvider is HttpLogProvider)
            {
                (LogProvider as HttpLogProvider).LogUrl = DefaultLogUrl;
            }
            #endregion
            
            _initialized = true;
        }
    }
}
