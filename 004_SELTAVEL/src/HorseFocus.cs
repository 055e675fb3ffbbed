/*
 * Shows a focus panel for one selected horse. Do_SetFocus fills in the schedule times and care
 * buttons, shows the bring-inside button only when the horse is outside, and pans the camera to
 * it. Once the camera arrives, its position is recorded, and moving 0.5 units or more from that
 * spot closes the panel, as does any new window. Minute steps refresh the care buttons. Pressing
 * the focused horse again only replays its mood.
 */
using UnityEngine;
using UnityEngine.Events;
using TMPro;
using MHUtils;

namespace SELTAVEL
{
    public class HorseFocus : SpecialUI<HorseFocus>
    {
        // Settings
        [SerializeField] GameObject focusUI;

        [SerializeField] MH_Button infoButton;
        [SerializeField] MH_Button closeButton;
        [SerializeField] MH_Button moveButton;
        [SerializeField] MH_Button bringInsideButton;
        [SerializeField] SimpleLayout buttonLayout;

        [SerializeField] TextMeshProUGUI scheduledPaddockTimeText;
        [SerializeField] TextMeshProUGUI scheduledRideTimeText;

        [Space, SerializeField] HorseFocus_Button[] careButtons;

        Instance_Horse activeHorse;
        Vector2 cameraStartPosition;
        /// <summary>
        /// Stays false until the camera reaches the horse, so the pan itself is not taken as the
        /// player moving away.
        /// </summary>
        bool checkCameraPosition;

        /// <summary>
        /// Follows focusUI, not this component's GameObject; closing hides only focusUI.
        /// </summary>
        public bool isActive { get { return focusUI.activeSelf; } }

        // Awake and Start
        protected override void Awake()
        {
            base.Awake();

            infoButton.onButtonPressed.AddListener(on_InfoButton);
            closeButton.onButtonPressed.AddListener(Do_CloseUI);
            moveButton.onButtonPressed.AddListener(on_MoveButton);
            bringInsideButton.onButtonPressed.AddListener(on_BringInsideButton);
        }

        // Distance check to close camera follow
        void OnEnable()
        {
            WindowManager.onWindowAdded.AddListener(on_WindowAdded);
            CameraControls.onPositionChange.AddListener(on_CameraMoved);
            TimeManager.onNewMinuteStep.AddListener(on_MinuteStep);
        }
        void OnDisable()
        {
            WindowManager.onWindowAdded.RemoveListener(on_WindowAdded);
            CameraControls.onPositionChange.RemoveListener(on_CameraMoved);
            TimeManager.onNewMinuteStep.RemoveListener(on_MinuteStep);
        }

        void Start()
        {
            // Hides the panel at startup; Do_CloseUI returns early if it is already hidden.
            Do_CloseUI();
        }

        // Public Functions
        public void Do_SetFocus(Instance_Horse horse)
        {
            activeHorse = horse;
            focusUI.SetActive(true);

            do_SetTimeText();
            foreach (HorseFocus_Button button in careButtons)
                button.Do_SetButton(horse);

            bringInsideButton.gameObject.SetActive(horse.Get_IsOutside(out _));
            // Rebuilt after bringInsideButton is toggled so the remaining buttons are laid out
            // again.
            buttonLayout.BuildLayout();

            // Camera work
            checkCameraPosition = false;
            CameraControls.Instance.Do_LookAtTransform(activeHorse.transform, 0.9f, reachedTransformCallback: () =>
            {
                checkCameraPosition = true;
                // Sets the reference point for on_CameraMoved.
                cameraStartPosition = CameraControls.Instance.Get_CameraPosition();
            });

            do_ShowMood();
        }

        /// <summary>
        /// The early return makes repeated calls harmless, for example from Start and
        /// on_WindowAdded.
        /// </summary>
        public override void Do_CloseUI()
        {
            if (!isActive)
                return;

            focusUI.SetActive(false);
            activeHorse = null;
            checkCameraPosition = false;
        }

        // Focus on the horse's data when pressed
        public void On_HorsePressed(Instance_Horse horse)
        {
            // A hidden panel or a different horse gets a full focus; the same horse while open
            // only shows its mood.
            if(!isActive || activeHorse != horse)
            {
                Do_SetFocus(horse);
                return;
            }

            do_ShowMood();
        }

        // Helpers
        void do_SetTimeText()
        {
            HorseData_Stabled data = activeHorse.Get_HorseData();

            GameTime paddockTime = data.Get_ScheduledPaddockTime();
            // A null time is shown as "-".
            scheduledPaddockTimeText.text = !paddockTime.Get_IsNull() ? paddockTime.Get_StringClockStyle() : "-";

            GameTime rideTime = data.Get_NextScheduledRideTime();
            scheduledRideTimeText.text = !rideTime.Get_IsNull() ? rideTime.Get_StringClockStyle() : "-";
        }

        // Show Mood
        void do_ShowMood()
        {
            activeHorse.Animator.Do_HeadShake();
            activeHorse.Emoji.Do_ShowEmoji();
        }

        // Events
        void on_WindowAdded()
        {
            if (!isActive)
                return;

            Do_CloseUI();
        }
        void on_CameraMoved(Vector2 position)
        {
            if (!checkCameraPosition)
                return;
            // Closes once the camera is at least 0.5 from where it settled; for example, moving
            // from (0,0) to (0.3,0.4) gives a distance of exactly 0.5, which closes the panel.
            if (Vector2.Distance(position, cameraStartPosition) < 0.5f)
                return;

            Do_CloseUI();
        }

        void on_InfoButton()
        {
            // Held in a local because on_WindowAdded closes the panel and nulls activeHorse if
            // adding the window raises onWindowAdded first.
            Instance_Horse horse = activeHorse;
            WindowManager.Instance.Do_AddWindow<Window_Horse>().Do_SetWindow(horse);
        }

        void on_MoveButton()
        {
            // For a horse already outside, Move acts as bring-inside instead of placing it in a
            // paddock.
            if(activeHorse.Get_IsOutside(out _))
            {
                on_BringInsideButton();
                return;
            }

            HorsePlacer.Instance.Do_MoveHorseToPaddock(activeHorse, null, null);
            Do_CloseUI();
        }
        void on_BringInsideButton()
        {
            activeHorse.Do_BringInside();
            Do_CloseUI();
        }

        void on_MinuteStep()
        {
            // Each button re-reads its timer state and updates its phase and time text.
            foreach (HorseFocus_Button button in careButtons)
                button.On_MinuteStep();
        }
    }
}
