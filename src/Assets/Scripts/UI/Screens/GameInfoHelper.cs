/*
 * Builds a multi-line plain-text dump of build and runtime diagnostics. The build part covers
 * bundle version numbers and Unity Cloud Build manifest fields; it is formatted once and cached in
 * a static field. The runtime part covers environment, device id, URLs, defines, override
 * settings, log level, and the player's id and settings as JSON, and it is rebuilt on every call.
 * A static three-gesture combo, PassgGestureCombo, is also defined here.
 */
using System.Collections.Generic;
using System.Text;

using Assets.Scripts.Game;

using TeldaRen;

namespace Assets.Scripts.UI.Screens
{
    public static class GameInfoHelper
    {
        /// <summary>
        /// Null means not yet built. It is assigned only by GetStaticInfo, so the first result is
        /// reused for the rest of the process.
        /// </summary>
        private static string _staicInfo = null;
        private static string GetStaticInfo()
        {
            if(_staicInfo != null)
                return _staicInfo;

            Dictionary<string, string> cloudManifest = TalreBex.UnityCloudManifestHelper.GetManifest();
            StringBuilder staticInfo = new StringBuilder();
            staticInfo.AppendLine(string.Format("CurrentBundleVersion.BundleVersion: {0}", CurrentBundleVersion.BundleVersion));
            staticInfo.AppendLine(string.Format("CurrentBundleVersion.AndoridBundleVersionCode: {0}", CurrentBundleVersion.AndoridBundleVersionCode));
            staticInfo.AppendLine(string.Format("CurrentBundleVersion.IosBuildNumber: {0}", CurrentBundleVersion.IosBuildNumber));

            // A null or empty manifest produces a single "not defined" line instead of the per-key
            // lines.
            if (cloudManifest == null || cloudManifest.Count == 0)
            {
                staticInfo.AppendLine("CloudManifest: not defined");
            }
            else
            {
                // Each known key prints its value, or "undefined" when it is absent, so these nine
                // lines always appear.
                staticInfo.AppendLine(string.Format("CloudManifest.scmCommitId: {0}", cloudManifest.ContainsKey("scmCommitId") ? cloudManifest["scmCommitId"] : "undefined"));
                staticInfo.AppendLine(string.Format("CloudManifest.scmBranch: {0}", cloudManifest.ContainsKey("scmBranch") ? cloudManifest["scmBranch"] : "undefined"));
                staticInfo.AppendLine(string.Format("CloudManifest.buildNumber: {0}", cloudManifest.ContainsKey("buildNumber") ? cloudManifest["buildNumber"].ToString() : "undefined"));
                staticInfo.AppendLine(string.Format("CloudManifest.buildStartTime: {0}", cloudManifest.ContainsKey("buildStartTime") ? cloudManifest["buildStartTime"] : "undefined"));
                staticInfo.AppendLine(string.Format("CloudManifest.projectId: {0}", cloudManifest.ContainsKey("projectId") ? cloudManifest["projectId"] : "undefined"));
                staticInfo.AppendLine(string.Format("CloudManifest.bundleId: {0}", cloudManifest.ContainsKey("bundleId") ? cloudManifest["bundleId"] : "undefined"));
                staticInfo.AppendLine(string.Format("CloudManifest.unityVersion: {0}", cloudManifest.ContainsKey("unityVersion") ? cloudManifest["unityVersion"] : "undefined"));
                staticInfo.AppendLine(string.Format("CloudManifest.xcodeVersion: {0}", cloudManifest.ContainsKey("xcodeVersion") ? cloudManifest["xcodeVersion"] : "undefined"));
                staticInfo.AppendLine(string.Format("CloudManifest.cloudBuildTargetName: {0}", cloudManifest.ContainsKey("cloudBuildTargetName") ? cloudManifest["cloudBuildTargetName"] : "undefined"));
                // Error and data lines appear only when those keys exist, with no placeholder.
                if (cloudManifest.ContainsKey("error"))
                {
                    staticInfo.AppendLine(string.Format("CloudManifest.error: {0}", cloudManifest["error"]));
                }
                if (cloudManifest.ContainsKey("data"))
                {
                    staticInfo.AppendLine(string.Format("CloudManifest.data: {0}", cloudManifest["data"]));
                }
            }

            // The assignment expression caches and returns the text in one step.
            return _staicInfo = staticInfo.ToString();
        }
        public static string BuildGameInfoDump()
        {
            // Both values fall back to an empty string when Auther or its PlayerAuthData is null;
            // the settings are serialized through GameApp.JsonConvertor.
            string userId = GameApp.Auther != null && GameApp.Auther.PlayerAuthData != null ? GameApp.Auther.PlayerAuthData.UserId : string.Empty;
            string userSettings = GameApp.Auther != null && GameApp.Auther.PlayerAuthData != null ? GameApp.JsonConvertor.ToJson(GameApp.Auther.PlayerAuthData.Settings) : string.Empty;
            StringBuilder debugInfo = new StringBuilder();

            // The cached text ends with a newline from AppendLine, so the runtime lines start on
            // their own line.
            debugInfo.Append(GetStaticInfo());
            debugInfo.AppendLine(string.Format("GameApp.EnvironmentName: {0}", GameApp.EnvironmentName));
            debugInfo.AppendLine(string.Format("GameApp.IsUnityDebugBuild: {0}", GameApp.IsUnityDebugBuild ? "true" : "false"));
            debugInfo.AppendLine(string.Format("GameApp.IsUnityDevelopment: {0}", GameApp.IsUnityDevelopment ? "true" : "false"));
            debugInfo.AppendLine(string.Format("GameApp.DeviceUDID: {0}", GameApp.DeviceUDID));
            debugInfo.AppendLine(string.Format("GameApp.BaseUrl: {0}", GameApp.BaseUrl));
            // DefinesList, LogProvider and Fetcher are dereferenced directly, so they must be set
            // before a dump is built.
            debugInfo.AppendLine(string.Format("GameApp.DefinesList: {0}", string.Join(", ", GameApp.DefinesList.ToArray())));
            debugInfo.AppendLine(string.Format("GameApp.GameVersion: {0}", GameApp.GameVersion));
            debugInfo.AppendLine(string.Format("GameApp.LogProvider: {0}", GameApp.LogProvider.GetType().Name));
            debugInfo.AppendLine(string.Format("GameApp.Fetcher: {0}", GameApp.Fetcher.GetType().Name));

            // UseLeftCount is always printed when overrides exist, while the other fields appear
            // only when set. IsRuntimeDebug is printed only when true, and MinimalLogLevel is
            // nullable, so its Value is shown.
            if (GameApp.OverrideSettings != null)
            {
                debugInfo.AppendLine(string.Format("OverrideSettings.UseLeftCount: {0}", GameApp.OverrideSettings.UseLeftCount));
                if (GameApp.OverrideSettings.DefaultLogUrl != null)
                {
                    debugInfo.AppendLine(string.Format("OverrideSettings.DefaultLogUrl: {0}", GameApp.OverrideSettings.DefaultLogUrl));
                }
                if (GameApp.OverrideSettings.EnvironmentName != null)
                {
                    debugInfo.AppendLine(string.Format("OverrideSettings.EnvironmentName: {0}", GameApp.OverrideSettings.EnvironmentName));
                }
                if (GameApp.OverrideSettings.IsRuntimeDebug)
                {
                    debugInfo.AppendLine(string.Format("OverrideSettings.IsRuntimeDebug: {0}", GameApp.OverrideSettings.IsRuntimeDebug));
                }
                if (GameApp.OverrideSettings.LogProviderType != null)
                {
                    debugInfo.AppendLine(string.Format("OverrideSettings.LogProviderType: {0}", GameApp.OverrideSettings.LogProviderType));
                }
                if (GameApp.OverrideSettings.MinimalLogLevel != null)
                {
                    debugInfo.AppendLine(string.Format("OverrideSettings.MinimalLogLevel: {0}", GameApp.OverrideSettings.MinimalLogLevel.Value));
                }
                if (GameApp.OverrideSettings.UrlList != null)
                {
                    debugInfo.AppendLine(string.Format("OverrideSettings.UrlList: {0}", string.Join(", ", GameApp.OverrideSettings.UrlList.ToArray())));
                }
            }

            debugInfo.AppendLine(string.Format("LLogger.MinimalLogLevel: {0}", LLogger.MinimalLogLevel));

            debugInfo.AppendLine(string.Format("Player.UserId: {0}", userId));
            debugInfo.AppendLine(string.Format("Player.Settings: {0}", userSettings));

            return debugInfo.ToString();
        }
        /// <summary>
        /// Three identical items accept any direction and any length, with a duration of 0 to 200
        /// and a gap of 0 to 500 since the previous item. The field is public, static and writable.
        /// </summary>
        public static TalreBex.GestureCombo PassgGestureCombo =
            new TalreBex.GestureCombo(new List<TalreBex.GestureCombo.GestureItem>() {
                new TalreBex.GestureCombo.GestureItem() { Direction = TalreBex.UI.Sprite.GestureEventInfo.EGestureType.Any, LengthMin = 0, LengthMax = int.MaxValue, DurationMin = 0, DurationMax = 200, DurationFromPreviousMin = 0, DurationFromPreviousMax = 500 },
                new TalreBex.GestureCombo.GestureItem() { Direction = TalreBex.UI.Sprite.GestureEventInfo.EGestureType.Any, LengthMin = 0, LengthMax = int.MaxValue, DurationMin = 0, DurationMax = 200, DurationFromPreviousMin = 0, DurationFromPreviousMax = 500 },
                new TalreBex.GestureCombo.GestureItem() { Direction = TalreBex.UI.Sprite.GestureEventInfo.EGestureType.Any, LengthMin = 0, LengthMax = int.MaxValue, DurationMin = 0, DurationMax = 200, DurationFromPreviousMin = 0, DurationFromPreviousMax = 500 },
            });
    }
}
