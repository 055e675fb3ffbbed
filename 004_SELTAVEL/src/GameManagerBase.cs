/*
 * Runs the farm's daily cycle and moves the game state between the scene's managers and a
 * SaveFile. On_StartOfDay and On_EndOfDay pass each day event to the managers in a fixed order.
 * do_CreateSaveFile writes every manager's state into one SaveFile, and do_LoadSaveFile reads a
 * save back in much the same order, stopping at a point set by LoadType. Subclasses decide where
 * the save comes from and when do_StartSimulation begins the day cycle. Tokens taken while
 * disabling colliders in non-simulated loads are kept in disableColliders and handed back when the
 * object is destroyed.
 */
using MHUtils;
using UnityEngine;
using Newtonsoft.Json;
using NaughtyAttributes;
using System.Diagnostics.CodeAnalysis;

namespace SELTAVEL {
    public abstract class GameManagerBase : Singleton<GameManagerBase>, IStartOfDay, IEndOfDay {
        /// <summary>
        /// The key this object's own data is stored under in the SaveFile; do_CreateSaveFile and
        /// do_LoadSaveFile must use the same key or the data will not be found on load.
        /// </summary>
        const string dataKey = "gamemanager";

        [SerializeField]
        protected FadeScreen fadeScreen;
        [SerializeField]
        protected EditorSaveFile newSaveFile;

        /// <summary>
        /// Collects the tokens from GridObject.Do_DisableColliders and
        /// CharacterModel.Do_DisableColliders during loads that are not Simulated. OnDestroy hands
        /// them back.
        /// </summary>
        private ActionTokenGroup disableColliders = new ActionTokenGroup();

        /// <summary>
        /// Sets how much of a save do_LoadSaveFile applies. NONE reads no data. Barebones stops
        /// after buildings. Static reads everything but keeps interaction off and colliders
        /// disabled. Simulated reads everything with interaction on.
        /// </summary>
        protected enum LoadType {
            NONE,
            Simulated,
            Static,
            Barebones
        }

        /// <summary>
        /// Stored under "company_name" and holds "Stable Success" until it is changed or read from
        /// a save.
        /// </summary>
        protected SavableString companyName = new SavableString("company_name", "Stable Success");
        protected SavableList_String completedLessons = new SavableList_String("completed_lessons");

        protected GameManagerBase() {
        }

        protected override void Awake() {
            base.Awake();

            // Starts on a black screen so the scene stays hidden until do_LoadSaveFile calls
            // Do_FadeIn. The null check lets a scene run with no FadeScreen assigned.
            fadeScreen?.Do_ShowBlack();
        }

        protected override void OnDestroy() {
            base.OnDestroy();

            // Hands back any tokens that do_LoadSaveFile took when it disabled colliders.
            disableColliders.Do_Return();
        }

        public string Get_CompanyName() {
            return companyName.value;
        }

        /// <summary>
        /// Builds a new snapshot on every call. Nothing is cached, so two calls on the same frame
        /// return separate SaveFile objects.
        /// </summary>
        public SaveFile Get_Save() {
            return do_CreateSaveFile();
        }

        public void Do_ChangeCompanyName(string name) {
            companyName.value = name;
        }

        /// <summary>
        /// Does nothing here. Each subclass decides whether and where the game state is written.
        /// </summary>
        public virtual void Do_SaveGameState() {
        }

        /// <summary>
        /// Because this is async void, callers such as do_StartSimulation do not wait for it.
        /// Everything after the building upgrade check runs only once that check completes.
        /// </summary>
        public virtual async void On_StartOfDay(int day) {
            Analytics.Do_LogStartOfDay();

            EnvironmentManager.Instance.On_StartOfDay(day);
            GrassManager.Instance.On_StartOfDay(day);
            TimeUI.Instance.Do_UpdateDate();
            ResourceUI.Instance.On_StartOfDay(day);

            BuildingManager.Instance.On_StartOfDay(day);
            // Events, quests, schedules, finance and characters start their day only after the
            // upgrade check is done, so they see the upgraded buildings.
            await BuildingManager.Instance.Do_UpgradeCheck();

            EventManager.Instance.On_StartOfDay(day);
            QuestManager.Instance.On_StartOfDay(day);

            ScheduleManager_Delivery.Instance.On_StartOfDay(day);
            ScheduleManager_Manure.Instance.On_StartOfDay(day);
            ScheduleManager_Mail.Instance.On_StartOfDay(day);
            ScheduleManager_Realtor.Instance.On_StartOfDay(day);
            ScheduleManager_Hoofsmith.Instance.On_StartOfDay(day);
            ScheduleManager_Doctor.Instance.On_StartOfDay(day);
            ScheduleManager_Grandma.Instance.On_StartOfDay(day);

            FinanceManager.Instance.On_StartOfDay(day);

            HorseManager.Instance.On_StartOfDay(day);
            CharacterManager.Instance.On_StartOfDay(day);
            CustomerManager.Instance.On_StartOfDay(day);
            EmployeeManager.Instance.On_StartOfDay(day);

            SpecialEventManager.Instance.On_StartOfDay(day);

            // Runs last, so the lessons check sees the results of every manager's day start.
            await do_CheckNewCompletedLessons();
        }

        /// <summary>
        /// Fully synchronous. The image cache is cleared only after every manager and the UI have
        /// handled the day end.
        /// </summary>
        public virtual void On_EndOfDay(int day) {
            Analytics.Do_LogEndOfDay();

            EventManager.Instance.On_EndOfDay(day);
            BuildingManager.Instance.On_EndOfDay(day);

            CharacterManager.Instance.On_EndOfDay(day);
            HorseManager.Instance.On_EndOfDay(day);
            EmployeeManager.Instance.On_EndOfDay(day);
            CustomerManager.Instance.On_EndOfDay(day);

            QuestManager.Instance.On_EndOfDay(day);

            ScheduleManager_Delivery.Instance.On_EndOfDay(day);
            ScheduleManager_Manure.Instance.On_EndOfDay(day);
            ScheduleManager_Mail.Instance.On_EndOfDay(day);
            ScheduleManager_Realtor.Instance.On_EndOfDay(day);
            ScheduleManager_Hoofsmith.Instance.On_EndOfDay(day);
            ScheduleManager_Doctor.Instance.On_EndOfDay(day);
            ScheduleManager_Grandma.Instance.On_EndOfDay(day);

            FinanceManager.Instance.On_EndOfDay(day);

            SpecialEventManager.Instance.On_EndOfDay(day);

            AvatarSpeech.Instance.On_EndOfDay(day);
            WindowManager.Instance.On_EndOfDay(day);
            ImageCache.Do_ClearCache();
        }

        /// <summary>
        /// The save header holds the current day and the level from LevelManager, stamped with the
        /// moment of saving.
        /// </summary>
        protected virtual SaveFileInfo get_SaveInfo() {
            // Get level
            int dayLevel = LevelManager.Instance.Get_Level();

            SaveFileInfo info = new SaveFileInfo(
                TimeManager.Instance.CurrentDay,
                dayLevel
            );
            info.Do_SetSaveDate();

            return info;
        }

        /// <summary>
        /// Writes the header first, then this object's own data under dataKey, then each manager in
        /// turn, all into the same SaveFile.
        /// </summary>
        protected virtual SaveFile do_CreateSaveFile() {
            SaveFile saveFile = new SaveFile();

            get_SaveInfo().Do_WriteData(saveFile);

            ReadWriteUtility.Do_WriteData(dataKey, this, saveFile);

            IDGenerator.Instance.Do_WriteData(saveFile);
            TimeManager.Instance.Do_WriteData(saveFile);

            GridManager.Instance.Do_WriteData(saveFile);

            GrassManager.Instance.Do_WriteData(saveFile);
            TileManager.Instance.Do_WriteData(saveFile);

            CharacterManager.Instance.Do_WriteData(saveFile);
            HorseManager.Instance.Do_WriteData(saveFile);
            EmployeeManager.Instance.Do_WriteData(saveFile);

            BuildingManager.Instance.Do_WriteData(saveFile);

            ScheduleManager_Delivery.Instance.Do_WriteData(saveFile);
            ScheduleManager_Manure.Instance.Do_WriteData(saveFile);
            ScheduleManager_Mail.Instance.Do_WriteData(saveFile);
            ScheduleManager_Realtor.Instance.Do_WriteData(saveFile);
            ScheduleManager_Hoofsmith.Instance.Do_WriteData(saveFile);
            ScheduleManager_Doctor.Instance.Do_WriteData(saveFile);
            ScheduleManager_Grandma.Instance.Do_WriteData(saveFile);

            FinanceManager.Instance.Do_WriteData(saveFile);
            LogicManager.Instance.Do_WriteData(saveFile);

            QuestManager.Instance.Do_WriteData(saveFile);
            EventManager.Instance.Do_WriteData(saveFile);

            CustomerManager.Instance.Do_WriteData(saveFile);

            LevelManager.Instance.Do_WriteData(saveFile);

            return saveFile;
        }

        /// <summary>
        /// A null or empty save becomes a new game built from newSaveFile. on_StartNewSave then
        /// runs at whichever exit is reached (NONE, Barebones or the end), and always after the
        /// data that exit has read. For example, a null save with Static reads every manager from
        /// newSaveFile, disables grid object and character colliders, and then sets the default
        /// tiles.
        /// </summary>
        protected virtual void do_LoadSaveFile(SaveFile saveFile, LoadType loadType) {
            bool isNewGame = false;
            if (saveFile == null || saveFile.Get_IsEmpty()) {
                isNewGame = true;
                saveFile = newSaveFile.Get();
            }

            // The game can be interacted with only in Simulated loads.
            GameInteractable.Do_SetEnabled(loadType == LoadType.Simulated);

            fadeScreen?.Do_FadeIn();

            // With NONE the method returns before reading any data. It only sets interaction,
            // fades in and possibly starts a new save.
            if (loadType == LoadType.NONE) {
                if (isNewGame) {
                    on_StartNewSave();
                }
                return;
            }

            // The first argument is false only for Barebones.
            WallState.Do_SetWallState(loadType != LoadType.Barebones, WallState.Value.FullUp);

            ReadWriteUtility.Do_ReadData(dataKey, this, saveFile);

            IDGenerator.Instance.Do_ReadData(saveFile);
            // The second argument is true for every load type except Simulated.
            TimeManager.Instance.Do_ReadData(saveFile, loadType != LoadType.Simulated);

            EnvironmentManager.Instance.Do_ReadData(saveFile);

            GridManager.Instance.Do_ReadData(saveFile);

            GrassManager.Instance.Do_ReadData(saveFile);
            TileManager.Instance.Do_ReadData(saveFile);

            CharacterManager.Instance.Do_ReadData(saveFile);
            HorseManager.Instance.Do_ReadData(saveFile);
            EmployeeManager.Instance.Do_ReadData(saveFile);

            BuildingManager.Instance.Do_ReadData(saveFile);

            // Runs after BuildingManager has read its data, so the buildings just loaded are
            // included.
            if (loadType != LoadType.Simulated) {
                GridObject.Do_DisableColliders(ref disableColliders);
            }

            // Barebones stops here. Schedules, finance, logic, quests, events, customers, level,
            // path finding and the time UI are not loaded.
            if (loadType == LoadType.Barebones) {
                if (isNewGame) {
                    on_StartNewSave();
                }
                return;
            }

            ScheduleManager_Delivery.Instance.Do_ReadData(saveFile);
            ScheduleManager_Manure.Instance.Do_ReadData(saveFile);
            ScheduleManager_Mail.Instance.Do_ReadData(saveFile);
            ScheduleManager_Realtor.Instance.Do_ReadData(saveFile);
            ScheduleManager_Hoofsmith.Instance.Do_ReadData(saveFile);
            ScheduleManager_Doctor.Instance.Do_ReadData(saveFile);
            ScheduleManager_Grandma.Instance.Do_ReadData(saveFile);

            FinanceManager.Instance.Do_ReadData(saveFile);
            LogicManager.Instance.Do_ReadData(saveFile);

            QuestManager.Instance.Do_ReadData(saveFile);
            EventManager.Instance.Do_ReadData(saveFile);

            CustomerManager.Instance.Do_ReadData(saveFile);

            LevelManager.Instance.Do_ReadData(saveFile);

            // Path finding is set up only after the grid, tiles and buildings have all been read.
            PathFinding.Instance.Do_Initialize();

            TimeUI.Instance.Do_UpdateTime();
            TimeUI.Instance.Do_UpdateDate();
            // Every full load resets the time speed to 1.0.
            TimeManager.Instance.Do_SetTimeMultiplier(1.0f);

            if (loadType != LoadType.Simulated) {
                CharacterModel.Do_DisableColliders(ref disableColliders);
            }

            // The new-save hook runs after every manager holds data; the base version only sets
            // the default tiles.
            if (isNewGame) {
                on_StartNewSave();
            }
        }

        /// <summary>
        /// The base version only waits one frame. GameManager_GameSimulation replaces it with a
        /// real lessons check.
        /// </summary>
        protected virtual async Awaitable do_CheckNewCompletedLessons() {
            await Awaitable.NextFrameAsync();
        }

        /// <summary>
        /// Starts the day cycle at the day read from the save, without waiting for the async start
        /// of day to finish.
        /// </summary>
        protected void do_StartSimulation() {
            int day = TimeManager.Instance.CurrentDay;
            On_StartOfDay(day);
        }

        protected virtual void on_StartNewSave() {
            TileManager.Instance.Do_SetDefaultTiles();
        }
    }
}
