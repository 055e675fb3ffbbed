/*
 * Moves and animates the draggable handle of an MH_Slider. The slider places the handle with
 * Do_SetPosition and calls Do_ShowPressed or Do_ShowUnpressed for feedback. A press on the handle
 * itself is passed back to the slider, so grabbing the handle starts the same drag as pressing the
 * rail.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace MHUtils
{
    public class MH_SliderButton : MonoBehaviour, IPointerDownHandler
    {
        [SerializeField] private MH_Slider slider;
        [SerializeField] private RectTransform thisRectT;
        [SerializeField] private RectTransform animRectT;

        /// <summary>
        /// Holds the running scale animation, so a new press or release can stop it before starting
        /// its own.
        /// </summary>
        private Coroutine routine;


        public void Do_SetPosition(float railWidth, float localX, bool smoothStep)
        {
            // Shifts the rail-relative x by the pivot offset. For example, a rail 200 wide with
            // pivot 0.5 and localX 150 gives 50.
            localX -= railWidth * thisRectT.pivot.x;
        
            if (smoothStep)
            {
                // SmoothStep clamps its t to 0..1, so any frame of 0.01 s or longer gives t of 1
                // and lands exactly on the target.
                localX = Mathf.SmoothStep(thisRectT.anchoredPosition.x, localX, Time.deltaTime * 100f);
            }
        
            thisRectT.anchoredPosition = new Vector2(localX, 0f);
        }

        public void Do_ShowPressed()
        {
            if (routine != null)
            {
                StopCoroutine(routine);
            }
        
            // Shrinks the animated child to 0.9 over 0.3 s; thisRectT keeps its size, so layout is
            // unaffected.
            routine = StartCoroutine(Coroutines.LocalScaleLerp(animRectT, new Vector3(0.9f, 0.9f, 1f), 0.3f, EaseType.EaseOut, CalculateType.Cubic));
        }
        public void Do_ShowUnpressed()
        {
            if (routine != null)
            {
                StopCoroutine(routine);
            }
        
            routine = StartCoroutine(Coroutines.LocalScaleLerp(animRectT, Vector3.one, 0.3f, EaseType.EaseOut, CalculateType.Cubic));
        }
        public void OnPointerDown(PointerEventData eventData)
        {
            slider.On_SliderDown(eventData);
        }
    }
}
