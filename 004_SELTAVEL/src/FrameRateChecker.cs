/*
 * Copies Application.targetFrameRate every frame into a field the inspector shows through
 * NaughtyAttributes.
 */
using NaughtyAttributes;
using UnityEngine;

namespace SELTAVEL
{
    public class FrameRateChecker : MonoBehaviour
    {
        [ShowNonSerializedField] private int targetFrameRate;
        private void Update()
        {
            targetFrameRate = Application.targetFrameRate;
        }
    }
}
