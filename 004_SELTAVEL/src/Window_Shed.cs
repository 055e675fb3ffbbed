/*
 * Runs the shed window: it lists the buildings that can be built at the shed's stage, shows
 * details for the selected one, and starts building or upgrading it. Do_SetWindow fills the layout
 * with one listing per entry and preselects the first; listings and the detail view call back into
 * on_BuildListingSelected and on_StartBuildSelected. The static Do_Build and Do_Upgrade apply the
 * construction price-change multiplier, ask for a mortgage split through Window_MortgageSlider
 * when the cost is not zero, then charge the mortgaged part and the cash remainder separately.
 * While enabled, the window holds a MortgageUI money token that it returns on disable.
 */
using MHUtils;
using NaughtyAttributes;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace SELTAVEL
{
	public class Window_Shed : Window_Building
	{
		[Header("Shed")]
		[SerializeField] private Window_Shed_BuildingView buildView;
		[SerializeField] private Window_Shed_BuildingListing listingPrefab;
		[SerializeField] private SimpleLayout listingLayout;
		[SerializeField] private Texture2D[] blueprintImages;
		[SerializeField] private Texture2D defaultBlueprint;
		[SerializeField] private MH_Button tileButton;
		
		/// <summary>
		/// Filled by do_SetOverview so that on_BuildListingSelected can update the highlight of
		/// every listing.
		/// </summary>
		private List<Window_Shed_BuildingListing> listings = new List<Window_Shed_BuildingListing>();
		private ActionToken showMortgageToken;

		protected override void Awake()
		{
			base.Awake();
			
			tileButton.onButtonPressed.AddListener(on_TileButton);
		}

		protected override void OnEnable()
		{
			base.OnEnable();

			// The token is refreshed into this field so OnDisable can return the same one.
			Singleton<MortgageUI>.Instance.showMoneyTokens.Do_RefreshToken(ref showMortgageToken);
		}

		private void OnDisable()
		{
			ActionToken.Do_Return(ref showMortgageToken);
		}

		/******************** PUBLIC METHODS ********************/

		public void Do_SetWindow(Instance_Shed shed)
		{
			base.Do_SetWindow(shed);

			// Which entries are buildable depends on the stage in this shed's own data entry.
			IEnumerable<BuildingDataEntry> entries =  BuildingDatabase.Get_BuildableEntries(shed.Get_DataEntry().stage);
			do_SetOverview(entries);

			tileButton.gameObject.SetActive(true);
		}

		/******************** PRIVATE METHODS ********************/

		private Texture2D get_BlueprintImage(string typeID)
		{
			// Matches textures by asset name: typeID "stable" looks for "blueprint_stable". If
			// nothing matches, defaultBlueprint is used.
			foreach(Texture2D t in blueprintImages)
			{
				if(t.name == "blueprint_" + typeID)
				{
					return t;
				}
			}

			return defaultBlueprint;
		}

		private void do_SetOverview(IEnumerable<BuildingDataEntry> data)
		{
			// With no entries the layout is still rebuilt and the detail view is cleared, and
			// nothing is preselected.
			if(FrankUtility.Get_IsEmptyCollection(data))
			{
				listingLayout.BuildLayout();
				buildView.Do_SetEmpty();
				return;
			}

			Window_Shed_BuildingListing listing;
			foreach(BuildingDataEntry d in data)
			{
				listing = Instantiate(listingPrefab, listingLayout.RectTransform);
				listings.Add(listing);

				listing.Do_SetListing(d, get_BlueprintImage(d.typeID), on_BuildListingSelected);
			}

			// The layout is built once all listings exist; then the first entry is selected, which
			// highlights its listing and fills the detail view.
			listingLayout.BuildLayout();
			on_BuildListingSelected(data.First());
		}

		private void on_BuildListingSelected(BuildingDataEntry dataEntry)
		{
			foreach(Window_Shed_BuildingListing l in listings)
			{
				// Each listing compares the typeID itself and shows or hides its own selection
				// circle.
				l.Do_SetSelected(dataEntry.typeID);
			}

			buildView.Do_SetView(dataEntry, get_BlueprintImage(dataEntry.typeID), on_StartBuildSelected);
		}

		private void on_StartBuildSelected(BuildingDataEntry dataEntry)
		{
			// Upgrade entries go through the building selector instead of free placement.
			if(dataEntry.isUpgraded)
			{
				Do_Upgrade(dataEntry);
			}
			else
			{
				Do_Build(dataEntry);
			}

			// The shed closes as soon as the flow starts, before any placement or payment has
			// happened.
			do_Close();
		}

		private void Update()
		{
			// Debug builds only: pressing Space loads every database entry into the listing.
			if(Debug.isDebugBuild && Input.GetKeyDown(KeyCode.Space))
			{
				IEnumerable<BuildingDataEntry> entries =  BuildingDatabase.Get_AllEntries();
				do_SetOverview(entries);
			}
		}

		public static void Do_Build(BuildingDataEntry dataEntry, System.Action<Instance_Building> onPlace = null, System.Action onCancel = null, bool isFree = false)
		{
			float priceChange = Singleton<EventManager>.Instance.Get_ActiveEventMultiplier(EventType.PriceChange_Construction);
			// A base cost of 1000 with a 1.2 multiplier gives 1200; isFree then overrides it to 0.
			int costs = Mathf.RoundToInt(BuildingDatabase.Get_BuildCost(dataEntry.typeID) * priceChange);

			if(isFree)
			{
				costs = 0;
			}

			// The preview is created with the target typeID; both cancel paths destroy it again.
			Instance_Building previewBuilding = Singleton<BuildingManager>.Instance.Get_NewBuilding(dataEntry.typeID, dataEntry.buildTime, dataEntry.typeID);
			// The first callback destroys the preview and reports cancel; the second goes on to
			// payment, skipping the mortgage slider when the cost is 0.
			Singleton<GridObjectPlacer>.Instance.Do_MoveGridObject(previewBuilding,
				() => {
					Singleton<BuildingManager>.Instance.Do_DestroyInstance(previewBuilding);
					onCancel?.Invoke();
				},
				() => {
					if(costs == 0)
					{
						onPlaced(0);
					}
					else
					{
						// The mortgage slider splits the cost, and cancelling it also removes the
						// preview.
						Singleton<WindowManager>.Instance.Do_AddWindow<Window_MortgageSlider>(false).Do_SetWindow(costs, (mortgageAmount) => onPlaced(mortgageAmount), () => {
							Singleton<BuildingManager>.Instance.Do_DestroyInstance(previewBuilding);
							onCancel?.Invoke();
						});
					}

					return;


				});

			void onPlaced(int mortgageAmount)
			{

				// The mortgaged amount is charged first and the rest is paid in cash; costs 1200
				// with a 500 mortgage subtracts 700.
				Singleton<FinanceManager>.Instance.Do_PayWithMortgage(mortgageAmount, FinancialHistoryType.Exp_Construction);
				Singleton<FinanceManager>.Instance.Do_SubtractMoney(costs - mortgageAmount, FinancialHistoryType.Exp_Construction);

				Instance_Building newB;
				// A buildTime of -1 keeps the preview as the finished building. Any other value
				// replaces it with an "under_construction" building at the same grid position and
				// rotation, carrying the build time and the target typeID.
				if(dataEntry.buildTime == -1)
				{
					newB = previewBuilding;
				}
				else
				{
					GridArea area = previewBuilding.Movement.Get_GridArea();
					Singleton<BuildingManager>.Instance.Do_DestroyInstance(previewBuilding);
					newB = Singleton<BuildingManager>.Instance.Get_NewBuilding("under_construction", dataEntry.buildTime, dataEntry.typeID);
					newB.Movement.Do_SetGridPosition(area.gridPosition);
					newB.Movement.Do_SetRotation(area.gridRotation);
				}

				Singleton<SoundEffects>.Instance.Do_PlaySFX(SoundEffects.Type.Build);
				Analytics.Do_LogNewBuilding(dataEntry.typeID);
				Singleton<LogicManager>.Instance.Do_SaveFlag(dataEntry.typeID, true);

				onPlace?.Invoke(newB);
			}
		}

		public static void Do_Upgrade(BuildingDataEntry dataEntry, bool isFree = false)
		{
			float priceChange = Singleton<EventManager>.Instance.Get_ActiveEventMultiplier(EventType.PriceChange_Construction);
			int costs = Mathf.RoundToInt(BuildingDatabase.Get_BuildCost(dataEntry.typeID) * priceChange);

			// Restricts the selector to buildings of the upgradeFrom type; the chosen building is
			// passed to the overload below, which handles pricing.
			Singleton<UpgradeSelector>.Instance.Do_StartSelector((Instance_Building building) =>
				{
					Do_Upgrade(dataEntry, building, isFree);
				}, null, new string[] {dataEntry.upgradeFrom});
		}

		public static void Do_Upgrade(BuildingDataEntry dataEntry, Instance_Building building, bool isFree = false)
		{
			float priceChange = Singleton<EventManager>.Instance.Get_ActiveEventMultiplier(EventType.PriceChange_Construction);
			int costs = Mathf.RoundToInt(BuildingDatabase.Get_BuildCost(dataEntry.typeID) * priceChange);

			if(isFree)
			{
				costs = 0;
			}

			if(costs == 0)
			{
				onUpgradeConfirmed(0);
			}
			else
			{
				// No cancel callback is passed for the upgrade slider.
				Singleton<WindowManager>.Instance.Do_AddWindow<Window_MortgageSlider>(false).Do_SetWindow(costs, (mortgageAmount) => onUpgradeConfirmed(mortgageAmount), null);
			}

			void onUpgradeConfirmed(int mortgageAmount)
			{
				Singleton<FinanceManager>.Instance.Do_PayWithMortgage(mortgageAmount, FinancialHistoryType.Exp_Construction);
				Singleton<FinanceManager>.Instance.Do_SubtractMoney(costs - mortgageAmount, FinancialHistoryType.Exp_Construction);

				Singleton<SoundEffects>.Instance.Do_PlaySFX(SoundEffects.Type.Build);
				Analytics.Do_LogUpgradeBuilding(dataEntry.upgradeFrom, dataEntry.typeID);

				// The upgrade starts only after payment, using the entry's build time and its new
				// typeID.
				building.Do_StartUpgrading(dataEntry.buildTime, dataEntry.typeID);

				Singleton<LogicManager>.Instance.Do_SaveFlag(dataEntry.typeID, true);
			}
		}

		private void on_TileButton()
		{
			// Closes the shed before handing control to tile placement.
			do_Close();
			Singleton<GridTilePlacer>.Instance.Do_StartPlacing();
		}
	}
}
