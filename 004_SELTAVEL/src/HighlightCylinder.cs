/*
 * Pulses a highlight while enabled. A coroutine started through Coroutines on enable and stopped
 * on disable reads RhythmManager.BounceCount each frame. It stretches the renderer's Y scale
 * between 0.5 and 1 and fades its alpha between 0.3 and 0.8, keeping the material's RGB.
 */
using MHUtils;
using System.Collections;
using UnityEngine;

namespace SELTAVEL
{
    public class HighlightCylinder : MonoBehaviour
    {
        [SerializeField] new Renderer renderer = null;
        [SerializeField] Color color = new Color();

        Coroutine animationRoutine;

        //------------------------------------------------------------------
        private void OnEnable()
        {
            animationRoutine = Coroutines.PlayCoroutine(routine_Animation());
        }

        private void OnDisable()
        {
            if (animationRoutine != null)
            {
                Coroutines.StopCoroutine(animationRoutine);
            }
        }

        //------------------------------------------------------------------
        // IEnumerator
        //------------------------------------------------------------------
        IEnumerator routine_Animation()
        {
            // Base RGB and X/Z scale are read when each run starts. At a count of 0.5 the routine
            // sets Y scale 0.75 and alpha 0.55.
            Color color = renderer.material.color;
            Transform transform = renderer.transform;
            Vector3 startScale = new Vector3(transform.localScale.x, 0.5f, transform.localScale.z);
            Vector3 endScale = new Vector3(startScale.x, 1f, startScale.z);
            Color startColor = new Color(color.r, color.g, color.b, 0.3f);
            Color endColor = new Color(color.r, color.g, color.b, 0.8f);

            while (true)
            {
                float bounceCount = RhythmManager.BounceCount;
                transform.localScale = Vector3.Lerp(startScale, endScale, bounceCount);
                renderer.material.color = Color.Lerp(startColor, endColor, bounceCount);
                yield return null;
            }
        }
    }
}
