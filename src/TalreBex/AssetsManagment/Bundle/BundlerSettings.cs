/*
 * Builds the bundle settings: it logs the running platform and returns an empty base URL, the
 * manifest path "manifest" and the variant "SHD".
 */
using UnityEngine;
using TeldaRen;

namespace TalreBex.AssetsManagment.Bundle
{
    public class BundlerSettings
    {
        public string BaseUrl { get; set; }
        public string ManifestPath { get; set; }
        public string Variant { get; set; }

        public static BundlerSettings Get()
        {
            var parentPath = Application.platform == RuntimePlatform.Android ? "android/" : "ios/";
            LLogger.Current.Debug(string.Format("Running on {0}", Application.platform));
            string baseUrl = string.Empty;
            string variant = "SHD";

            return new BundlerSettings
            {
                BaseUrl = baseUrl,
                ManifestPath = "manifest",
                Variant = variant,
            };
        }
    }
}
