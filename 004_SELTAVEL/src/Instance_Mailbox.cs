/*
 * Runs a colorable mailbox that paints its own renderer and shows an orange exclamation icon while
 * there is unread mail. The mail check runs at the start of each day and is public, so other code
 * can refresh the icon. Pressing the mailbox opens Window_Mailbox for it.
 */
using MHUtils;
using UnityEngine;

namespace SELTAVEL
{
    public class Instance_Mailbox : Instance_Building
    {
        [Header("Mailbox")]
        [SerializeField] private Renderer renderer;
        [SerializeField] private Color defaultColor;

        /* ---------------------------------- */
        // INTERFACE
        /* ---------------------------------- */
        public override bool Get_Color(out Color color)
        {
            color = renderer.material.color;
            return true;
        }
        public override bool Get_DefaultColor(out Color color)
        {
            color = defaultColor;
            return true;
        }
        public override bool Get_CanBeColored()
        {
            return true;
        }

        public override void Do_SetColor(Color color)
        {
            base.Do_SetColor(color);
            // A fully transparent color stands for "never colored", like the default
            // buildingColor, so loading such a save paints defaultColor.
            if (color.a == 0f)
                color = defaultColor;

            renderer.material.color = color;
        }

        /// <summary>
        /// Shows the orange state while ScheduleManager_Mail reports unread mail and clears the
        /// icon otherwise.
        /// </summary>
        public void Do_CheckUnreadMail()
        {
            bool hasUnreadMail = ScheduleManager_Mail.Instance.Get_HasUnreadMail();
            exclemationIcon.Do_SetExclemationState(hasUnreadMail ? ExclemationState.Orange : ExclemationState.NONE);
        }

        public override void On_StartOfDay(int day)
        {
            base.On_StartOfDay(day);

            Do_CheckUnreadMail();
        }

        /* ---------------------------------- */
        // VIRTUAL
        /* ---------------------------------- */
        protected override void on_ObjectPressed()
        {
            WindowManager.Instance.Do_AddWindow<Window_Mailbox>(false).Do_SetWindow(this);
        }
    }
}
