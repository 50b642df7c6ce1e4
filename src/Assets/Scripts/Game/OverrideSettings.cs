/*
 * Keeps a local settings override in PlayerPrefs for the debug flag, environment, status URL list,
 * log provider and log URL. Get uses up one of the remaining uses on each call and deletes the
 * stored copy once none remain. Set saves the settings or, for null or a negative count, deletes
 * them.
 */
using System.Collections.Generic;
using TalreBex.AssetsManagment;
using TalreBex.Convertors;
using Newtonsoft.Json;
using TeldaRen;

namespace Assets.Scripts.Game
{
    public class OverrideSettings
    {
        private static IStorager _storager;
        public int UseLeftCount;

        public bool IsRuntimeDebug;
        public string EnvironmentName;
        public List<string> UrlList;
        public string LogProviderType;
        public string DefaultLogUrl;
        public LogLevel? MinimalLogLevel;

        private static IStorager Storager
        {
            get
            {
                return _storager ?? (_storager = new PlayerPrefsStorager(new JsonNetConvertor()));
            }
        }

        public static OverrideSettings Get()
        {
            OverrideSettings settings = Storager.GetDataSync<OverrideSettings>("OverrideSettings");
            if (settings != null)
            {
                // The decremented count is written back while uses remain.
                if (settings.UseLeftCount > 0)
                {
                    settings.UseLeftCount--;
                }
                // For example, a stored count of 2 is saved back as 1, and on the next Get it
                // drops to 0 and the settings are deleted. A stored 0 is deleted at once, but
                // these settings are still returned for this call.
                if (settings.UseLeftCount < 1)
                {
                    Storager.Delete("OverrideSettings");
                }
                else
                {
                    Storager.SaveDataSync<OverrideSettings>(settings, "OverrideSettings");
                }
            }

            return settings;
        }

        public static void Set(OverrideSettings settings)
        {
            if (settings == null)
            {
                Storager.Delete("OverrideSettings");
                return;
            }

            // A count of 0 is still saved, and the next Get returns it once and then deletes it.
            if (settings.UseLeftCount < 0)
            {
                Storager.Delete("OverrideSettings");
                return;
            }

            Storager.SaveDataSync<OverrideSettings>(settings, "OverrideSettings");
        }
    }
}
