/*
 * Loads Unity asset bundles, scenes, assets and JSON data through one lazily created,
 * scene-persistent component that holds the bundle manifest, base URL and preferred variant. Every
 * bundle-based load first calls Initialize, which downloads the manifest once and then passes
 * those three values to Bundle.Load. Coroutine work is started on the Unity thread through
 * UnityThread.Factory.StartNew, and the steps are chained as Task continuations. Scene and asset
 * loaders keep the loaded Bundle in a captured local so they can dispose it once the scene or
 * asset has been read. Destructor clears the shared state, so the next Initialize fetches the
 * manifest again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using JetBrains.Annotations;
using TalreBex.Errors;
using TalreBex.Event;
using TeldaRen;
using TalreBex;
using System.Threading.Tasks;
using SpicyPixel.Threading;
using SpicyPixel.Threading.Tasks;

namespace TalreBex.AssetsManagment.Bundle
{
    public class BundleManager: MonoBehaviour
    {
        /// <summary>
        /// The single instance, created on first access to Instance and cleared again by OnDestroy.
        /// </summary>
        static BundleManager _instance;

        /// <summary>
        /// Null until LoadManifest finishes. Initialize uses this to tell whether setup is still
        /// needed.
        /// </summary>
        private AssetBundleManifest manifest;

        private string baseBundleUrl;
        private string prefferedVariant;

        /// <summary>
        /// Lazily creates a GameObject named "BundleManager" that carries this component.
        /// DontDestroyOnLoad keeps the component, and with it the manifest, alive across scene
        /// loads.
        /// </summary>
        static BundleManager Instance
        {
            get
            {
                if (_instance == null)
                {
 
                    var go = new GameObject("BundleManager");
                    DontDestroyOnLoad(go);
                    _instance = go.AddComponent<BundleManager>();
                }
 
                return _instance;
            }
        }

        [UsedImplicitly]
        void OnDestroy()
        {
            // Clears the static reference so the next access to Instance builds a fresh component
            // and does not use a destroyed one.
            if (_instance != null)
            {
                _instance = null;
            }
        }

        /// <summary>
        /// Stores the URL and variant before the manifest is loaded, because LoadManifest builds
        /// its URL from baseBundleUrl. It throws if a manifest is already present.
        /// </summary>
        Task _Initialize(string baseBundleUrl, string manifestBundle, string prefferedVariant)
        {
            this.baseBundleUrl = baseBundleUrl;
            this.prefferedVariant = prefferedVariant;

            if (manifest == null)
            {
                return UnityThread.Factory.StartNew(LoadManifest(manifestBundle));
            }
            else
            {
                throw new Exception("[BundleManager] [Error] was initialized more than once!");       
            }
        }

        IEnumerator LoadManifest(string manifestBundle)
        {
            // Waits for Unity's cache system to be ready, yielding to other fibers, before the
            // bundle download starts.
            while (!Caching.ready)
            {
                yield return FiberInstruction.YieldToAnyFiber;
            }

            LLogger.Current.Debug("[Caching] spaceFree", Caching.spaceFree, "spaceOccupied", Caching.spaceOccupied);

            using (WWW www = new WWW(baseBundleUrl + manifestBundle))
            {

                yield return www;

                // A download error or an unreadable bundle is wrapped as Error.ConnectionError, so
                // the Initialize task fails with that exception.
                if (www.error != null)
                {
                    throw HelpersResponse.ToExeption(Error.ConnectionError, new Exception("[BundleManager] [Error] WWW download had an error:" + www.error + ", " + baseBundleUrl + manifestBundle));
                }

                AssetBundle bundle = www.assetBundle;

                if (bundle == null)
                {
                    throw HelpersResponse.ToExeption(Error.ConnectionError, new Exception("[BundleManager] [Error] Can't load " + baseBundleUrl + manifestBundle));
                }

                manifest = bundle.LoadAsset<AssetBundleManifest>("AssetBundleManifest");

                // Unload(false) frees the manifest bundle but keeps loaded objects, so the
                // manifest object read on the line above stays usable.
                bundle.Unload(false);
            }
        }

        /// <summary>
        /// Returns an already completed task when the manifest is present. Otherwise it reads
        /// BundlerSettings and starts the manifest download.
        /// </summary>
        public static Task Initialize()
        {
            if (Instance.manifest != null)
            {
                return Task.FromResult<object>(null);
            }

            var bundlerSettings = BundlerSettings.Get();

            LLogger.Current.Debug(string.Format("[BundleManager] Loading bundles from URL: {0}", bundlerSettings.BaseUrl));
            LLogger.Current.Debug(string.Format("[BundleManager] Preferred bundle variant is {0}", bundlerSettings.Variant));

            return Instance._Initialize(bundlerSettings.BaseUrl, bundlerSettings.ManifestPath, bundlerSettings.Variant);
        }

        /// <summary>
        /// Resets the instance's fields but keeps the GameObject. A later Initialize sees a null
        /// manifest and downloads it again.
        /// </summary>
        public static void Destructor()
        {
            if (_instance != null)
            {
                _instance.manifest = null;
                _instance.baseBundleUrl = null;
                _instance.prefferedVariant = null;
            }
        }

        /// <summary>
        /// Raises event "4000" with the bundle count. Each LoadBundle call is chained onto the
        /// previous task, so with three bundles the loads run one after another, not in parallel.
        /// </summary>
        public static Task LoadAllBundles()
        {
            return Initialize().OkTaskVoid(() =>
            {
                Task task = Task.FromResult<object>(null);
                string[] bundleNames = Instance.manifest.GetAllAssetBundles();
                EventHub.Instance.RaiseEvent("4000", bundleNames.Length);
                for (int i = 0; i < bundleNames.Length; i++)
                {
                    string bundleName = bundleNames[i];
                    task = task.OkTaskResult<Bundle>(() => LoadBundle(bundleName));
                }

                return task;
            });
        }

        Task<Bundle> _LoadBundle(string bundleName)
        {
            return Bundle.Load(baseBundleUrl, bundleName, prefferedVariant, manifest);
        }

        /// <summary>
        /// Each call goes through Initialize first, so bundle loads may be requested before setup
        /// has finished.
        /// </summary>
        public static Task<Bundle> LoadBundle(string bundleName)
        {
            return Initialize().OkTaskResult(() => { return Instance._LoadBundle(bundleName); });
        }

        /// <summary>
        /// The bundle reference is captured in the first continuation so the last continuation can
        /// dispose it after the scene has loaded.
        /// </summary>
        public static Task LoadScene(string sceneName, string bundleName, bool additive = false)
        {
            Bundle bundle = null;
            return LoadBundle(bundleName)
                .OkTaskVoid<Bundle>((bundleTask) =>
                {
                    bundle = bundleTask.Result;
                    return UnityThread.Factory.StartNew(LoadLevel(sceneName, additive));
                })
                .OkVoid((t)=>{bundle.Dispose();});
        }

        /// <summary>
        /// Loads a scene already in the build or in a loaded bundle, without touching any bundle.
        /// </summary>
        public static Task LoadScene(string sceneName, bool additive = false)
        {
            return UnityThread.Factory.StartNew(LoadLevel(sceneName, additive));
        }

        public static Task UnloadUnusedAssets()
        {
            return UnityThread.Factory.StartNew(UnloadAssetsRoutine());
        }

        /// <summary>
        /// Same chain as LoadScene, but the scene is loaded with SceneManager.LoadScene inside the
        /// continuation rather than as a coroutine.
        /// </summary>
        public static Task LoadSceneSync(string sceneName, string bundleName, bool additive = false)
        {
            Bundle bundle = null;
            return LoadBundle(bundleName)
                .OkVoid<Bundle>(bundleTask =>
                {
                    bundle = bundleTask.Result;
                    LoadLevelSync(sceneName, additive);
                })
                .OkVoid((t)=>{bundle.Dispose();});
        }

        public static void LoadLevelSync(string level, bool additive = false)
        {
            if (additive)
            {
                SceneManager.LoadScene(level, LoadSceneMode.Additive);
            }
            else
            {
                SceneManager.LoadScene(level, LoadSceneMode.Single);
            }
        }

        static IEnumerator LoadLevel(string level, bool additive)
        {
            if (additive)
            {
                yield return SceneManager.LoadSceneAsync(level, LoadSceneMode.Additive);
            }
            else
            {
                yield return SceneManager.LoadSceneAsync(level, LoadSceneMode.Single);
            }
        }

        static IEnumerator UnloadAssetsRoutine()
        {
            yield return Resources.UnloadUnusedAssets();
        }

        /// <summary>
        /// The bundle is disposed in SThen after the asset task. The null check covers the case
        /// where the continuation never assigned it. The inner task is returned so its result or
        /// fault reaches the caller.
        /// </summary>
        public static Task<T> LoadAsset<T>(string bundleName, string assetName) where T : UnityEngine.Object
        {
            Bundle bundle = null;

            return LoadBundle(bundleName)
                .OkTaskResult<Bundle, T>((bundleTask) =>
                {
                    bundle = bundleTask.Result;
                    return ObjectBundle.LoadAsset<T>(bundle, assetName);
                })
                .SThen(task =>
                {
                    if (bundle != null)
                    {
                        bundle.Dispose();
                    }
                    return task;
                })
            ;
        }

        public static Task<T> LoadStreamingAsset<T>(string assetPath) where T : UnityEngine.Object
        {
            return ObjectBundle.LoadStreamingAsset<T>(assetPath);
        }


        /// <summary>
        /// Builds the asset name from the parts. For example, "config", "en" and ".json" give
        /// "config.en.json", while a null or empty lang gives "config.json".
        /// </summary>
        public static Task<TextAsset> LoadTextAsset(string bundleName, string assetName, string lang = "en", string ext = ".json")
        {
            lang = !string.IsNullOrEmpty(lang) ? "." + lang : string.Empty;
         
            return LoadAsset<TextAsset>(bundleName, assetName + lang + ext);
        }

        /// <summary>
        /// Builds the name the same way as LoadTextAsset, but the file is looked up through
        /// Resources instead of a bundle.
        /// </summary>
        public static Task<TextAsset> LoadTextAssetFromStreaming(string assetName, string lang = "en", string ext = ".json")
        {
            lang = !string.IsNullOrEmpty(lang) ? "." + lang : string.Empty;
            
            return LoadStreamingAsset<TextAsset>(assetName + lang + ext);
        }

        /// <summary>
        /// Parses the text asset as JSON with Newtonsoft. The extension is always the default
        /// ".json", because this overload passes no ext.
        /// </summary>
        public static Task<T> LoadDataFromTextAsset<T>(string bundleName, string assetName, string lang = "en") where T : class
        {
            return LoadTextAsset(bundleName, assetName, lang)
                .OkResult(textAsset =>
                {
                    string txt = textAsset.text;
                    T result = Newtonsoft.Json.JsonConvert.DeserializeObject<T>(txt);
                    return result;
                });
        }

        public static Task<T> LoadDataFromTextAssetFromStreaming<T>(string assetName, string lang = "en", string ext = ".json") where T : class
        {

            return LoadTextAssetFromStreaming(assetName, lang, ext)
                .OkResult(textAsset =>
                    {
                        var txt = textAsset.text;
                        T result = Newtonsoft.Json.JsonConvert.DeserializeObject<T>(txt);
                        return result;
                    });
        }
    }
}
