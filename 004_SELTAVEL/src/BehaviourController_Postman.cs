/*
 * Queues a fixed visit: spawn, walk to any mailbox, a wait of 3, then despawn. A pathfinding error
 * clears the pending steps and pauses the current one instead.
 */
using UnityEngine;

namespace SELTAVEL {
public class BehaviourController_Postman : BehaviourController {
	public BehaviourController_Postman (CharacterInstance character) : base (character) {}

	public override void Do_StartBehaviour () {
		do_EnqueueBehaviour (
			new Behaviour_Spawn (false),
			Behaviour_Action.SetInteractable (true),
			Behaviour_Action.SetDialogue (null),
			new Behaviour_FindBuilding (typeof (Instance_Mailbox), null, on_Error),
			new Behaviour_Wait (3),
			Behaviour_Action.SetDialogue (null),
			new Behaviour_Despawn ()
		);
	}

	private void on_Error () {
		do_ClearQueue ();
		do_EnqueueBehaviour ();
	}
}
}
