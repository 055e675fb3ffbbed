/*
 * Shows an MH_Toggle's state as a sliding fill, with an optional moving handle. The base class
 * sets isSelected and calls the overridden do_SetSelectedState. That method either applies the end
 * value at once or runs a coroutine that feeds eased values into do_LerpSlider. lerpValue
 * remembers the last applied value, so a slide that is interrupted restarts from where it stopped
 * rather than from an end.
 */
using UnityEngine;
using UnityEngine.UI;
using NaughtyAttributes;

namespace MHUtils
{
    public class MH_SliderToggle : MH_Toggle
    {
        [Header("Slider Toggle")]
        [SerializeField] private Image leftMask;
        [SerializeField] private Image rightMask;
        [Space]
        [SerializeField] private bool useHandle;
        [SerializeField, ShowIf("useHandle")] private RectTransform thisRectT;
        [SerializeField, ShowIf("useHandle")] private RectTransform handleRectT;

        [Space]
        [SerializeField] private float slideTime = 0.5f;
        [SerializeField] private EaseType slideEaseType = EaseType.EaseOut;
        [SerializeField] private CalculateType slideCalculateType = CalculateType.Cubic;
        /// <summary>
        /// Last value applied to the masks and handle: 0 is unselected and 1 is selected.
        /// </summary>
        private float lerpValue;
        private Coroutine routine;


        protected override void do_SetSelectedState(bool instant)
        {
            base.do_SetSelectedState(instant);
        
            // Stops a slide still in progress, so two coroutines don't write the masks at once.
            if (routine != null)
            {
                StopCoroutine(routine);
            }
        
            float val = IsSelected ? 1 : 0;
        
            if (instant)
            {
                // The base Awake passes instant as true, so the slider starts in its correct state
                // without animating.
                do_LerpSlider(val);
                return;
            }
        
            routine = StartCoroutine(Coroutines.FloatLerp(do_LerpSlider, lerpValue, val, slideTime, slideEaseType, slideCalculateType));
        }
        private void do_LerpSlider(float l)
        {
            lerpValue = l;
            // The two masks always sum to a fill of 1: at 0.3 the left is 0.3 full and the right
            // is 0.7.
            leftMask.fillAmount = lerpValue;
            rightMask.fillAmount = 1f - lerpValue;

            if (useHandle == false)
            {
                return;
            }

            float editToggleHalf = handleRectT.rect.width * 0.5f;
            float editAreaWidth = thisRectT.rect.width;
            // Keeps the whole handle inside the area. With an area 100 wide, a handle 20 wide and
            // lerpValue 0.5, the result is 10 + 0.5 × 80 = 50.
            float localXOfToggle = Mathf.LerpUnclamped(editToggleHalf, editAreaWidth - editToggleHalf, lerpValue);

            // Subtracts width times pivot: with pivot 0.5, 50 becomes 0, the area's center.
            localXOfToggle -= editAreaWidth * handleRectT.pivot.x;

            handleRectT.anchoredPosition = new Vector2(localXOfToggle, handleRectT.anchoredPosition.y);
        }
    }
}
