/*
 * Detail panel for the selected shed entry. It fills in the name, blueprint, new-or-upgrade label,
 * costs, size, build time and description, and forwards the build button to the stored callback.
 * Do_SetEmpty blanks every field and disables the button when the list is empty.
 */
using UnityEngine;
using TMPro;
using MHUtils;
using UnityEngine.UI;

namespace SELTAVEL
{
	public class Window_Shed_BuildingView : MonoBehaviour
	{
		[SerializeField] LocalizationText nameText;
		[SerializeField] RawImage blueprintImage;
		[SerializeField] Texture2D emptyBlueprintTexture;
		[SerializeField] GameObject isNewBuildingText;
		[SerializeField] GameObject isUpgradeText;
		[SerializeField] TextMeshProUGUI constructionCostsText;
		[SerializeField] TextMeshProUGUI weeklyCostsText;
		[SerializeField] TextMeshProUGUI sizeText;
		[SerializeField] LocalizationText timeText;
		[SerializeField] MH_Button buildButton;
		[SerializeField] LocalizationText descriptionText;

		private BuildingDataEntry dataEntry;
		private System.Action<BuildingDataEntry> onBuild;

		private void Awake()
		{
			buildButton.onButtonPressed.AddListener(on_BuildButton);	
		}

		public void Do_SetView(BuildingDataEntry dataEntry, Texture2D blueprint, System.Action<BuildingDataEntry> onBuild)
		{
			this.dataEntry = dataEntry;
			this.onBuild = onBuild;

			float priceChange = Singleton<EventManager>.Instance.Get_ActiveEventMultiplier(EventType.PriceChange_Construction);
			int baseCosts = BuildingDatabase.Get_BuildCost(dataEntry.typeID);

			nameText.Do_SetText(dataEntry.name);
			blueprintImage.texture = blueprint;

			isNewBuildingText.SetActive(!dataEntry.isUpgraded);
			isUpgradeText.SetActive(dataEntry.isUpgraded);
			
			// Uses the same multiplier and rounding as Window_Shed.Do_Build, so the price shown
			// matches the price charged; 1000 × 1.2 shows 1200.
			constructionCostsText.text = MoneyUI.Do_FormatMoney(Mathf.RoundToInt(baseCosts * priceChange), "green");
			weeklyCostsText.text = MoneyUI.Do_FormatMoney(dataEntry.weeklyCosts, "green");
			sizeText.text = dataEntry.sizeString;

			// A buildTime of 0 or less, including -1, shows "immediate"; 1 uses the singular text;
			// above 1 uses the plural text with the number filled in, so 3 shows "3".
			timeText.Do_SetText(dataEntry.buildTime <= 0 ? new LocString("Localization_Windows", "[WIN_SHED_BUILDTIME_IMMEDIATE]") :
				dataEntry.buildTime == 1 ? new LocString("Localization_Windows", "[WIN_SHED_BUILDTIME_ONE]") :
				dataEntry.buildTime > 1 ? new LocString("Localization_Windows", "[WIN_SHED_BUILDTIME_PLURAL]", dataEntry.buildTime.ToString()) : null);
				
			descriptionText.Do_SetText(dataEntry.buildDescription);

			buildButton.Do_SetInputEnabled(true, true);
		}

		public void Do_SetEmpty()
		{
			Debug.Log("EMPTY");

			nameText.Do_SetText(LocString.Null);
			blueprintImage.texture = emptyBlueprintTexture;
			isNewBuildingText.SetActive(false);
			isUpgradeText.SetActive(false);
			constructionCostsText.text = string.Empty;
			weeklyCostsText.text = string.Empty;
			sizeText.text = string.Empty;
			timeText.Do_SetText(LocString.Null);
				
			descriptionText.Do_SetText(LocString.Null);

			// The button is disabled because there is no entry to build.
			buildButton.Do_SetInputEnabled(false, true);
		}

		private void on_BuildButton()
		{
			onBuild?.Invoke(dataEntry);
		}
	}
}
