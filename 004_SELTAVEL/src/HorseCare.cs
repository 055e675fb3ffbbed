using UnityEngine;

namespace SELTAVEL
{
    /// <summary>
    /// The care part of a horse prefab, reached through Instance_Horse.Care. The care itself
    /// lives in the horse's data (HorseData_Stabled and its HorseCareTimers).
    /// </summary>
    public class HorseCare : MonoBehaviour
    {
    }
}
