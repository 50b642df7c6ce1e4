/*
 * Loads Unity AssetBundles by name and keeps each finished one in a static registry, so later
 * loads reuse it. Load returns a registered bundle at once; otherwise it runs LoadCoroutine on the
 * Unity thread and hands back the bundle when that work completes. The coroutine swaps in the
 * variant suffix and downloads through Unity's cache, using the manifest hash. It raises progress
 * and completion events on the EventHub and registers the bundle under its base name.
 */
namespace TalreBex.AssetsManagment.Bundle
{
    using System.Collections;
    using System.Collections.Generic;
    using System.Threading.Tasks;

    using TalreBex.Errors;
    using TalreBex.Event;

    using TeldaRen;

    using UnityEngine;

    using SpicyPixel.Threading;
    using SpicyPixel.Threading.Tasks;
    using System;

    public class Bundle : IDisposable
    {
        /// <summary>
        /// Keyed by the name passed to Load, before the variant is applied.
        /// </summary>
        private static readonly Dictionary<string, Bundle> LoadedBundles = new Dictionary<string, Bundle>();

        private readonly List<Bundle> dependencies = new List<Bundle>();

        private Bundle()
        {
        }

        public string Name { get; private set; }

        public AssetBundle AssetBundle { get; private set; }

        public void Dispose()
        {
            LLogger.Current.Debug("[BundleLoad] Unload", Name);
            for (int i = 0; i < this.dependencies.Count; i++)
            {
                this.dependencies[i].Dispose();
            }
        }

        /// <summary>
        /// Two calls for the same name made before the first download finishes each start a
        /// download. Only the first to finish is registered; the second logs an error.
        /// </summary>
        public static Task<Bundle> Load(string baseUrl, string name, string variance, AssetBundleManifest manifest)
        {
            if (LoadedBundles.ContainsKey(name))
            {
                LLogger.Current.Debug("[BundleLoad] Load from loaded " + name);
                return Task.FromResult<Bundle>(LoadedBundles[name]);
            }

            LLogger.Current.Debug("[BundleLoad] Load", baseUrl, name, variance);
            var bundle = new Bundle { Name = name };
            return UnityThread.Factory.StartNew(bundle.LoadCoroutine(baseUrl, name, variance, manifest)).ToUnityThread().OkResult(task => bundle);
        }

        private IEnumerator LoadCoroutine(string baseUrl, string baseName, string variance, AssetBundleManifest manifest)
        {
            string name = AdjustForVariance(baseName, variance);
            const string eventName = "4001";
            using (WWW www = WWW.LoadFromCacheOrDownload(baseUrl + name, manifest.GetAssetBundleHash(name)))
            {
                // The download progress, in the range 0..1, is raised on every pass while the
                // download runs.
                while (!www.isDone)
                {
                    EventHub.Instance.RaiseEvent(eventName, www.progress);
                    yield return FiberInstruction.YieldToAnyFiber;
                }

                // Download errors and a null bundle are thrown out of the coroutine before
                // registration, so a failed bundle is never added to LoadedBundles.
                if (www.error != null)
                {
                    throw HelpersResponse.ToExeption(Error.ConnectionError, new Exception("[BundleLoad] [Error] WWW download had an error:" + www.error + ", " + name));
                }

                AssetBundle = www.assetBundle;
                if (AssetBundle == null)
                {
                    LLogger.Current.Error("[BundleLoad] [Error] Can't load " + name);
                    throw HelpersResponse.ToExeption(Error.ConnectionError, new Exception("[BundleLoad] [Error] Can't load " + name));
                }

                LLogger.Current.Debug("[BundleLoad] Loaded " + name);
                Caching.MarkAsUsed(baseUrl + name, manifest.GetAssetBundleHash(name));

                // Registered under Name, the base name, so IsLoaded and later Load calls find it
                // without knowing the variant.
                if (!LoadedBundles.ContainsKey(Name))
                {
                    LoadedBundles.Add(Name, this);
                }
                else
                {
                    LLogger.Current.Error("[BundleLoad] [Error] LoadedBundles alredy contains " + name);
                }
            }

            EventHub.Instance.RaiseEvent("4002", baseName);
        }

        /// <summary>
        /// Replaces everything after the first dot with the variant: "ui.hd" with "sd" gives
        /// "ui.sd", and "ui" stays "ui". With several dots, only the part up to the first dot is
        /// kept, so "a.b.c" with "sd" gives "a.sd".
        /// </summary>
        private static string AdjustForVariance(string name, string variance)
        {
            int i = name.IndexOf('.');
            return i != -1 ? name.Substring(0, i + 1) + variance : name;
        }

        public static bool IsLoaded(string name)
        {
            return LoadedBundles.ContainsKey(name);
        }
    }
}
