using System.Collections.Generic;
using UnityEngine;

namespace MHUtils
{
    /// <summary>
    /// Keeps a static list of the live instances of T: an instance is listed when enabled and
    /// unlisted when destroyed, and when disabled unless trackDisabledInstances says to keep it.
    /// Do_SetIgnoreTrackInstances keeps one instance out of the list.
    /// </summary>
    public abstract class TrackInstances<T> : MonoBehaviour where T : TrackInstances<T>
    {
        protected static readonly List<T> _instanceList = new List<T>();

        private bool ignoreTrackInstances;

        protected virtual bool trackDisabledInstances => false;

        public static int Get_InstanceCount() => _instanceList.Count;
        public static T Get_Instance(int index) => _instanceList[index];
        public static T Get_RandomInstance() => _instanceList.Count == 0 ? null : _instanceList[Random.Range(0, _instanceList.Count)];

        public void Do_SetIgnoreTrackInstances(bool ignore)
        {
            ignoreTrackInstances = ignore;
            if(ignore)
                _instanceList.Remove((T)this);
            else if(isActiveAndEnabled)
                do_Track();
        }

        protected virtual void OnEnable()
        {
            if(!ignoreTrackInstances)
                do_Track();
        }

        protected virtual void OnDisable()
        {
            if(!trackDisabledInstances)
                _instanceList.Remove((T)this);
        }

        protected virtual void OnDestroy()
        {
            _instanceList.Remove((T)this);
        }

        private void do_Track()
        {
            if(!_instanceList.Contains((T)this))
                _instanceList.Add((T)this);
        }
    }
}
