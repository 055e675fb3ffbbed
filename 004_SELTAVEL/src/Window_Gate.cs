/*
 * Lets the player rename the company shown on the entrance gate. Do_SetWindow loads the current
 * company name and disables save. Each edit is pushed straight to the gate's text as a live
 * preview and re-checks whether saving is allowed. Save renames the company only if the text is
 * valid, and every close through do_Close calls the gate's Do_SetGate, saved or not.
 */
namespace SELTAVEL
{
    using MHUtils;
    using TMPro;
    using UnityEngine;

    public class Window_Gate : Window
    {
        [Header("Window Gate")]
        [SerializeField]
        private TMP_InputField nameField;
        [SerializeField]
        private MH_Button saveButton;

        private Env_Gate gate;

        protected override void Awake()
        {
            base.Awake();

            this.nameField.onValueChanged.AddListener(this.on_TextChanged);
            this.saveButton.onButtonPressed.AddListener(this.on_SaveButton);
        }

        public void Do_SetWindow(Env_Gate gate)
        {
            this.gate = gate;

            this.nameField.text = Singleton<GameManagerBase>.Instance.Get_CompanyName();

            // Save starts disabled, since the loaded text equals the current name and could not be
            // saved anyway.
            this.saveButton.Do_SetInputEnabled(false);
        }

        private bool get_CanSave()
        {
            var text = this.nameField.text;

            // Blank or whitespace-only text, or text equal to the current name, cannot be saved.
            return !string.IsNullOrWhiteSpace(text) && text != Singleton<GameManagerBase>.Instance.Get_CompanyName();
        }

        private void on_TextChanged(string text)
        {
            this.gate.Do_SetText(text);
            this.saveButton.Do_SetInputEnabled(this.get_CanSave());
        }

        private void on_SaveButton()
        {
            // Checked again on press, so an unchanged or blank name never reaches
            // Do_ChangeCompanyName.
            if (this.get_CanSave())
            {
                Singleton<GameManagerBase>.Instance.Do_ChangeCompanyName(this.nameField.text);
            }

            this.do_Close();
        }

        /// <summary>
        /// Do_SetGate runs before the base close on every path that goes through do_Close,
        /// including the save button.
        /// </summary>
        protected override void do_Close()
        {
            this.gate.Do_SetGate();

            base.do_Close();
        }
    }
}
