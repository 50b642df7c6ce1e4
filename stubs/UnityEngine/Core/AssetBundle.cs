// Stand-in for UnityEngine's asset bundles and Caching (the engine is not here): no bundle data
// can be read here, so WWW.assetBundle is null and a bundle holds nothing; the cache is always
// ready and empty.
namespace UnityEngine
{
    /// <summary>A downloaded archive of assets (none can be opened here).</summary>
    public class AssetBundle : Object
    {
        public bool Contains(string name)
        {
            return false;
        }

        public T LoadAsset<T>(string name) where T : Object
        {
            return null;
        }

        public AssetBundleRequest LoadAssetAsync(string name, System.Type type)
        {
            return new AssetBundleRequest();
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
        }
    }

    /// <summary>An asynchronous AssetBundle.LoadAsset (finds nothing).</summary>
    public class AssetBundleRequest : AsyncOperation
    {
        public Object asset
        {
            get { return null; }
        }
    }

    /// <summary>The list of bundles and their hashes.</summary>
    public class AssetBundleManifest : Object
    {
        public string[] GetAllAssetBundles()
        {
            return new string[0];
        }

        public Hash128 GetAssetBundleHash(string assetBundleName)
        {
            return new Hash128();
        }
    }

    /// <summary>A 128-bit hash of a bundle's content.</summary>
    public struct Hash128
    {
    }

    /// <summary>The bundle cache (always ready, always empty).</summary>
    public static class Caching
    {
        public static bool ready
        {
            get { return true; }
        }

        public static long spaceFree
        {
            get { return long.MaxValue; }
        }

        public static long spaceOccupied
        {
            get { return 0; }
        }

        public static bool MarkAsUsed(string url, Hash128 hash)
        {
            return false;
        }
    }
}
