/*
 * Runs a modal color picker. Do_PickColor stores the start color, default color and callbacks,
 * shows the panel, pauses time, disables character colliders and hijacks input on every tracked
 * GridObject, so clicking a building samples its color and other objects do nothing. Sliders,
 * palette buttons, the eraser and building samples all write currentColor and then push it to the
 * swatch and to onPreview. Cancel reports the start color and Done reports currentColor; both
 * first call do_SetPickingMode(false), which returns the hijacks and tokens taken on opening.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using MHUtils;

namespace SELTAVEL
{
    public class ColorPicker : SpecialUI<ColorPicker>
    {
        // Settings
        [SerializeField] MH_Button cancelButton;
        [SerializeField] MH_Button doneButton;

        /// <summary>
        /// Button i selects paletteColors[i], so paletteColors needs at least as many entries as
        /// there are buttons.
        /// </summary>
        [SerializeField] MH_Button[] paletteButtons;
        [SerializeField] Color[] paletteColors;
        [SerializeField] MH_Button eraserButton;

        [SerializeField] Slider redSlider;
        [SerializeField] Slider greenSlider;
        [SerializeField] Slider blueSlider;
        [SerializeField] Image colorDisplay;

        /// <summary>
        /// Holds one hijack per tracked GridObject while picking; do_SetPickingMode returns and
        /// clears them on every call.
        /// </summary>
        List<HijackObject> colorHijacks = new List<HijackObject>();
        ActionTokenGroup disableCharacterCollidersToken = new ActionTokenGroup();
        System.Action<Color> onPicked;
        System.Action<Color> onPreview;
        ActionToken pauseTimeToken;
        ActionToken disableInputToken;
        /// <summary>
        /// Pending coroutine that returns disableInputToken 0.5 s after the last slider change.
        /// </summary>
        Coroutine enableInputRoutine;

        /// <summary>
        /// startColor is what Cancel reports back; defaultColor is what the eraser restores.
        /// </summary>
        Color startColor;
        Color defaultColor;
        Color currentColor;

        // Awake and Start
        protected override void Awake()
        {
            base.Awake();
            redSlider.onValueChanged.AddListener(on_SliderValueChange);
            greenSlider.onValueChanged.AddListener(on_SliderValueChange);
            blueSlider.onValueChanged.AddListener(on_SliderValueChange);
            cancelButton.onButtonPressed.AddListener(on_CancelButton);
            doneButton.onButtonPressed.AddListener(on_DoneButton);

            for (int i = 0; i < paletteButtons.Length; i++)
            {
                // Copies the index so each lambda keeps its own value rather than sharing the loop
                // variable.
                int ii = i;
                paletteButtons[i].onButtonPressed.AddListener(() => on_PalettePressed(ii));
            }
            eraserButton.onButtonPressed.AddListener(on_EraserPressed);

            // The panel stays hidden until Do_PickColor.
            gameObject.SetActive(false);
        }

        // Public Functions
        public void Do_PickColor(Color currentColor, Color defaultColor, System.Action<Color> onPicked, System.Action<Color> onPreview)
        {
            startColor = currentColor;
            this.defaultColor = defaultColor;
            this.onPicked = onPicked;
            this.onPreview = onPreview;
            // Runs before the hijack loop because it also returns and clears any hijacks left from
            // an earlier open, so colorHijacks starts empty.
            do_SetPickingMode(true);
            
            // Hijack all the gridobject's input (mostly so sub-objects can't be selected)
            for (int i = 0; i < TrackInstances<GridObject>.Get_InstanceCount(); i++)
            {
                HijackObject hijack;
                // Only buildings get a handler; other objects get a hijack with a null action, so
                // their input is taken but nothing happens.
                if (TrackInstances<GridObject>.Get_Instance(i) is Instance_Building building)
                    hijack = new HijackObject(() => on_InputHijack(building));
                else
                    hijack = new HijackObject(null);

                TrackInstances<GridObject>.Get_Instance(i).Do_HijackInput(hijack.tokenGroup);
                colorHijacks.Add(hijack);
            }

            this.currentColor = currentColor;
            // SetValueWithoutNotify keeps on_SliderValueChange from firing, so opening does not
            // start the input-blocking timer.
            do_SetSliderValues();

            do_ShowCurrentColor();
        }

        public override void Do_CloseUI()
        {
            on_CancelButton();
        }

        void do_SetPickingMode(bool isPicking)
        {
            gameObject.SetActive(isPicking);

            for (int i = 0; i < colorHijacks.Count; i++)
                colorHijacks[i].tokenGroup.Do_Return();
            colorHijacks.Clear();

            if (isPicking)
            {
                CharacterModel.Do_DisableColliders(ref disableCharacterCollidersToken);
                TimeManager.Instance.pauseTokenKeeper.Do_RefreshToken(ref pauseTimeToken);
            }
            else
            {
                // Stops the pending re-enable so it cannot fire after its token has been returned
                // below.
                if (enableInputRoutine != null)
                    Coroutines.StopCoroutine(enableInputRoutine);

                disableCharacterCollidersToken.Do_Return();
                ActionToken.Do_Return(ref pauseTimeToken);
                ActionToken.Do_Return(ref disableInputToken);
            }
        }

        void do_SetSliderValues()
        {
            // Sliders run 0 to 100 and channels run 0 to 1; for example, r = 0.25 gives 25. Alpha
            // is not carried over.
            redSlider.SetValueWithoutNotify(currentColor.r * 100);
            greenSlider.SetValueWithoutNotify(currentColor.g * 100);
            blueSlider.SetValueWithoutNotify(currentColor.b * 100);
        }

        void do_ShowCurrentColor()
        {
            colorDisplay.color = currentColor;
            onPreview?.Invoke(currentColor);
        }

        // Events
        void on_InputHijack(Instance_Building building)
        {
            // A building that reports no color leaves the current selection unchanged.
            if (!building.Get_Color(out Color color))
                return;

            currentColor = color;
            do_SetSliderValues();
            do_ShowCurrentColor();
        }

        void on_SliderValueChange(float f)
        {
            // Rebuilds the color from all three sliders, with alpha 1; for example, sliders 50,
            // 100, 0 give (0.5, 1, 0).
            currentColor = new Color(redSlider.value * 0.01f, greenSlider.value * 0.01f, blueSlider.value * 0.01f);
            do_ShowCurrentColor();
            if (enableInputRoutine != null)
                Coroutines.StopCoroutine(enableInputRoutine);
            // Game input is blocked while the sliders move, and each change restarts the 0.5 s
            // timer, so input comes back 0.5 s after the last change.
            InputManager.Instance.disableTokenKeeper.Do_RefreshToken(ref disableInputToken);
            enableInputRoutine = Coroutines.PlayCoroutine(Coroutines.InvokeAction(0.5f, () =>
            {
                ActionToken.Do_Return(ref disableInputToken);
            }));
        }

        void on_PalettePressed(int index)
        {
            currentColor = paletteColors[index];
            do_SetSliderValues();
            do_ShowCurrentColor();
        }

        void on_EraserPressed()
        {
            currentColor = defaultColor;
            do_SetSliderValues();
            do_ShowCurrentColor();
        }

        void on_CancelButton()
        {
            do_SetPickingMode(false);
            // Reports the color from before picking, which lets the caller undo whatever onPreview
            // applied.
            onPicked?.Invoke(startColor);
        }

        void on_DoneButton()
        {
            // Only Done logs a paint event.
            BuildingManager.Instance.Do_LogBuildingPainted();
            do_SetPickingMode(false);
            onPicked?.Invoke(currentColor);
        }
    }
}
