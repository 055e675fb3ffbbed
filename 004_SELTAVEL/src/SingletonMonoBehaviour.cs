using MHUtils;
using UnityEngine;

namespace SELTAVEL
{
    /// <summary>
    /// The game's name for MHUtils.Singleton; it shares that class's instance, so both names reach the same object.
    /// </summary>
    public class SingletonMonoBehaviour<T> : Singleton<T> where T : Component { }
}
