/*
 * Window shared by trainers and caregivers. The Do_SetWindow overload is picked by the caller's
 * static type. Each overload stores the employee, fills the shared name, hire date, salary and
 * portrait, writes productivity in its own format, and shows its own label group while hiding the
 * other. Follow closes the window and tracks the employee's model; fire asks for confirmation,
 * showing the fire cost, before handing the employee data to the employee manager.
 */
namespace SELTAVEL
{
    using MHUtils;
    using TMPro;
    using UnityEngine;
    using UnityEngine.UI;

    public class Window_Employee : Window
    {
        [Header("Character window")]
        [SerializeField]
        private TextMeshProUGUI nameText;
        [SerializeField]
        private LocalizationText hiredDateText;
        [SerializeField]
        private TextMeshProUGUI productivityText;
        [SerializeField]
        private TextMeshProUGUI salaryText;
        [SerializeField]
        private GameObject[] caregiverLabels;
        [SerializeField]
        private GameObject[] trainerLabels;
        [SerializeField]
        private MH_Button followButton;
        [SerializeField]
        private MH_Button fireButton;
        [SerializeField]
        private RawImage portraitImage;

        /// <summary>
        /// Held as the common base type so the follow and fire handlers work for either kind.
        /// </summary>
        private CharacterInstance_Employee employee;

        protected override void Awake()
        {
            base.Awake();

            this.followButton.onButtonPressed.AddListener(this.on_FollowButton);
            this.fireButton.onButtonPressed.AddListener(this.on_FireButton);
        }

        public void Do_SetWindow(CharacterInstance_Employee_Trainer trainer)
        {
            // Must be assigned before do_SetBasics, which reads the portrait from this field
            // rather than from the data it is passed.
            this.employee = trainer;

            var employeeData = this.employee.EmployeeData;
            this.do_SetBasics(employeeData);

            // Shows ride blocks done today out of the day's blocks, e.g. "3 / 4".
            this.productivityText.text = $"{trainer.Get_RideBlocksToday()} / {RideBlock.blocksPerDay}";

            // Both label groups are set on every call because the same window can be reused for
            // the other kind of employee.
            for (int i = 0; i < this.caregiverLabels.Length; i++)
            {
                this.caregiverLabels[i].SetActive(false);
            }

            for (int i = 0; i < this.trainerLabels.Length; i++)
            {
                this.trainerLabels[i].SetActive(true);
            }
        }

        public void Do_SetWindow(CharacterInstance_Employee_Caregiver caregiver)
        {
            this.employee = caregiver;

            var employeeData = this.employee.EmployeeData;
            this.do_SetBasics(employeeData);

            // Caregivers show a single number from their employee data instead of the trainer's
            // done-of-total ratio.
            this.productivityText.text = employeeData.Get_Productivity().ToString();

            for (int i = 0; i < this.caregiverLabels.Length; i++)
            {
                this.caregiverLabels[i].SetActive(true);
            }

            for (int i = 0; i < this.trainerLabels.Length; i++)
            {
                this.trainerLabels[i].SetActive(false);
            }
        }

        /// <summary>
        /// Fills the parts both kinds share; the salary is formatted as money and the portrait
        /// comes from this.employee's current model.
        /// </summary>
        private void do_SetBasics(EmployeeData_Hired employeeData)
        {
            this.nameText.text = employeeData.CharacterName;
            this.hiredDateText.Do_SetText(employeeData.HiredOnDate.Get_Text());
            this.salaryText.text = MoneyUI.Do_FormatMoney(employeeData.WeeklySalary);
            this.portraitImage.texture = this.employee.CharacterModel.CharacterPortrait;
        }

        // Buttons

        private void on_FollowButton()
        {
            this.do_Close();
            Singleton<CameraControls>.Instance.Do_TrackTransform(this.employee.CharacterModel.transform, 0.8f);
        }

        private void on_FireButton()
        {
            // Read into a local so the confirmation callback fires this employee even if the
            // window is set to someone else before the player confirms.
            var employeeData = this.employee.EmployeeData;

            // The text gets the name and the fire cost, both read when the button is pressed.
            var content = new LocString("Localization_Computer", "[COMP_EMPLOYEE_FIRE]", this.employee.CharacterIdentity.CharacterName, MoneyUI.Do_FormatMoney(employeeData.Get_FireCost()));

            // Show confirmation
            Window_Popup.Show(content, () =>
            {
                // The window is closed before the employee is fired.
                Singleton<WindowManager>.Instance.Do_CloseWindow(this);
                Singleton<EmployeeManager>.Instance.Do_FireEmployee(employeeData);
            });
        }
    }
}
