/*
 * Loads a single Unity object either from a loaded Bundle or through Resources, and exposes it as
 * a typed Task. Each request creates its own ObjectBundle, whose AssetObject is filled in by a
 * coroutine run on the Unity thread. A continuation then casts that object to the requested type.
 */
using System;
using System.Collections;
using System.Threading.Tasks;
using UnityEngine;
using TeldaRen;
using SpicyPixel.Threading.Tasks;

namespace TalreBex.AssetsManagment.Bundle
{
    public class ObjectBundle
    {
        /// <summary>
        /// The constructor is private, so instances come only from the static loaders, one per
        /// request.
        /// </summary>
        private ObjectBundle()
        {
        }

        public UnityEngine.Object AssetObject { get; private set; }

        public static Task<T> LoadAsset<T>(Bundle bundle, string assetName) where T : class
        {
            var objectBundle = new ObjectBundle();
            var assetBundle = bundle.AssetBundle;
            LLogger.Current.Debug(string.Format("[ObjectBundle] Load Asset [{0}] from AssetBundle [{1}]", assetName, bundle.Name));
            // A missing asset is logged as an error and gives a completed task with a null result,
            // not a faulted task.
            if (!assetBundle.Contains(assetName))
            {
                LLogger.Current.Error(string.Format("[ObjectBundle] AssetBundle [{0}] dont contain Asset [{1}]", bundle.Name, assetName));
                return Task.FromResult<T>(null);
            }
            return UnityThread.Factory
                .StartNew(objectBundle.LoadCoroutine(bundle, assetName, typeof(T)))
                .OkResult<T>((task) => objectBundle.AssetObject as T);
        }

        public static Task<T> LoadStreamingAsset<T>(string assetPath) where T : class
        {
            var objectBundle = new ObjectBundle();
            return UnityThread.Factory
                .StartNew(objectBundle.StreamingLoadCoroutine(assetPath, typeof(T)))
                .OkResult<T>((task) => objectBundle.AssetObject as T);
        }

        private IEnumerator StreamingLoadCoroutine(string assetPath, Type type)
        {
            // Resources.LoadAsync resolves the path inside the project's Resources folders and
            // filters by the requested type.
            ResourceRequest assetBundleRequest = Resources.LoadAsync(assetPath, type);
            yield return assetBundleRequest;
            AssetObject = assetBundleRequest.asset;
        }
        
        private IEnumerator LoadCoroutine(Bundle bundle, string assetName, Type type)
        {
            var assetBundle = bundle.AssetBundle;
            AssetBundleRequest assetBundleRequest = assetBundle.LoadAssetAsync(assetName, type);
            yield return assetBundleRequest;
            AssetObject = assetBundleRequest.asset;
            LLogger.Current.Debug(string.Format("[ObjectBundle] Asset [{0}] loaded", AssetObject.name));
        }
    }
}
