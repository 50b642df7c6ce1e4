// Stand-in for UnityEngine.SceneManagement (the engine is not here): no scene is in the build,
// so loading one logs that it is not there and loads nothing, as Unity does for a missing scene.
namespace UnityEngine.SceneManagement
{
    /// <summary>How a scene is loaded.</summary>
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    /// <summary>A loaded scene.</summary>
    public struct Scene
    {
        /// <summary>"" : no scene is loaded here.</summary>
        public string name
        {
            get { return ""; }
        }
    }

    /// <summary>Loads scenes (there are none here).</summary>
    public static class SceneManager
    {
        public static Scene GetActiveScene()
        {
            return new Scene();
        }

        public static void LoadScene(string sceneName)
        {
            LoadScene(sceneName, LoadSceneMode.Single);
        }

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            LogMissing(sceneName);
        }

        /// <summary>Null, as Unity answers for a scene that is not in the build.</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            LogMissing(sceneName);
            return null;
        }

        private static void LogMissing(string sceneName)
        {
            Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
        }
    }
}
