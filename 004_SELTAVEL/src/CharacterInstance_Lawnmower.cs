/*
 * Mows grass cell by cell: it walks to a grass position, removes the grass there, pauses, and
 * starts over with a fresh list until no grass is left, and then simply stops.
 */
using MHUtils;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace SELTAVEL
{
    public class CharacterInstance_Lawnmower : CharacterInstance
    {
        public override void Do_StartBehaviour()
        {
            IEnumerable<Vector2Int> positions = Singleton<GrassManager>.Instance.Get_GrassPositions();

            if (FrankUtility.Get_IsEmptyCollection(positions))
            {
                return;
            }

            CharacterModel.Do_FindAndFollowPath(do_CutGrass, null, positions.ToArray());
        }

        private void do_CutGrass()
        {
            Vector2Int position = CharacterModel.Get_GridPosition();
            Singleton<GrassManager>.Instance.Do_RemoveGrass(position);

            // Restarting asks again for the grass positions, so grass added or removed in the
            // meantime is taken into account.
            CharacterModel.Do_PlayRoutine(CharacterModel.RoutineType.Behaviour, Singleton<TimeManager>.Instance.Routine_InvokeAction(1, Do_StartBehaviour));
        }
    }
}
