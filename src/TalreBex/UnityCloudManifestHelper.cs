/*
 * Loads the build manifest text asset from Resources once and returns it as a string-to-string
 * map. The first call marks the lookup as done before loading, so every later call returns the
 * cached result, including null when the asset is missing. A JSON parse failure yields a map with
 * "error" holding the exception and "data" holding the raw text.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace TalreBex
{
    public static class UnityCloudManifestHelper
    {
        private static Dictionary<string, string> _chached;
        private static bool _isRetrived;

        public static Dictionary<string, string> GetManifest()
        {
            if (_isRetrived)
            {
                return _chached;
            }
            _isRetrived = true;
            var manifestText = Resources.Load("UnityCloudBuildManifest.json") as TextAsset;
            if (manifestText != null)
            {
                try
                {
                    _chached =
                    JsonConvert.DeserializeObject<Dictionary<string, string>>(manifestText.text);
                }
                catch (System.Exception e)
                {
                    _chached = new Dictionary<string, string>
                    {
                        {"error", e.ToString()},
                        {"data", manifestText.text }
                    };
                }
            }
            return _chached;
        }
    }
}
