/*
 * Runs a colorable lamp that switches its light on and off by the in-game hour. Awake subscribes
 * to TimeManager's hourly event and OnDestroy removes the subscription. On each hour, on_HourStep
 * turns the light and glass color on from 18:00 up to before 8:00. Color calls skip GridBuilding
 * logic in favor of this lamp's colorRenderer. Pressing the lamp opens Window_Lamp for it.
 */
using MHUtils;
using UnityEngine;

namespace SELTAVEL
{
    public class Instance_Decoration_Lamp : Instance_Decoration
    {
        /// <summary>
        /// The lamp turns off at this hour and comes back on at lampOnTime.
        /// </summary>
        private const int lampOffTime = 8;
        private const int lampOnTime = 18;

        /* ---------------------------------- */
        [Header("Lamp")]
        [SerializeField] private GameObject light;

        [Space]
        [SerializeField] private bool canBeColored;
        [SerializeField] private Renderer colorRenderer;
        [SerializeField] private Color defaultColor;

        [Space]
        [SerializeField] private Renderer glassRenderer;
        [SerializeField] private Color glassOffColor;
        [SerializeField] private Color glassOnColor;

        /* ---------------------------------- */
        // ENGINE
        /* ---------------------------------- */
        protected virtual void Awake()
        {                     
            // The subscription is paired with RemoveListener in OnDestroy, so the event does not
            // keep calling a destroyed lamp.
            TimeManager.onNewHourStep.AddListener(on_HourStep);
        }
        protected override void OnDestroy()
        {
            base.OnDestroy();
            TimeManager.onNewHourStep.RemoveListener(on_HourStep);
        }

        /* ---------------------------------- */
        // INTERFACE
        /* ---------------------------------- */

        public override bool Get_Color(out Color color)
        {
            // Reads the live material color rather than the stored buildingColor.
            color = colorRenderer.material.color;
            return true;
        }
        public override bool Get_DefaultColor(out Color color)
        {
            color = defaultColor;
            return true;
        }
        public override bool Get_CanBeColored()
        {
            return canBeColored;
        }
        /// <summary>
        /// base stores the color for saving even when the lamp cannot be colored; only the renderer
        /// update is skipped.
        /// </summary>
        public override void Do_SetColor(Color color)
        {
            base.Do_SetColor(color);
            if (!canBeColored)
                return;

            colorRenderer.material.color = color;
        }

        public override void On_StartOfDay(int day)
        {
            base.On_StartOfDay(day);

            // Switches the lamp on at the start of each day; later hour steps set it by the time
            // of day.
            do_SetLampOn(true);
        }

        /* ---------------------------------- */
        // PRIVATE
        /* ---------------------------------- */

        private void do_SetLampOn(bool isOn)
        {
            light.SetActive(isOn);
            // Swaps the glass tint together with the light object, so both always match.
            glassRenderer.material.color = isOn ? glassOnColor : glassOffColor;
        }

        /* ---------------------------------- */
        // VIRTUAL
        /* ---------------------------------- */

        protected override void on_ObjectPressed()
        {
            WindowManager.Instance.Do_AddWindow<Window_Lamp>(false).Do_SetWindow(this);
        }

        /* ---------------------------------- */
        // EVENTS
        /* ---------------------------------- */

        private void on_HourStep()
        {
            // Lit when the hour is 18 or later, or earlier than 8. For example, 20 and 7 give on,
            // and 12 gives off.
            do_SetLampOn(TimeManager.Instance.CurrentTime.Hour >= lampOnTime || TimeManager.Instance.CurrentTime.Hour < lampOffTime);
        }
    }
}
