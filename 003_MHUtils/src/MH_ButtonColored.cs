/*
 * A press-animated UI button whose colors come from a ButtonColors value applied to four groups of
 * graphics. Every state change, whether reset, enable toggle, palette swap or each color lerp
 * step, calls do_ApplyColors. The look is therefore rebuilt each time from the enabled flags and
 * one pressedLerp value in 0..1. Scale animations chain through small helpers, so a release plays
 * overshoot then settle, and each chain ends in an overridable hook. Editor buttons apply the
 * default, pressed or disabled set directly for previewing.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.EventSystems;

using NaughtyAttributes;

namespace MHUtils
{
    public class MH_ButtonColored : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler, IRecyclable
    {
        #region serialized
        [Header("OBDEZA Button")]
        [SerializeField] protected RectTransform animateAnchor;

        [Space]
        [SerializeField] protected Graphic[] contentGraphics;
        [SerializeField] protected Graphic[] highlightGraphics;
        [SerializeField] protected Graphic[] baseGraphics;
        [SerializeField] protected Graphic[] shadowGraphics;

        [SerializeField] protected ButtonColors buttonColors;

        /// <summary>
        /// The animation settings are hidden in the inspector because hide() returns true. Their
        /// values are the field defaults unless serialized data stores others.
        /// </summary>
        [HideIf("hide")]
        [SerializeField] protected Vector3 scaleAnimateDown = new Vector3(0.95f, 0.9f, 1f);
        [HideIf("hide")]
        [SerializeField] protected float scaleAnimateDownTime = 0.15f;

        [HideIf("hide")]
        [SerializeField] protected Vector3 scaleAnimateUp = new Vector3(1.05f, 1.15f, 1f);
        [HideIf("hide")]
        [SerializeField] protected float scaleAnimateUpTime = 0.05f;

        [HideIf("hide")]
        [SerializeField] protected Vector3 scaleAnimateReset = Vector3.one;
        [HideIf("hide")]
        [SerializeField] protected float scaleAnimateResetTime = 0.15f;

        [HideIf("hide")]
        [SerializeField] protected float colorAnimateTime;
        [HideIf("hide")]
        [SerializeField] protected EaseType colorAnimateEaseType;
        [HideIf("hide")]
        [SerializeField] protected CalculateType colorAnimateCalcType;

        [Space]
        [SerializeField] public UnityEvent onButtonPressed;
        #endregion

        #region state
        protected bool isInputEnabled = true;
        /// <summary>
        /// Set by Do_SetInputEnabled; when false, a disabled button keeps the enabled look.
        /// </summary>
        protected bool showInputDisabled = true;
        protected bool isDown;

        /// <summary>
        /// Current pressed blend: 0 released, 1 pressed. Color lerps start from this value, so
        /// reversing mid-press continues smoothly.
        /// </summary>
        protected float pressedLerp;

        protected Coroutine scaleRoutine;
        protected Coroutine colorRoutine;

        protected Graphic raycastGraphic;
        #endregion

        /// <summary>
        /// Starts unpressed at full scale with the colors applied.
        /// </summary>
        protected virtual void Awake()
        {
            Do_ResetButton();
        }

        private void OnDisable()
        {
            Do_ResetButton();
        }

        public bool Get_IsInputEnabled()
        {
            return isInputEnabled;
        }

        /// <summary>
        /// Both flags are stored before the colors are reapplied. The raycast Graphic must exist on
        /// this GameObject.
        /// </summary>
        public virtual void Do_SetInputEnabled(bool isInputEnabled, bool showDisabled = true)
        {
            if (raycastGraphic == null)
                raycastGraphic = GetComponent<Graphic>();

            this.isInputEnabled = isInputEnabled;
            this.showInputDisabled = showDisabled;
            raycastGraphic.raycastTarget = isInputEnabled;

            do_ApplyColors();
        }

        /// <summary>
        /// Swaps the palette and shows it immediately at the current press state.
        /// </summary>
        public virtual void Do_SetButtonColors(ButtonColors buttonColors)
        {
            this.buttonColors = buttonColors;
            do_ApplyColors();
        }

        public virtual void Do_ResetButton()
        {
            this.isDown = false;
            this.pressedLerp = 0f;

            if (animateAnchor)
                animateAnchor.localScale = Vector3.one;

            do_ApplyColors();
        }

        public virtual void Do_RemoveAllListeners()
        {
            onButtonPressed.RemoveAllListeners();
        }

        public virtual void Recycle()
        {
            Do_ResetButton();
            Do_RemoveAllListeners();
        }

        protected virtual void do_ApplyColors()
        {
            // Last argument false only when input is off and disabled display is wanted.
            buttonColors.Do_ApplyColors(contentGraphics, highlightGraphics, baseGraphics, shadowGraphics,
                pressedLerp, isInputEnabled || !showInputDisabled);
        }

        /// <summary>
        /// Scale chains: down ends in on_AfterPointerDown; up overshoots, then do_PlayScalBackDown
        /// settles and ends in on_AfterPointerUp; reset ends in on_AfterPointerExit.
        /// </summary>
        protected void do_PlayScaleDown()
        {
            do_PlayScaleRoutine(scaleAnimateDown, scaleAnimateDownTime, on_AfterPointerDown);
        }

        protected void do_PlayScaleUp()
        {
            do_PlayScaleRoutine(scaleAnimateUp, scaleAnimateUpTime, do_PlayScalBackDown);
        }

        protected void do_PlayScalBackDown()
        {
            do_PlayScaleRoutine(scaleAnimateReset, scaleAnimateResetTime, on_AfterPointerUp);
        }

        protected void do_PlayScaleReset()
        {
            do_PlayScaleRoutine(scaleAnimateReset, scaleAnimateResetTime, on_AfterPointerExit);
        }

        /// <summary>
        /// The previous run is stopped before the null check. Without an anchor, a running
        /// animation is still cancelled, but no callback or hook runs.
        /// </summary>
        protected virtual void do_PlayScaleRoutine(Vector3 scale, float time, System.Action onComplete)
        {
            if (scaleRoutine != null)
                StopCoroutine(scaleRoutine);

            if (animateAnchor == null)
                return;

            scaleRoutine = StartCoroutine(Coroutines.LocalScaleLerp(animateAnchor, scale, time, EaseType.EaseInOut, CalculateType.Cubic, onComplete));
        }

        /// <summary>
        /// Lerps pressedLerp from its current value to the target using the serialized time and
        /// easing. Each step recolors through on_ColorLerp.
        /// </summary>
        protected virtual void do_PlayColorRoutine(float toPressedState)
        {
            if (colorRoutine != null)
                StopCoroutine(colorRoutine);

            colorRoutine = StartCoroutine(Coroutines.FloatLerp(on_ColorLerp, pressedLerp, toPressedState, colorAnimateTime, colorAnimateEaseType, colorAnimateCalcType, null));
        }

        protected virtual void on_ColorLerp(float lerpValue)
        {
            pressedLerp = lerpValue;

            do_ApplyColors();
        }

        protected virtual void on_ButtonPressed()
        {
            onButtonPressed?.Invoke();
        }

        #region virtual functions
        protected virtual void on_AfterPointerDown()
        {

        }

        protected virtual void on_AfterPointerExit()
        {

        }

        protected virtual void on_AfterPointerUp()
        {

        }
        #endregion

        #region editor
        private bool hide()
        {
            return true;
        }

        #region event interfaces
        /// <summary>
        /// A second pointer down while already pressed is ignored.
        /// </summary>
        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (isDown)
                return;

            isDown = true;

            do_PlayScaleDown();
            do_PlayColorRoutine(1f);
        }

        /// <summary>
        /// Cancels a press when the pointer leaves: it resets the scale and fades back to unpressed
        /// without firing the event.
        /// </summary>
        public virtual void OnPointerExit(PointerEventData eventData)
        {
            if (!isDown)
                return;

            isDown = false;

            do_PlayScaleReset();
            do_PlayColorRoutine(0f);
        }

        /// <summary>
        /// If the left mouse button still reads as held, the release counts as an exit. Otherwise
        /// onButtonPressed fires straight away, while the scale and color animations are still
        /// running.
        /// </summary>
        public virtual void OnPointerUp(PointerEventData eventData)
        {
            if (!isDown)
                return;

            if (Input.GetMouseButton(0))
            {
                OnPointerExit(eventData);
                return;
            }

            isDown = false;

            do_PlayScaleUp();
            do_PlayColorRoutine(0f);

            on_ButtonPressed();
        }
        #endregion
        #endregion

        /// <summary>
        /// Preview helpers apply a whole set directly without changing pressedLerp, so the next
        /// do_ApplyColors replaces what they show.
        /// </summary>
        [Button("Set default colors")]
        protected void do_SetDefaultColors()
        {
            do_SetColors(buttonColors.defaultSet);
        }

        [Button("Set pressed colors")]
        protected void do_SetPressedColors()
        {
            do_SetColors(buttonColors.pressedSet);
        }

        [Button("Set disabled colors")]
        protected void do_SetDisabledColors()
        {
            do_SetColors(buttonColors.disabledSet);
        }

        private void do_SetColors(ButtonColorsSet set)
        {
            set.Do_ApplyColors(contentGraphics, highlightGraphics, baseGraphics, shadowGraphics);
        }
    }
}
