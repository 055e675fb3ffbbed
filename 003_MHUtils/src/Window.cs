/*
 * A popup window that a WindowManager shows, animates and closes. The manager links itself with
 * Do_SetWindow, which hides the window behind a raycast blocker. Do_Animate then activates the
 * window and tweens its position, scale and alpha together, releasing the blocker when the tween
 * ends. If the window may be closed manually, it closes through the close button or through a
 * press and release both outside windowRectT. Both ways are ignored for 0.1 s after OnEnable, and
 * both end in do_CloseWindow, which passes the close to the manager.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace MHUtils
{
    public class Window : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        /// <summary>
        /// Unused; close handling uses closeButtonProtectionTime.
        /// </summary>
        private const float doubleClickProtectionTime = 0.1f;
        /// <summary>
        /// Seconds after enabling during which close requests are dropped, so the input that opened
        /// the window can't close it at once.
        /// </summary>
        private const float closeButtonProtectionTime = 0.1f;


        [Header("Window")]
        [SerializeField] private string prefabKey;
        [SerializeField] private bool canBeManuallyClosed;
        [Space]
        [SerializeField] private RectTransform windowRectT;
        [SerializeField] private CanvasGroup canvasGroup;
        [SerializeField] private RectTransform animateRectT;
        [SerializeField] private GameObject raycastBlocker;
        [SerializeField] private MH_Button closeButton;

        protected WindowManager manager;
        private float enableTime;
        private bool isClosing;
        private bool destroyAfterHide;
        private bool isPointerDown;
        /// <summary>
        /// Compares this window's key with a requested key; a null prefabKey on this window throws.
        /// </summary>
        public bool Get_IsMatch(string prefabKey) => this.prefabKey.Equals(prefabKey);


        protected virtual void Awake()
        {
            do_SetCloseButton();
        }

        protected virtual void OnEnable()
        {
            enableTime = Time.time;
        }

        public void Do_SetWindow(WindowManager manager)
        {
            this.manager = manager;
            raycastBlocker.SetActive(true);
            // Starts invisible and blocking input until Do_Animate plays.
            canvasGroup.alpha = 0;
        }

        public virtual void Do_PrepareWindow()
        {
            
        }

        public async Awaitable Do_Animate(float animateTime, EaseType easeType, CalculateType calculateType,
            Vector2 fromPosition, Vector2 toPosition,
            Vector3 fromScale, Vector3 toScale,
            float fromAlpha, float toAlpha)
        {
            gameObject.SetActive(true);
            raycastBlocker.SetActive(true);

            // All three blocks share one duration and easing, so movement, scale and fade finish
            // together.
            await Awaitables.Do_RoutineBlocksLerp(animateTime, easeType, calculateType,
                new Vector2RoutineBlock(v2 => animateRectT.anchoredPosition = v2, fromPosition, toPosition),
                new Vector3RoutineBlock(v3 => animateRectT.localScale = v3, fromScale, toScale),
                new FloatRoutineBlock(f => canvasGroup.alpha = f, fromAlpha, toAlpha));

            // Input reaches the window only after the animation has fully completed.
            raycastBlocker.SetActive(false);
        }

        public void Do_Destroy()
        {
            Destroy(gameObject);
        }

        private void do_SetCloseButton()
        {
            if (closeButton == null)
            {
                return;
            }
        
            closeButton.onButtonPressed.AddListener(on_CloseButton);

            if (canBeManuallyClosed == false)
            {
                // The listener is still added, but on_CloseButton also checks the flag.
                closeButton.gameObject.SetActive(false);
            }
        }

        protected virtual void do_CloseWindow()
        {
            manager.Do_CloseWindow(this);
        }

        protected virtual void on_BeforeShow()
        {
            
        }
        protected virtual void on_BeforeHide()
        {
            
        }

        private void on_CloseButton()
        {
            if (canBeManuallyClosed == false)
            {
                return;
            }

            if (Time.time - enableTime < closeButtonProtectionTime)
            {
                return;
            }
        
            do_CloseWindow();
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            if (canBeManuallyClosed == false)
            {
                return;
            }

            if (Time.time - enableTime < closeButtonProtectionTime)
            {
                return;
            }

            // Presses inside the window's own rect never begin a close; only presses on the
            // surrounding area do.
            if (RectTransformUtility.RectangleContainsScreenPoint(windowRectT, eventData.position))
            {
                return;
            }

            // Records that the press started outside the window, so the matching release can close
            // the window.
            isPointerDown = true;
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            if (isPointerDown == false)
            {
                return;
            }

            // A release inside the window rect does not close the window, and leaves isPointerDown
            // set.
            if (RectTransformUtility.RectangleContainsScreenPoint(windowRectT, eventData.position))
            {
                return;
            }

            isPointerDown = false;
            // Goes through the same checks as the close button, including the protection time.
            on_CloseButton();
        }
    }
}
