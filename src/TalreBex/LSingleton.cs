using System.Threading.Tasks;
using UnityEngine;

namespace TalreBex
{
    /// <summary>
    /// A scene object of which one instance lives across scene loads. Instance finds the one in
    /// the scene or creates it on first access; a second one destroys itself in Awake. Awake
    /// starts AfterAwakeInitialization, and WaitReady is the task it returns.
    /// </summary>
    public abstract class LSingleton<T> : MonoBehaviour where T : LSingleton<T>
    {
        private static T _instance;
        private static bool _applicationIsQuitting;

        public static T Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = FindObjectOfType<T>();
                    if (_instance == null)
                    {
                        var go = new GameObject
                        {
                            name = typeof(T).Name
                        };
                        _instance = go.AddComponent<T>();
                    }
                }

                return _instance;
            }
        }

        /// <summary>
        /// True once the application quits or while no instance lives, so teardown code can skip
        /// work instead of creating a new instance.
        /// </summary>
        public static bool IsQuitting
        {
            get { return _applicationIsQuitting || _instance == null; }
        }

        public Task WaitReady { get; private set; }

        protected abstract Task AfterAwakeInitialization();

        protected virtual void Awake()
        {
            if (_instance != null && _instance != this)
            {
                Destroy(gameObject);
                return;
            }
            _instance = (T)this;
            DontDestroyOnLoad(gameObject);
            WaitReady = AfterAwakeInitialization();
        }

        protected virtual void OnDestroy()
        {
            if (_instance == this)
            {
                _instance = null;
            }
        }

        protected virtual void OnApplicationQuit()
        {
            _applicationIsQuitting = true;
        }
    }
}
