/*
 * Places a marker arrow in the world and animates it while enabled. Three transforms split the
 * work: heightTransform holds the raised offset, baseScaleTransform the size, and animateTransform
 * the per-frame spin, bob and shrink. The coroutine's writes therefore never overwrite the
 * setters. Spin follows RhythmManager.FourCount and bob follows an eased BounceCount.
 */
using MHUtils;
using System.Collections;
using UnityEngine;

namespace SELTAVEL
{
    public class WorldArrow : MonoBehaviour
    {
        const float moveHeight = 0.5f;
        const float moveTime = 2f;

        [SerializeField] Transform animateTransform = null;
        [SerializeField] Transform baseScaleTransform = null;
        [SerializeField] Transform heightTransform = null;

        //------------------------------------------------------------------
        private void OnEnable()
        {
            // Started on this component, so the loop ends when the GameObject deactivates and a
            // new one starts on each enable.
            StartCoroutine(routine_Animation());
        }

        public void Do_SetWorldPosition(Vector3 worldPosition)
        {
            // Dropping y places the arrow on the ground plane whatever height the input had.
            worldPosition.y = 0f;
            transform.position = worldPosition;
        }

        public void Do_SetGridPosition(Vector2Int gridPosition)
        {
            transform.position = Singleton<GridManager>.Instance.Get_GridPositionToWorldPosition(gridPosition, true);
        }

        public void Do_SetArrowHeight(float height)
        {
            heightTransform.localPosition = new Vector3(heightTransform.localPosition.x, height, heightTransform.localPosition.z);
        }

        public void Do_SetBaseScale(float scale)
        {
            baseScaleTransform.localScale = new Vector3(scale, scale, scale);
        }

        //------------------------------------------------------------------
        // IEnumerator
        //------------------------------------------------------------------
        IEnumerator routine_Animation()
        {
            Vector3 positionA = Vector3.zero;
            Vector3 positionB = new Vector3(0f, moveHeight, 0f);
            Vector3 rotationA = Vector3.zero;
            Vector3 rotationB = new Vector3(0f, 360f, 0f);
            Vector3 scaleA = Vector3.one;
            Vector3 scaleB = new Vector3(0.8f, 0.8f, 0.8f);

            while (true)
            {
                // FourCount scaled by 0.25 maps onto one turn, so a count of 2 gives 180 degrees;
                // Lerp clamps counts past 4 to a full turn.
                animateTransform.localEulerAngles = Vector3.Lerp(rotationA, rotationB, RhythmManager.FourCount * 0.25f);
                float bounce = FrankMath.easeInOutCubic(RhythmManager.BounceCount);
                // As the bounce rises the arrow lifts up to 0.5 units and shrinks to 0.8 scale.
                animateTransform.localPosition = Vector3.Lerp(positionA, positionB, bounce);
                animateTransform.localScale = Vector3.Lerp(scaleA, scaleB, bounce);
                yield return null;
            }
        }
    }
}
