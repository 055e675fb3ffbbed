/*
 * Offers the upgrade of a building. It looks up the entry the building upgrades to and shows it
 * with a matching blueprint image. Confirming hands the target entry and the current building to
 * Window_Shed.Do_Upgrade and closes the window. A building with no upgrade target is logged by
 * type and the window closes at once.
 */
using MHUtils;
using UnityEngine;

namespace SELTAVEL
{
    public class Window_Upgrade : Window
    {
        [SerializeField] Window_Shed_BuildingView buildingView;
        [SerializeField] Texture2D[] blueprintImages;
        [SerializeField] Texture2D defaultBlueprint;

        Instance_Building building;

        public void Do_SetWindow(Instance_Building building)
        {
            this.building = building;
            BuildingDataEntry dataEntry = building.Get_DataEntry();

            if (string.IsNullOrEmpty(dataEntry.upgradeTo))
            {
                Debug.LogError(dataEntry.typeID);
                do_Close();
                return;
            }

            // From here dataEntry is the target building, not the current one.
            dataEntry = BuildingDatabase.Get_Entry(dataEntry.upgradeTo);
            buildingView.Do_SetView(dataEntry, get_BlueprintImage(dataEntry.typeID), do_StartUpgrade);
        }

        Texture2D get_BlueprintImage(string typeID)
        {
            foreach (Texture2D texture2D in blueprintImages)
            {
                // Matches by texture name, so type "X" needs a texture named "blueprint_X";
                // without one defaultBlueprint is shown.
                if(texture2D.name == "blueprint_" + typeID)
                {
                    return texture2D;
                }
            }

            return defaultBlueprint;
        }

        void do_StartUpgrade(BuildingDataEntry dataEntry)
        {
            Window_Shed.Do_Upgrade(dataEntry, building, false);
            
            do_Close();
        }
    }
}
