/*
 * Shows one applicant in a row: texts, a portrait looked up by the applicant's prefab key, and the
 * icon groups of the applicant's job. Do_SetListing stores the applicant and callback, so a reused
 * row reports its latest applicant; the hire button passes that applicant to the callback. Before
 * the first Do_SetListing, the null-conditional call makes the button do nothing.
 */
using System;
using MHUtils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SELTAVEL
{
	/// <summary>
	/// One applicant of the employee list, keeping the applicant so the hire button reports the
	/// right one.
	/// </summary>
	public class Computer_Employees_EmployeeListing : MonoBehaviour
	{
		[SerializeField] private MH_Button hireButton;
		[SerializeField] private TextMeshProUGUI nameText;
		[SerializeField] private TextMeshProUGUI levelText;
		[SerializeField] private TextMeshProUGUI productivityText;
		[SerializeField] private TextMeshProUGUI salaryText;
		[SerializeField] private GameObject[] caregiverObjects;
		[SerializeField] private GameObject[] trainerObjects;
		[SerializeField] private RawImage portraitImage;
		/// <summary>
		/// Overwritten by each Do_SetListing, since rows are recycled between applicants.
		/// </summary>
		private EmployeeData_Available employee;
		private Action<EmployeeData_Available> onHireEmployee;

		private void Awake()
		{
			hireButton.onButtonPressed.AddListener(on_HireButton);
		}

		public void Do_SetListing(EmployeeData_Available employee, Action<EmployeeData_Available> onHireEmployee)
		{
			this.employee = employee;
			this.onHireEmployee = onHireEmployee;

			nameText.text = employee.CharacterName;
			levelText.text = employee.Level.ToString();
			productivityText.text = employee.Get_Productivity().ToString();
			salaryText.text = MoneyUI.Do_FormatMoney(employee.WeeklySalary);

			portraitImage.texture = CharacterManager.Instance.Get_CharacterPortrait(employee.Get_PrefabKey());

			// Both groups are set on every call, so a row reused from a trainer for a caregiver
			// hides the trainer icons; a type that is neither hides both.
			foreach (GameObject obj in caregiverObjects)
				obj.SetActive(employee.EmployeeType == EmployeeType.Caregiver);

			foreach (GameObject obj in trainerObjects)
				obj.SetActive(employee.EmployeeType == EmployeeType.Trainer);
		}

		private void on_HireButton()
		{
			onHireEmployee?.Invoke(employee);
		}
	}
}
