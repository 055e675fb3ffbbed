/*
 * Walks the character to the nearest spawner entrance point, then plays its despawn. The first
 * finish, after the path ends or after a pathfinding error, starts the exit. The second finish
 * reports completion and then self-destructs the character.
 */
using System.Linq;
using MHUtils;
using UnityEngine;

namespace SELTAVEL {
public class Behaviour_Despawn : Behaviour_FindPath {
    private bool hasReachedExit = false;

    public Behaviour_Despawn () : base (null, null) {
        targetPositions = CharacterSpawner.Instance.Get_EntrancePoints ().ToArray ();
    }

    #region Behaviour
    /// <summary>
    /// Once the exit has been reached, a restart after pausing replays the exit instead of
    /// pathfinding.
    /// </summary>
    protected override void do_StartBehaviour () {
        if (hasReachedExit == false) {
            base.do_StartBehaviour ();
            return;
        }
        do_MoveToExit ();
    }

    protected override void do_FinishBehaviour () {
        if (hasReachedExit) {
            base.do_FinishBehaviour ();
            character.Do_SelfDestruct ();
            return;
        }
        hasReachedExit = true;
        do_MoveToExit ();
    }
    #endregion Behaviour

    #region Methods
    private void do_MoveToExit () {
      character.Do_Despawn (null, do_FinishBehaviour);
    }
    #endregion Methods
}
}
