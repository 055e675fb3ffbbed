/*
 * Runs the house, which starts its radio music after loading and opens Window_House when pressed.
 * It also exposes its computer and radio to other code.
 */
using UnityEngine;
using MHUtils.UI;
using MHUtils;

namespace SELTAVEL
{
    public class Instance_House : Instance_Building
    {
        [Header("House")]
        [SerializeField] private ComputerInstance computer;
        [SerializeField] private RadioInstance radio;

        /* ---------------------------------- */
        protected override void on_ReadFinished()
        {
            base.on_ReadFinished();
            // Starts the music only after base has finished its grid, touch and color setup.
            radio.Do_StartMusic();
        }

        /* ---------------------------------- */
        // VIRTUAL
        /* ---------------------------------- */
        protected override void on_ObjectPressed()
        {
            WindowManager.Instance.Do_AddWindow<Window_House>(false).Do_SetWindow(this);
        }

        /* ---------------------------------- */
        // PROPERTIES
        public ComputerInstance Computer => computer;
        public RadioInstance Radio => radio;
    }
}
