/*
 * Loads the game from a save asset assigned in the editor, either running the simulation or
 * showing it static, and adds inspector buttons for saving and for cheats. The asset is both the
 * source for loading and the target for saving. Autosave writes to it only when autoSave is set.
 * The lessons check at each day start uses the lesson list set in the inspector. The cheat buttons
 * call the managers directly to add money, customers, horses, staff or resources.
 */
using System;
using MHUtils;
using Newtonsoft.Json;
using NaughtyAttributes;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace SELTAVEL {
    public class GameManager_GameSimulation : GameManagerBase {
        [SerializeField]
        EditorSaveFile saveFile;
        [SerializeField]
        bool enableSimulation;
        [SerializeField]
        bool autoSave;

        [SerializeField]
        string[] newCompletedLessons;

        [SerializeField]
        string saveFileJson;

        protected virtual void Start() {
            do_Load();
        }

        public override void Do_SaveGameState() {
            if (autoSave) {
                do_EditorSave();
            }
        }

        /// <summary>
        /// Localization must finish before the save is applied. Because this is async void, Start
        /// does not wait for the load.
        /// </summary>
        protected virtual async void do_Load() {
            await LocalizationManager.Do_LoadLocalization();

            SaveFile saveFile = null;
            if (this.saveFile != null) {
                saveFile = this.saveFile.Get();
            }

            do_Load(saveFile);
        }

        /// <summary>
        /// A separate overload, so a subclass can supply its own SaveFile while keeping the same
        /// load-type choice.
        /// </summary>
        protected virtual void do_Load(SaveFile saveFile) {
            LoadType loadType = enableSimulation ? LoadType.Simulated : LoadType.Static;
            do_LoadSaveFile(saveFile, loadType);

            if (enableSimulation) {
                do_StartSimulation();
            }
        }

        [Button("Save")]
        void do_EditorSave() {
            // With no asset assigned there is nowhere to save, so nothing is written.
            if (saveFile == null) {
                return;
            }
            var newSave = do_CreateSaveFile();
            saveFile.Do_Save(newSave);
        }

        [Button("Copy Json to SaveFile")]
        protected void do_CopyToSaveFile() {
            // Parses with Unity's JsonUtility and overwrites the save asset with the result.
            var json = JsonUtility.FromJson<SaveFile>(saveFileJson);
            saveFile.Do_Save(json);
        }

        /// <summary>
        /// Checks the lessons listed in the inspector instead of only waiting a frame.
        /// </summary>
        protected override async Awaitable do_CheckNewCompletedLessons() {
            await QuestManager.Instance.Do_CompletedLessonsCheck(newCompletedLessons);
        }

        #region Cheat Functions

        [Button("Add Money")]
        protected void do_AddMoney() {
            // Recorded in the financial history as CHEAT.
            FinanceManager.Instance.Do_AddMoney(100000, FinancialHistoryType.CHEAT);
        }

        [Button("Add pension")]
        protected void do_AddPension() {
            var customer = new CustomerData(CustomerType.Pension, 1);
            CustomerManager.Instance.Do_AcceptNewCustomer(customer, null, false);
        }

        [Button("Add rider")]
        protected void do_AddRider() {
            var customer = new CustomerData(CustomerType.Rider, 0);
            CustomerManager.Instance.Do_AcceptNewCustomer(customer, null, false);
        }

        [Button("Add horse")]
        protected void do_AddHorse() {
            var horse = HorseManager.Instance.get_NewAvailableHorse();
            HorseManager.Instance.Do_BuyHorse(horse, null, null);
        }

        [Button("Add trainer")]
        protected void do_AddTrainer() {
            var trainer = new EmployeeData_Available(EmployeeType.Trainer, TimeManager.Instance.CurrentDay, 1);
            EmployeeManager.Instance.Do_HireEmployee(trainer, 1);
        }

        [Button("Add caregiver")]
        protected void do_AddCaregiver() {
            var caregiver = new EmployeeData_Available(EmployeeType.Caregiver, TimeManager.Instance.CurrentDay, 1);
            EmployeeManager.Instance.Do_HireEmployee(caregiver, 1);
        }

        [Button("Empty manure")]
        protected void do_EmptyManure() {
            foreach (var building in BuildingManager.Instance.Get_Buildings<Instance_ManureStorage>()) {
                building.Do_EmptyStorage();
            }
        }

        [Button("Fill hay and straw")]
        protected void do_FillHayAndStraw() {
            foreach (var building in BuildingManager.Instance.Get_Buildings<Instance_Storage>()) {
                // Adds exactly the space that is left, so every storage building ends up full.
                building.Do_AddResource(building.CapacityLeft);
            }
        }

        [Button("Create social media post")]
        protected void do_CreateSocialMediaPost() {
            CustomerManager.Instance.Do_AddNewSocialMediaPost();

            // Seeded with the current day, so repeated presses on the same day give the same
            // popularity. Next(6, 10) returns a value from 6 to 9.
            var rand = new System.Random(TimeManager.Instance.CurrentDay);
            var popularity = rand.Next(6, 10);
            CustomerManager.Instance.Do_ModifyPopularity(popularity);
        }

        #endregion
    }
}
