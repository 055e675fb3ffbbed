/*
 * A selectable on/off state driven by an MH_Button. Each press flips isSelected through
 * Do_SetSelected. That method stores the value, redraws through the virtual do_SetSelectedState,
 * and optionally raises onToggled. Subclasses override do_SetSelectedState to add visuals, and
 * receive instant so they can skip animation.
 */
using UnityEngine;
using UnityEngine.Events;
using NaughtyAttributes;

namespace MHUtils
{
    public class MH_Toggle : MonoBehaviour
    {
        [Header("Toggle")]
        [SerializeField] private MH_Button button;

        [SerializeField] private Color selectedColor;
        [SerializeField] private Color unselectedColor;

        [SerializeField] private GameObject[] selectedObjects;
        [SerializeField] private GameObject[] unselectedObjects;

        [Space]
        [SerializeField] public UnityEvent<bool> onToggled;
        /// <summary>
        /// Starts false, and Awake draws that state.
        /// </summary>
        [ShowNonSerializedField] private bool isSelected;
        [Space]
        [ShowNonSerializedField] private bool isInputEnabled = true;
        public bool IsSelected => isSelected;

        protected virtual void Awake()
        {
            button.onButtonPressed.AddListener(on_ButtonPressed);
            // Draws the initial state instantly, without raising onToggled.
            do_SetSelectedState(true);
        }

        /// <summary>
        /// Passing invoke as false updates the visuals silently, which is useful when syncing from
        /// outside without echoing back to listeners.
        /// </summary>
        public void Do_SetSelected(bool isSelected, bool instant = false, bool invoke = true)
        {
            this.isSelected = isSelected;
            do_SetSelectedState(instant);
        
            if (invoke)
            {
                onToggled?.Invoke(isSelected);
            }
        }

        public void Do_SetInputEnabled(bool isEnabled)
        {
            // Stored here, and also forwarded to the button, which is what actually gates presses.
            isInputEnabled = isEnabled;
            button.Do_SetInputEnabled(isEnabled);
        }

        protected virtual void do_SetSelectedState(bool instant)
        {
            // Applies the button's color for the current state, then shows the objects for that
            // state and hides the others'.
            button.Do_SetDefaultColor(isSelected ? selectedColor : unselectedColor);
            for (int ix = 0; ix < selectedObjects.Length; ix++)
            {
                selectedObjects[ix].SetActive(isSelected);
            }
            for (int ix = 0; ix < unselectedObjects.Length; ix++)
            {
                unselectedObjects[ix].SetActive(!isSelected);
            }
        }

        private void on_ButtonPressed()
        {
            // Flips the state with animation and raises onToggled.
            Do_SetSelected(isSelected == false);
        }
    }
}
