using UnityEngine;
using UnityEngine.Serialization;
using NaughtyAttributes;

namespace MHUtils
{
    public class Singleton<T> : MonoBehaviour where T : Component
    {
        private static readonly object Lock = new object();
        private static T instance;
        
        /// <summary>
        /// This flag is static, so Unity does not serialize it despite the attribute; it is shared
        /// by every instance of the same T.
        /// </summary>
        [SerializeField] 
        private static bool isInitialized;
        
        [BoxGroup("SingletonMonoBehaviour Configuration")]
        [InfoBox("When enabled, the singleton will persist across scene changes by using DontDestroyOnLoad", EInfoBoxType.Normal)]
        [FormerlySerializedAs("_persistAcrossScenes"), SerializeField]
        protected bool persistAcrossScenes = false;

        [BoxGroup("SingletonMonoBehaviour Configuration")]
        [InfoBox("When enabled, a singleton instance will be automatically created when Instance is accessed if one doesn't exist", EInfoBoxType.Normal)]
        [FormerlySerializedAs("_autoCreateInstance"), SerializeField]
        protected bool autoCreateInstance = true;

        /// <summary>
        /// Returns the singleton instance of type T. 
        /// If no instance exists and autoCreateInstance is true, a new instance will be created.
        /// </summary>
        public static T Instance
        {
            get
            {
                // A quick check without the lock; the second check inside the lock covers another
                // thread filling the instance in between.
                if (instance != null)
                    return instance;

                lock (Lock)
                {
                    if (instance != null)
                        return instance;

                    instance = FindFirstObjectByType<T>();

                    if (instance == null)
                    {
                        // An instance that is disabled or of the wrong type can still carry the
                        // autoCreateInstance setting; when no such instance is found, a new object
                        // is always created.
                        var singletonInstance = FindFirstObjectByType<Singleton<T>>();
                        if (singletonInstance != null && !singletonInstance.autoCreateInstance)
                        {
                            Debug.LogWarning($"[SingletonMonoBehaviour] An instance of {typeof(T).Name} is needed but none exists in the scene and auto-creation is disabled.");
                            return null;
                        }

                        var newObj = new GameObject(typeof(T).Name);
                        // Adding the component runs Awake right away, which sets instance to the
                        // same object.
                        instance = newObj.AddComponent<T>();

                        Debug.Log($"[SingletonMonoBehaviour] Created singleton instance of {typeof(T).Name}");
                    }

                    IsInitialized = true;
                }

                return instance;
            }
        }

        /// <summary>
        /// Returns true if an instance exists, false otherwise.
        /// </summary>
        public static bool Exists => instance != null;

        /// <summary>
        /// Returns true if the singleton has been initialized, false otherwise.
        /// </summary>
        public static bool IsInitialized
        {
            get => isInitialized;
            private set => isInitialized = value;
        }

        /// <summary>
        /// Called when the script instance is being loaded.
        /// </summary>
        protected virtual void Awake()
        {
            // A duplicate destroys its whole GameObject, including any other components on it.
            if (instance != null && instance != this)
            {
                Debug.LogWarning($"[SingletonMonoBehaviour] Instance of {typeof(T).Name} already exists.");
                Destroy(this.gameObject);
                return;
            }

            // This is null if the derived class is not T itself, which leaves the singleton empty.
            instance = this as T;

            if (persistAcrossScenes)
            {
                // DontDestroyOnLoad only works on root objects, so the object is unparented first.
                this.transform.SetParent(null);
                DontDestroyOnLoad(this.gameObject);
            }

            IsInitialized = true;
            SingletonAwake();
        }

        /// <summary>
        /// Singleton-specific awake method that can be overridden by derived classes.
        /// </summary>
        protected virtual void SingletonAwake() { }

        /// <summary>
        /// Resets the singleton instance. Can be used for testing or re-initialization.
        /// </summary>
        public static void ResetInstance()
        {
            instance = null;
            IsInitialized = false;
        }

        /// <summary>
        /// Called when the script instance is being destroyed.
        /// </summary>
        protected virtual void OnDestroy()
        {
            // Only the registered instance clears the singleton; a duplicate being destroyed
            // leaves it alone.
            if (instance == this)
            {
                ResetInstance();
            }
        }
        
        /// <summary>
        /// Called when the application is quitting.
        /// </summary>
        protected virtual void OnApplicationQuit()
        {
            ResetInstance();
        }
    }
}
