/*
 * Draws a colored marker that bobs and pulses with RhythmManager.BounceCount, and lets one marker
 * stand for several others. Each icon holds its own state. A parent icon listens to the
 * onStateChange of its registered sub icons. On each change it recomputes the highest of its own
 * state and theirs. It hides itself when that result is NONE and otherwise tints its material.
 */
using MHUtils;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

namespace SELTAVEL
{
    public class ExclemationIcon : MonoBehaviour, ITouchable
    {
        //------------------------------------------------------------------
        // CONSTS
        //------------------------------------------------------------------
        readonly Vector3 minPosition = new Vector3(0f, -0.05f, 0f);
        /// <summary>
        /// Update lerps between these limits by BounceCount; a count of 0.5 gives local y 0 and a
        /// scale of 0.325 on each axis.
        /// </summary>
        readonly Vector3 maxPosition = new Vector3(0f, 0.05f, 0f);
        readonly Vector3 minScale = new Vector3(0.3f, 0.3f, 0.3f);
        readonly Vector3 maxScale = new Vector3(0.35f, 0.35f, 0.35f);

        public UnityEvent onStateChange { get; private set; } = new UnityEvent();

        //------------------------------------------------------------------
        // Fields
        //------------------------------------------------------------------
        List<ExclemationIcon> subIcons = new List<ExclemationIcon>();

        [SerializeField] private Transform animTransform = null;
        [SerializeField] private new Renderer renderer = null;
        [SerializeField] private Color blueColor = new Color();
        [SerializeField] private Color yellowColor = new Color();
        [SerializeField] private Color orangeColor = new Color();
        [SerializeField] private Color redColor = new Color();

        ExclemationState exclemationState = ExclemationState.NONE;
        Action onPressed = null;
        float bounceCount;

        //------------------------------------------------------------------
        // Mono
        //------------------------------------------------------------------
        private void Awake()
        {
            // This runs only if no state has been set yet. Pushing NONE through the setter hides
            // the object and notifies listeners.
            if(exclemationState == ExclemationState.NONE)
            {
                Do_SetExclemationState(exclemationState);
            }
        }

        //------------------------------------------------------------------
        // Methods
        //------------------------------------------------------------------
        public void Do_AddSubIcon(ExclemationIcon icon)
        {
            // Skipping duplicates keeps the listener from being added twice and the icon from
            // being counted twice.
            if(subIcons.Contains(icon))
            {
                return;
            }

            subIcons.Add(icon);
            // The listener recolors this icon on each later change of the sub icon; the call after
            // it applies the sub icon's current state at once.
            icon.onStateChange.AddListener(do_SetExclemationState);
            do_SetExclemationState();
        }
        
        public void Do_RemoveSubIcon(ExclemationIcon icon)
        {
            // There is no Contains check; removing an icon that was never added changes nothing
            // and then just recomputes.
            subIcons.Remove(icon);
            icon.onStateChange.RemoveListener(do_SetExclemationState);
            do_SetExclemationState();
        }

        public void Do_SetExclemationState(ExclemationState state)
        {
            exclemationState = state;
            do_SetExclemationState();
            // Only this setter raises the event, not the recompute triggered by a sub icon, so a
            // sub icon's change recolors its direct parent but is not passed further up.
            onStateChange?.Invoke();
        }

        Color get_Color(ExclemationState state)
        {
            // do_SetExclemationState filters out NONE before calling this, so the logged white
            // fallback is reached only by values outside the four colors.
            switch (state)
            {
                case ExclemationState.Blue: return blueColor;
                case ExclemationState.Yellow: return yellowColor;
                case ExclemationState.Orange: return orangeColor;
                case ExclemationState.Red: return redColor;
                case ExclemationState.NONE:
                default:
                    Debug.LogError(state);
                    return Color.white;
            }
        }

        ExclemationState get_ExclemationState()
        {
            int numSubIcons = subIcons == null ? 0 : subIcons.Count;
            if(numSubIcons == 0)
            {
                return exclemationState;
            }

            // Holds each sub icon's own state plus this icon's in the last slot. With two sub
            // icons the array has three entries and this icon sits at index 2.
            ExclemationState[] states = new ExclemationState[numSubIcons + 1];
            states[numSubIcons] = exclemationState;
            for (int i = 0; i < numSubIcons; i++)
            {
                states[i] = subIcons[i].exclemationState;
            }

            return Get_HighestState(states);
        }

        void do_SetExclemationState()
        {
            ExclemationState state = get_ExclemationState();
            if (state == ExclemationState.NONE)
            {
                gameObject.SetActive(false);
                return;
            }

            gameObject.SetActive(true);
            Color color = get_Color(state);
            // Reading renderer.material gives this renderer its own material instance, so the tint
            // stays on this object.
            renderer.material.color = color;
        }

        public void Input_OnStartTouch(Vector3 worldPosition) { }
        public void Input_OnHolding() { }
        public void Input_OnEndTouch() { }
        public virtual void Input_OnPressed()
        {
            onPressed?.Invoke();
        }

        //------------------------------------------------------------------
        // Statics
        //------------------------------------------------------------------
        public static ExclemationState Get_HighestState(params ExclemationState[] states)
        {
            if(states == null || states.Length == 0)
            {
                return ExclemationState.NONE;
            }
            if(states.Length == 1)
            {
                return states.First();
            }

            // Keeps the largest underlying integer, starting from 0. For states valued 1 and 3 it
            // returns the one valued 3. If every value is 0 or below, the result is the state cast
            // from 0.
            int highestIndex = 0;
            int currentIndex;
            foreach (ExclemationState state in states)
            {
                currentIndex = Convert.ToInt32(state);
                if (currentIndex > highestIndex)
                {
                    highestIndex = currentIndex;
                }
            }

            return (ExclemationState)highestIndex;
        }

        //------------------------------------------------------------------
        // Mono
        //------------------------------------------------------------------
        private void Update()
        {
            bounceCount = RhythmManager.BounceCount;
            // Vector3.Lerp clamps the count to 0..1, so values outside that range hold the nearest
            // limit.
            animTransform.localPosition = Vector3.Lerp(minPosition, maxPosition, bounceCount);
            animTransform.localScale = Vector3.Lerp(minScale, maxScale, bounceCount);
        }
    }
}
