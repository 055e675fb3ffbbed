using System.Collections.Generic;
using System.Linq;
using MHUtils;
using UnityEngine;

namespace SELTAVEL
{
    /// <summary>
    /// Keeps the hired staff. Caregivers come in each morning and care for as many horses as their
    /// capacity allows; trainers are called by the fields for their ride blocks. Wages are paid
    /// weekly by the FinanceManager.
    /// </summary>
    public class EmployeeManager : Singleton<EmployeeManager>, IStartOfDay, IEndOfDay
    {
        public const string dataKey = "employeemanager";

        private List<EmployeeData_Hired> employeesHired = new List<EmployeeData_Hired>();
        private List<EmployeeData_Available> employeesAvailable = new List<EmployeeData_Available>();
        private SavableInt totalVacancies = new SavableInt("stats_vacancies");


        #region Save/Load
        public void Do_ReadData(SaveFile saveFile)
        {
            employeesHired = ReadWriteUtility.Do_ReadData<EmployeeData_Hired>(EmployeeData_Hired.dataKey, saveFile).ToList();
            employeesAvailable = ReadWriteUtility.Do_ReadData<EmployeeData_Available>(EmployeeData_Available.dataKey, saveFile).ToList();
            totalVacancies.value = 0;
            ReadWriteUtility.Do_ReadData(dataKey, this, saveFile);
        }
        public void Do_WriteData(SaveFile saveFile)
        {
            ReadWriteUtility.Do_WriteData(employeesHired, saveFile);
            ReadWriteUtility.Do_WriteData(employeesAvailable, saveFile);
            ReadWriteUtility.Do_WriteData(dataKey, this, saveFile);
        }
        #endregion


        #region Getters
        public IEnumerable<EmployeeData_Hired> Get_EmployeesHired() => employeesHired.ToArray();
        public IEnumerable<EmployeeData_Hired> Get_EmployeesHired(EmployeeType employeeType) => employeesHired.Where(e => e.EmployeeType == employeeType).ToArray();
        /// <summary>
        /// The applicants for the jobs whose unlock is owned, who answered on the morning of their day.
        /// </summary>
        public IEnumerable<EmployeeData_Available> Get_EmployeesAvailable() => employeesAvailable.ToArray();
        public int Get_EmployeeHiredCount() => employeesHired.Count;
        public int Get_EmployeeHiredCount(EmployeeType employeeType) => employeesHired.Count(e => e.EmployeeType == employeeType);
        /// <summary>
        /// Every vacancy ever filled, also of staff fired since.
        /// </summary>
        public int Get_TotalVacanciesCount() => totalVacancies.value;
        #endregion


        #region Commands
        /// <summary>
        /// The applicant fills a vacancy and starts working the next morning; the first wages are
        /// paid pro rata from today.
        /// </summary>
        public EmployeeData_Hired Do_HireEmployee(EmployeeData_Available employee, int level)
        {
            EmployeeData_Hired hired = new EmployeeData_Hired(employee, Singleton<TimeManager>.Instance.CurrentDay, level);
            employeesAvailable.Remove(employee);
            employeesHired.Add(hired);
            totalVacancies.value++;
            return hired;
        }
        /// <summary>
        /// Firing costs a week's salary, charged even if the balance goes negative.
        /// </summary>
        public bool Do_FireEmployee(EmployeeData_Hired employee)
        {
            if (!employeesHired.Remove(employee))
                return false;

            Singleton<FinanceManager>.Instance.Do_ForceSubtractMoney(employee.Get_FireCost(), FinancialHistoryType.Exp_Firing);
            return true;
        }
        #endregion


        #region Day Routines
        /// <summary>
        /// Every caregiver arrives in the morning, one step apart, and cares for the horses that
        /// still need it when she arrives.
        /// </summary>
        public void On_StartOfDay(int day)
        {
            do_AddApplicants(EmployeeType.Caregiver, UnlockType.Employees_Caregivers, day);
            do_AddApplicants(EmployeeType.Trainer, UnlockType.Employees_Trainers, day);

            int arrival = 0;
            foreach (EmployeeData_Hired caregiver in Get_EmployeesHired(EmployeeType.Caregiver))
            {
                GameTime spawnTime = new GameTime(7, arrival++);
                Singleton<CharacterManager>.Instance.Get_Character<CharacterInstance_Employee_Caregiver>(caregiver, spawnTime, character =>
                {
                    character.Do_SetEmployeeData(caregiver);
                    character.Do_SetHorsesToCareFor(do_CareForHorses(caregiver.Get_Productivity()));
                    character.Do_StartBehaviour();
                });
            }
        }
        public void On_EndOfDay(int day) { }
        #endregion


        #region Utilities
        /// <summary>
        /// Once the job is unlocked there is an applicant for each level; one who was hired is
        /// replaced the next morning.
        /// </summary>
        private void do_AddApplicants(EmployeeType employeeType, UnlockType unlockType, int day)
        {
            if (!Singleton<QuestManager>.Instance.Get_HasUnlock(unlockType))
                return;

            for (int level = 1; level <= 3; level++)
            {
                if (!employeesAvailable.Any(e => e.EmployeeType == employeeType && e.Level == level))
                    employeesAvailable.Add(new EmployeeData_Available(employeeType, day, level));
            }
        }
        /// <summary>
        /// Cares for horses in turn until the capacity is spent and returns the horses that were
        /// cared for, which the caregiver then visits.
        /// </summary>
        private List<Instance_Horse> do_CareForHorses(int careCapacity)
        {
            List<Instance_Horse> caredFor = new List<Instance_Horse>();
            List<Instance_Paddock> paddocks = Singleton<BuildingManager>.Instance.Get_Buildings<Instance_Paddock>().ToList();

            foreach (Instance_Horse horse in Singleton<HorseManager>.Instance.Get_Horses())
            {
                if (careCapacity <= 0)
                    break;

                horse.Get_HorseData().Do_EmployeeCare(paddocks, careCapacity, out int careBurden);
                if (careBurden <= 0)
                    continue;

                careCapacity -= careBurden;
                caredFor.Add(horse);
                Singleton<HorseManager>.Instance.Do_CheckExclemationStatus(horse.Get_HorseData().Get_ID());
            }
            return caredFor;
        }
        #endregion
    }
}
