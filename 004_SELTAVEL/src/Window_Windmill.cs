/*
 * Fills a windmill's building window and adds a revenue line taken from its building data entry.
 */
using TMPro;
using UnityEngine;

namespace SELTAVEL
{
    public class Window_Windmill : Window_Building
    {
        //------------------------------------------------------------------
        // Serialized
        //------------------------------------------------------------------
        [Header("Windmill")]
        [SerializeField] TextMeshProUGUI revenueText = null;

        //------------------------------------------------------------------
        // Methods
        //------------------------------------------------------------------
        public void Do_SetWindow(Instance_Decoration_Windmill windmill)
        {
            base.Do_SetWindow(windmill);
            BuildingDataEntry dataEntry = BuildingDatabase.Get_Entry(windmill.TypeID);
            // The weekly cost is multiplied by -4, so a weekly cost of -25 shows as 100.
            revenueText.text = MoneyUI.Do_FormatMoney(dataEntry.weeklyCosts * - 4, true);
        }
    }
}
