/*
 * A horizontal slider made of a rail, a fill image and a handle, holding a normalized value from 0
 * to 1. A pointer down on this object starts a slide. While isDown, Update recomputes the value
 * from the mouse x position every frame until the left button is released; the handle then snaps
 * to the value and onStoppedSliding fires. With smoothSliding off, positions round to
 * valueSegments equal steps. Setting the value from code moves the handle and fill without raising
 * events.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

using NaughtyAttributes;

namespace MHUtils
{
    public class MH_Slider : MonoBehaviour, IPointerDownHandler, IRecyclable
    {
        #region serialized
        [SerializeField] private RectTransform railRectT;
        [SerializeField] private Image fillImage;
        [SerializeField] private MH_SliderButton sliderButton;

        [Space]
        [SerializeField] public bool smoothSliding = true;
        [HideIf("smoothSliding")]
        [SerializeField] public int valueSegments = 4;

        [Space]
        [SerializeField] public UnityEvent<float> onStartedSliding;
        [SerializeField] public UnityEvent<float> onStoppedSliding;
        [SerializeField] public UnityEvent<float> onSlideValue;
        #endregion

        #region state
        /// <summary>
        /// Runtime state that is shown in the inspector but not saved.
        /// </summary>
        [ShowNonSerializedField] private bool isInputEnabled = true;
        [Space]
        [ShowNonSerializedField] private bool isDown;
        [ShowNonSerializedField] private float normalizedValue;
        #endregion

        private void Awake()
        {
            do_SnapToNormalizedValue();
        }

        /// <summary>
        /// The value is not clamped here, and no events fire.
        /// </summary>
        public void Do_SetNormalizedValue(float normalizedValue)
        {
            this.normalizedValue = normalizedValue;

            do_SnapToNormalizedValue();
        }

        /// <summary>
        /// Disabling in the middle of a drag ends it and raises onStoppedSliding.
        /// </summary>
        public void Do_SetInputEnabled(bool isEnabled)
        {
            if (isInputEnabled == isEnabled)
                return;

            this.isInputEnabled = isEnabled;

            if (isDown)
                do_SetIsUp();
        }

        /// <summary>
        /// Same as OnPointerDown but without the extra snap. The value and onSlideValue still
        /// update through do_CalculateNormalizedValue.
        /// </summary>
        public void On_SliderDown(PointerEventData eventData)
        {
            if (!isInputEnabled)
                return;

            isDown = true;

            do_CalculateNormalizedValue();
            onStartedSliding?.Invoke(normalizedValue);
        }

        #region event Interfaces
        /// <summary>
        /// The extra snap after calculating places the handle without the stepped animation flag.
        /// </summary>
        public void OnPointerDown(PointerEventData eventData)
        {
            if (!isInputEnabled)
                return;

            isDown = true;

            do_CalculateNormalizedValue();
            do_SnapToNormalizedValue();
            onStartedSliding?.Invoke(normalizedValue);
        }
        #endregion

        /// <summary>
        /// Clears only the listeners; isDown and the value are kept.
        /// </summary>
        public void Recycle()
        {
            onStartedSliding.RemoveAllListeners();
            onStoppedSliding.RemoveAllListeners();
            onSlideValue.RemoveAllListeners();
        }

        /// <summary>
        /// Reads Input.mousePosition rather than the event position. It is projected onto the rail,
        /// shifted by width * pivot to measure from the left edge, and clamped to the rail. Stepped
        /// example: width 400 with 4 segments gives steps of 100, so 260 rounds to 300, a value of
        /// 0.75. onSlideValue fires on every call, including unchanged frames.
        /// </summary>
        private void do_CalculateNormalizedValue()
        {
            RectTransformUtility.ScreenPointToLocalPointInRectangle(railRectT, Input.mousePosition, null, out Vector2 localPosition);
            float width = railRectT.rect.width;

            float currentSliderX = localPosition.x + (width * railRectT.pivot.x);
            currentSliderX = Mathf.Clamp(currentSliderX, 0, width);

            if (!smoothSliding)
            {
                float stepWidth = width / valueSegments;
                currentSliderX = Mathf.Round(currentSliderX / stepWidth) * stepWidth;
            }

            normalizedValue = currentSliderX / width;

            sliderButton.Do_SetPosition(width, currentSliderX, !smoothSliding);
            fillImage.fillAmount = normalizedValue;
            onSlideValue?.Invoke(normalizedValue);
        }

        /// <summary>
        /// Positions the handle and fill from the stored value without raising events.
        /// </summary>
        private void do_SnapToNormalizedValue()
        {
            float width = railRectT.rect.width;
            float currentSliderX = normalizedValue * width;

            sliderButton.Do_SetPosition(width, currentSliderX, false);
            fillImage.fillAmount = normalizedValue;
        }

        /// <summary>
        /// Snaps the handle to the final value and shows it unpressed before telling listeners the
        /// slide stopped.
        /// </summary>
        private void do_SetIsUp()
        {
            isDown = false;

            do_SnapToNormalizedValue();
            sliderButton.Do_ShowUnpressed();

            onStoppedSliding?.Invoke(normalizedValue);
        }

        /// <summary>
        /// Polls GetMouseButtonUp, so releasing anywhere on screen ends the slide, not just over
        /// the slider.
        /// </summary>
        private void Update()
        {
            if (!isDown)
                return;

            if (Input.GetMouseButtonUp(0))
            {
                do_SetIsUp();
                return;
            }

            do_CalculateNormalizedValue();
        }
    }
}
