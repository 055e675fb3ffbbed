/*
 * Reports how many ride blocks a trainer gets across all fields, and when pressed opens the
 * employee window with the camera following the trainer.
 */
using System.Collections.Generic;
using UnityEngine;
using MHUtils;

namespace SELTAVEL
{
    public class CharacterInstance_Employee_Trainer : CharacterInstance_Employee
    {
        public int Get_RideBlocksToday()
        {
            int rideBlocks = 0;

            IEnumerable<Instance_Field> fields = MHUtils.Singleton<BuildingManager>.Instance.Get_Buildings<Instance_Field>();
            foreach (var field in fields)
            {
                rideBlocks += RideBlock.Get_TrainerBlocks(EmployeeData, field.Get_RideBlocks());

                // The cap is checked after adding, so the total can pass it: two fields giving 5
                // each against a cap of 8 return 10.
                if(rideBlocks >= RideBlock.blocksPerDay)
                {
                    break;
                }
            }

            return rideBlocks;
        }

        public override void On_Pressed()
        {
            MHUtils.Singleton<CameraControls>.Instance.Do_TrackTransform(CharacterModel.transform, 0.8f);
            MHUtils.Singleton<WindowManager>.Instance.Do_AddWindow<Window_Employee>(false).Do_SetWindow(this);
        }
    }
}
