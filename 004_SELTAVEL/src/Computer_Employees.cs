/*
 * Rebuilds the employee screen each time it is shown. Blockers and hired counts come from the
 * quest and employee managers, then one recycled listing is filled per available applicant. Each
 * listing gets on_HireEmployee as its callback, which hires through the employee manager and
 * rebuilds the whole screen so the counts and the list match the manager's new state.
 */
using System.Collections.Generic;
using System.Linq;
using MHUtils;
using TMPro;
using UnityEngine;

namespace SELTAVEL
{
	/// <summary>
	/// Lists the applicants for the unlocked jobs and hires one; the wages are paid with the
	/// week's costs.
	/// </summary>
	public class Computer_Employees : Computer_Screen
	{
		[Header("Employees")]
		[SerializeField] private SimpleLayout mainLayout;
		[SerializeField] private GameObject caregiversBlocker;
		[SerializeField] private GameObject trainersBlocker;
		[SerializeField] private TextMeshProUGUI caregiversText;
		[SerializeField] private TextMeshProUGUI trainersText;
		[SerializeField] private GameObject noEmployeesObject;
		[SerializeField] private Computer_Employees_EmployeeListing employeeListingPrefab;
		[SerializeField] private SimpleLayout employeeListingLayout;
		private List<Computer_Employees_EmployeeListing> employeeListings = new List<Computer_Employees_EmployeeListing>();

		private void do_SetEmployees()
		{
			// Each blocker covers its job until the matching unlock is owned.
			caregiversBlocker.SetActive(QuestManager.Instance.Get_HasUnlock(UnlockType.Employees_Caregivers) == false);
			trainersBlocker.SetActive(QuestManager.Instance.Get_HasUnlock(UnlockType.Employees_Trainers) == false);

			caregiversText.text = EmployeeManager.Instance.Get_EmployeeHiredCount(EmployeeType.Caregiver).ToString();
			trainersText.text = EmployeeManager.Instance.Get_EmployeeHiredCount(EmployeeType.Trainer).ToString();

			// Materialised once so that Count, MatchCount and the indexing loop all see the same
			// applicants.
			List<EmployeeData_Available> employees = EmployeeManager.Instance.Get_EmployeesAvailable().ToList();
			Recycler.MatchCount(employees.Count, ref employeeListings, employeeListingPrefab, employeeListingLayout.RectTransform);
			for (int i = 0; i < employees.Count; i++)
			{
				// The loop indexes employeeListings up to employees.Count, so it needs MatchCount
				// to have left at least that many listings.
				employeeListings[i].Do_SetListing(employees[i], on_HireEmployee);
			}

			noEmployeesObject.SetActive(employees.Count == 0);
			employeeListingLayout.BuildLayout();
			mainLayout.BuildLayout();
		}

		private void on_HireEmployee(EmployeeData_Available employee)
		{
			// The applicant is hired at their own listed level.
			EmployeeManager.Instance.Do_HireEmployee(employee, employee.Level);
			do_SetEmployees();
		}

		protected override void on_BeforeShow()
		{
			base.on_BeforeShow();
			do_SetEmployees();
		}
	}
}
