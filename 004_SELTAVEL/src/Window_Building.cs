/*
 * Abstract base for building windows. Do_SetWindow stores the building, shows its name, switches
 * each action button on or off from the building's state and quest unlocks, then rebuilds the
 * button layouts. Do_ShowWindow reruns that setup for the stored building, so the buttons match
 * the current state each time the window opens. Awake wires the five buttons: move and color close
 * the window and hand off to the building, destroy and construction open popups, and upgrade opens
 * Window_Upgrade on top. Subclasses call base.Do_SetWindow and can reuse get_CanUpgrade for the
 * upgrade price.
 */
namespace SELTAVEL
{
    using MHUtils;
    using UnityEngine;

    public abstract class Window_Building : Window
    {
        [Header("Building Window")]
        [SerializeField]
        private LocalizationText nameText;
        [SerializeField]
        protected MH_Button moveButton;
        [SerializeField]
        protected MH_Button colorButton;
        [SerializeField]
        protected MH_Button destroyButton;
        [SerializeField]
        protected MH_Button upgradeButton;
        [SerializeField]
        protected MH_Button constructionButton;
        [SerializeField]
        protected SimpleLayout[] buttonLayouts;

        protected readonly FinancialHistoryType upgradeType = FinancialHistoryType.Exp_Construction;

        /// <summary>
        /// Set only by Do_SetWindow and null until then; Do_ShowWindow skips its refresh while
        /// null, and every button handler assumes it is set.
        /// </summary>
        private Instance_Building building;

        /// <summary>
        /// Listeners are added once per component lifetime, so the five serialized buttons must be
        /// assigned in the inspector or Awake throws.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            this.moveButton.onButtonPressed.AddListener(this.on_MoveButton);
            this.colorButton.onButtonPressed.AddListener(this.on_ColorButton);
            this.destroyButton.onButtonPressed.AddListener(this.on_DestroyButton);
            this.upgradeButton.onButtonPressed.AddListener(this.on_UpgradeButton);
            this.constructionButton.onButtonPressed.AddListener(this.on_ConstructionButton);
        }

        public virtual void Do_SetWindow(Instance_Building building)
        {
            this.building = building;

            var data = building.Get_DataEntry();

            // The name label is optional and is skipped when unassigned; the buttons are not, and
            // are used without null checks.
            if (this.nameText != null)
            {
                this.nameText.Do_SetText(data.name);
            }

            // The move button depends only on the building's movement component; color, destroy
            // and construction also depend on the quest unlocks or the build timer.
            this.moveButton.gameObject.SetActive(building.Movement.Get_CanMove());

            // Color button
            this.colorButton.gameObject.SetActive(building.Get_CanBeColored() && Singleton<QuestManager>.Instance.Get_HasUnlock(UnlockType.Buildings_Paint));

            // Destroy button
            this.destroyButton.gameObject.SetActive(data.canBuild && Singleton<QuestManager>.Instance.Get_HasUnlock(data.buildUnlock));

            // Upgrade button
            this.upgradeButton.gameObject.SetActive(this.get_CanUpgrade(out int upCosts, out var upData));

            // Construction button
            this.constructionButton.gameObject.SetActive(this.building.BuildTimeLeft >=0);

            // Rebuild layouts
            for (int i = 0; i < this.buttonLayouts.Length; i++)
            {
                // Runs after every toggle so that each layout is built from the final set of
                // active buttons.
                this.buttonLayouts[i].BuildLayout();
            }
        }

        public override void Do_ShowWindow(bool delay, bool fromUp)
        {
            // Base showing runs first, then the window refills from the stored building, because
            // unlocks, build time or events may have changed since the last Do_SetWindow.
            base.Do_ShowWindow(delay, fromUp);

            if (this.building != null)
            {
                this.Do_SetWindow(this.building);
            }
        }

        public void Do_LogSaveData()
        {
            Singleton<SaveFileLog>.Instance.Do_Log(this.building);
        }

        /// <summary>
        /// Looks up the current entry and, when it has an upgradeTo target, prices the upgrade as
        /// target value minus current value, scaled by the active construction price event and
        /// rounded. Example: current value 1000, target 2500, multiplier 1.2 gives 1500 × 1.2 =
        /// 1800. data comes out as the target entry when pricing runs, otherwise as the current
        /// entry. Returns true only when the building's BuildTimeLeft is -1 and the quest manager
        /// grants the target's unlock for its stage and the highest shed stage.
        /// </summary>
        protected bool get_CanUpgrade(out int upgradeCosts, out BuildingDataEntry data)
        {
            data = BuildingDatabase.Get_Entry(this.building.TypeID);

            // No upgrade
            if (string.IsNullOrEmpty(data.upgradeTo))
            {
                // -1 marks "no upgrade" for callers that read the cost even when false is
                // returned.
                upgradeCosts = -1;
                return false;
            }

            var upData = BuildingDatabase.Get_Entry(data.upgradeTo);

            upgradeCosts = upData.value - data.value;
            if (upgradeCosts == -1) return false;

            // Multiply by event upgrade price change
            var mp = Singleton<EventManager>.Instance.Get_ActiveEventMultiplier(EventType.PriceChange_Construction);
            // Mathf.RoundToInt rounds a .5 result to the nearest even integer, so 1802.5 becomes
            // 1802.
            upgradeCosts = Mathf.RoundToInt(upgradeCosts * mp);
            
            data = upData;

            var highestShedStage = Singleton<BuildingManager>.Instance.Get_HighestShedStage();
            // -1 is the one value where the construction button is hidden (it shows for >= 0), so
            // an upgrade is offered only when no construction time is pending.
            return this.building.BuildTimeLeft == -1 && Singleton<QuestManager>.Instance.Get_HasBuildingUnlock(data.buildUnlock, data.stage, highestShedStage);
        }

        protected virtual void on_MoveButton()
        {
            // The window closes before the move starts.
            this.do_Close();

            this.building.Movement.Do_MoveGridObject();
        }

        protected virtual void on_ColorButton()
        {
            this.do_Close();

            this.building.Get_Color(out var color);
            this.building.Get_DefaultColor(out var defColor);

            // The picker starts at the building's current color, with its default color as the
            // second argument; Do_SetColor is passed for both callbacks, so either outcome goes
            // through the same setter.
            Singleton<ColorPicker>.Instance.Do_PickColor(color, defColor, this.building.Do_SetColor, this.building.Do_SetColor);
        }

        protected virtual void on_DestroyButton()
        {
            // Show confirmation
            Window_Popup.Show(new LocString("Localization_Buildings", "[CONSTRUCTION_DESTROY]"), () =>
            {
                Singleton<WindowManager>.Instance.Do_CloseWindow(this);
                // Logged before the instance is destroyed, while the building reference still
                // gives its TypeID.
                Analytics.Do_LogDestroyBuilding(this.building.TypeID);
                Singleton<BuildingManager>.Instance.Do_DestroyInstance(this.building);
                // The resource display refreshes after the destroy so it reflects the removed
                // building.
                Singleton<ResourceUI>.Instance.Do_UpdateResources();
            });
        }

        private void on_ConstructionButton()
        {
            // A BuildTimeLeft of 0 shows the "tomorrow" text; any other value shows BuildTimeLeft
            // + 1 as the day count, e.g. 2 shows "3". The second argument false goes to
            // Window_Popup.Show with the message.
            Window_Popup.Show(
                building.BuildTimeLeft == 0 ? 
                new LocString("Localization_Buildings", "[CONSTRUCTION_DURATION_TOMORROW]")
                :new LocString("Localization_Buildings", "[CONSTRUCTION_DURATION_LONGER]", new string[] { (building.BuildTimeLeft + 1).ToString() }), false);
        }

        private void on_UpgradeButton()
        {
            // The upgrade window is added on top and gets the same building; this window is not
            // closed here.
            Singleton<WindowManager>.Instance.Do_AddWindow<Window_Upgrade>().Do_SetWindow(this.building);
        }
    }
}
