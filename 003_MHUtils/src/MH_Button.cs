/*
 * A UI button that squashes a RectTransform and darkens a Graphic while pressed, and raises
 * onButtonPressed when the pointer is released on it. The pressed and disabled colors are derived
 * from a default color, which is captured from the graphic once or set explicitly. Pointer down,
 * exit and up toggle isDown and start a scale coroutine and a color coroutine, each replacing its
 * previous run. Recycle resets the visuals and clears listeners so a pooled instance can be
 * reused.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.EventSystems;

using NaughtyAttributes;

namespace MHUtils
{
    public class MH_Button : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler, IRecyclable
    {
        #region serialized
        [Header("Consider using MH_ButtonColored instead")]

        [Header("OBDEZA Button")]
        [SerializeField] protected RectTransform animateAnchor;
        /// <summary>
        /// Optional. If it is null, no color is captured and Do_SetInputEnabled stops before
        /// recoloring.
        /// </summary>
        [SerializeField] protected Graphic buttonGraphic;
        [SerializeField] protected bool useCustomDisabledColor;
        [ShowIf("useCustomDisabledColor")]
        [SerializeField] protected Color customDisabledColor;

        [Space]
        [SerializeField] public UnityEvent onButtonPressed;
        #endregion

        #region state
        protected bool isInputEnabled = true;
        /// <summary>
        /// Latch so the default color is read from the graphic only once. Do_SetDefaultColor also
        /// sets it, so a later do_SetColor cannot overwrite an explicit color.
        /// </summary>
        protected bool hasSetColor = false;
        protected bool isDown;

        protected Color defaultColor;
        protected Color downColor;
        protected Color disabledColor;
        /// <summary>
        /// Last pressed blend: 0 is the default color and 1 the down color. It is reapplied when
        /// the default color changes.
        /// </summary>
        protected float colorLerpValue;

        protected Coroutine scaleRoutine;
        protected Coroutine colorRoutine;

        /// <summary>
        /// Found lazily on this GameObject. Turning off its raycastTarget is what stops pointer
        /// events reaching a disabled button.
        /// </summary>
        protected Graphic raycastGraphic;
        #endregion

        protected virtual void Awake()
        {
            do_SetColor();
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
        /// Calls do_SetColor first so the derived colors exist even before Awake. With showDisabled
        /// false, a disabled button keeps whatever color it currently shows.
        /// </summary>
        public virtual void Do_SetInputEnabled(bool isInputEnabled, bool showDisabled = true)
        {
            do_SetColor();

            if (raycastGraphic == null)
                raycastGraphic = GetComponent<Graphic>();

            this.isInputEnabled = isInputEnabled;
            raycastGraphic.raycastTarget = isInputEnabled;

            if (buttonGraphic == null)
                return;

            if (isInputEnabled)
            {
                buttonGraphic.color = defaultColor;
            }
            else if (showDisabled)
            {
                if (!useCustomDisabledColor)
                    buttonGraphic.color = disabledColor;
                else
                    buttonGraphic.color = customDisabledColor;
            }
        }

        /// <summary>
        /// Switches to the custom disabled color from now on. It is applied at once only if input
        /// is already disabled.
        /// </summary>
        public virtual void Do_SetDisabledColor(Color disabledColor)
        {
            this.customDisabledColor = disabledColor;
            useCustomDisabledColor = true;

            if (isInputEnabled)
                return;

            buttonGraphic.color = disabledColor;
        }

        /// <summary>
        /// Recomputes the derived colors. When enabled it reapplies the current pressed blend, and
        /// when disabled it shows the new derived disabled color unless a custom one is in use.
        /// </summary>
        public virtual void Do_SetDefaultColor(Color defaultColor)
        {
            this.hasSetColor = true;
            this.defaultColor = defaultColor;
            do_CalculateColors();

            if (isInputEnabled)
            {
                do_ColorLerp(colorLerpValue);
            }
            else if (!useCustomDisabledColor)
            {
                buttonGraphic.color = disabledColor;
            }
        }

        /// <summary>
        /// Also runs from OnDisable, so a button hidden mid-press comes back unpressed at full
        /// scale and in its default color.
        /// </summary>
        public virtual void Do_ResetButton()
        {
            this.isDown = false;

            if (animateAnchor)
                animateAnchor.localScale = Vector3.one;

            if (buttonGraphic && hasSetColor)
                buttonGraphic.color = defaultColor;
        }

        public virtual void Do_RemoveAllListeners()
        {
            onButtonPressed.RemoveAllListeners();
        }

        public virtual void Recycle()
        {
            Do_ResetButton();
            onButtonPressed.RemoveAllListeners();
        }

        protected virtual void do_SetColor()
        {
            if (hasSetColor)
                return;

            if (buttonGraphic == null)
                return;

            hasSetColor = true;
            defaultColor = buttonGraphic.color;

            do_CalculateColors();
        }

        /// <summary>
        /// The pressed color is the default times 0.9 with alpha forced to 1, so (1, 0.5, 0.2)
        /// becomes (0.9, 0.45, 0.18). The disabled color halves the saturation and raises the
        /// brightness by 30%, clamped to 1.
        /// </summary>
        protected virtual void do_CalculateColors()
        {
            downColor = defaultColor * 0.9f;
            downColor.a = 1f;

            Color.RGBToHSV(defaultColor, out float h, out float s, out float v);
            disabledColor = Color.HSVToRGB(h, s * 0.5f, Mathf.Clamp01(v * 1.3f));
        }

        protected virtual void do_PlayScaleRoutine(Vector3 scale, float time, System.Action onComplete)
        {
            if (scaleRoutine != null)
                StopCoroutine(scaleRoutine);

            scaleRoutine = StartCoroutine(Coroutines.LocalScaleLerp(animateAnchor, scale, time, EaseType.EaseInOut, CalculateType.Cubic, onComplete));
        }

        /// <summary>
        /// Always runs between the end values over 0.2 s, 0 to 1 toward down and 1 to 0 back. A
        /// reversal mid-animation therefore restarts from an end value.
        /// </summary>
        protected virtual void do_PlayColorRoutine(bool toDown)
        {
            if (colorRoutine != null)
                StopCoroutine(colorRoutine);

            colorRoutine = StartCoroutine(Coroutines.FloatLerp(do_ColorLerp, toDown ? 0f : 1f, toDown ? 1f : 0f, 0.2f, EaseType.EaseInOut, CalculateType.Cubic, null));
        }

        /// <summary>
        /// The value is recorded even while disabled so Do_SetDefaultColor can reapply it later.
        /// Tinting happens only while input is enabled.
        /// </summary>
        protected virtual void do_ColorLerp(float lerpValue)
        {
            colorLerpValue = lerpValue;

            if (!isInputEnabled)
                return;

            buttonGraphic.color = Color.Lerp(defaultColor, downColor, lerpValue);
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

        #region event interfaces
        public virtual void OnPointerDown(PointerEventData eventData)
        {
            // Ignores a second pointer down while already pressed.
            if (isDown)
                return;
            
            isDown = true;

            do_PlayScaleRoutine(new Vector3(0.95f, 0.9f, 1f), 0.15f, on_AfterPointerDown);
            do_PlayColorRoutine(true);
        }

        /// <summary>
        /// Cancels a press when the pointer leaves: it restores the scale and color without firing
        /// the event.
        /// </summary>
        public virtual void OnPointerExit(PointerEventData eventData)
        {
            if (!isDown)
                return;

            isDown = false;

            do_PlayScaleRoutine(Vector3.one, 0.2f, on_AfterPointerExit);
            do_PlayColorRoutine(false);
        }

        /// <summary>
        /// If the left mouse button still reads as held, the release is treated as an exit and no
        /// press fires. Otherwise the button overshoots for 0.05 s, settles back to full scale over
        /// 0.15 s, and onButtonPressed fires at once rather than after the animation.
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

            do_PlayScaleRoutine(new Vector3(1.05f, 1.15f, 1f), 0.05f, () => { do_PlayScaleRoutine(Vector3.one, 0.15f, on_AfterPointerUp); } );
            do_PlayColorRoutine(false);

            on_ButtonPressed();
        }
        #endregion
    }
}
