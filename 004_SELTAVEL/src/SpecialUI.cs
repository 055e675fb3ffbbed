/*
 * Abstract singleton base for special UI panels; each one must provide Do_CloseUI.
 */
using UnityEngine;
using MHUtils;

namespace SELTAVEL
{
    public abstract class SpecialUI<T> : Singleton<T> where T : MonoBehaviour
    {
        public abstract void Do_CloseUI();
    }
}
