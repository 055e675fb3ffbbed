/*
 * Provides a lazily created, scene-persistent component that turns Unity's application quit and
 * pause callbacks into UnityEvents that other code can subscribe to.
 */
using MHUtils;

namespace MHUtils
{

    using UnityEngine;
    using UnityEngine.Events;

    public class ApplicationEvents : MonoBehaviour
    {
        private static ApplicationEvents instance;
        /// <summary>
        /// First access creates a host object and marks it DontDestroyOnLoad, so listeners added
        /// here survive scene loads.
        /// </summary>
        public static ApplicationEvents Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new GameObject("<<ApplicationEvents>>").AddComponent<ApplicationEvents>();
                    DontDestroyOnLoad(instance.gameObject);
                }

                return instance;
            }
        }

        public UnityEvent onPause = new UnityEvent();
        public UnityEvent onFocus = new UnityEvent();
        public UnityEvent onQuit = new UnityEvent();

        #region Events

        private void OnApplicationQuit()
        {
            onQuit?.Invoke();
        }

        /// <summary>
        /// Unity passes true on pause and false on resume, and resume is reported through onFocus.
        /// </summary>
        private void OnApplicationPause(bool pause)
        {
            if (pause)
            {
                onPause?.Invoke();
            }
            else
            {
                onFocus?.Invoke();
            }
        }

        #endregion
    }
}
