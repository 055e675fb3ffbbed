/*
 * Makes a row of buttons act as tabs. Button i and view object i are paired by index. Selecting
 * shows only the matching view, colors only the matching button as selected and raises
 * onViewSelected with the index. A negative index shows nonSelectedObject and no view. When
 * allowNoneSelected is set, pressing the selected button again clears the selection to -1.
 */
using MHUtils;
using UnityEngine;
using UnityEngine.Events;

namespace SELTAVEL
{
    public class Window_ViewToggler : MonoBehaviour
    {
        //------------------------------
        // State
        //------------------------------
        int selectedViewIndex = -2;
        /// <summary>
        /// Listeners receive each selected index, including -1 for no selection, and a repeated
        /// selection raises the event again.
        /// </summary>
        public UnityEvent<int> onViewSelected { get; private set; } = new UnityEvent<int>();

        //------------------------------
        // Serialized
        //------------------------------
        [SerializeField] MH_Button[] buttons = null;
        [SerializeField] GameObject[] viewObjects = null;
        [SerializeField] GameObject nonSelectedObject = null;
        [SerializeField] Color selectedButtonColor = new Color();
        [SerializeField] Color unselectedButtonColor = new Color();
        [SerializeField] bool allowNoneSelected = false;
        [SerializeField] int defaultSelected = 0;

        //------------------------------------------------------------------
        // Methods
        //------------------------------------------------------------------
        private void Awake()
        {
            for (int i = 0; i < buttons.Length; i++)
            {
                // Each lambda captures its own copy; capturing i would leave every button sharing
                // the final loop value.
                int ii = i; // to compile correct index reference
                buttons[i].onButtonPressed.AddListener(() => on_ButtonPressed(ii));
            }

            do_SelectView(defaultSelected);
        }

        void do_SelectView(int index)
        {
            // Indices at or past the array ends also show no view and no selected button, but keep
            // this object hidden.
            if (nonSelectedObject)
            {
                // None selected object is acive if index is below 0
                nonSelectedObject.SetActive(index < 0);
            }

            selectedViewIndex = index;

            // Set button colors
            for (int i = 0; i < buttons.Length; i++)
            {
                buttons[i].Do_SetDefaultColor(
                    i == index ? selectedButtonColor : unselectedButtonColor);
            }

            // Activate/Deactivate view objects
            for (int i = 0; i < viewObjects.Length; i++)
            {
                viewObjects[i].SetActive(i == index);
            }

            onViewSelected?.Invoke(index);
        }

        //------------------------------------------------------------------
        // Callbacks
        //------------------------------------------------------------------
        void on_ButtonPressed(int index)
        {
            // Without allowNoneSelected, pressing the current button re-applies the same view and
            // fires the event again.
            if(allowNoneSelected && index == selectedViewIndex)
            {
                do_SelectView(-1);
                return;
            }

            do_SelectView(index);
        }
    }
}
