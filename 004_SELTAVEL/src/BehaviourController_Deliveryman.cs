/*
 * Drives a delivery character. After spawning, it walks to storages for the type of the last
 * pending delivery, unloads what fits, waits, and repeats until the list is empty, then despawns.
 * Each search step queues the next steps from inside a running step, so the new steps only append
 * behind it.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace SELTAVEL {
public class BehaviourController_Deliveryman : BehaviourController {
	private bool isSpeedDelivery;
	private List<Delivery> deliveries;

	public BehaviourController_Deliveryman (CharacterInstance character, bool isSpeedDelivery, IEnumerable<Delivery> deliveries) : base (character) {
		this.isSpeedDelivery = isSpeedDelivery;
		this.deliveries = deliveries.ToList ();
	}

	public override void Do_StartBehaviour () {
		do_EnqueueBehaviour (
			new Behaviour_Spawn (false),
			Behaviour_Action.SetInteractable (true),
			Behaviour_Action.SetDialogue (get_Dialogue1 ()),
			new Behaviour_Action (do_FindNextStorage)
		);
	}

	private Dialogue get_Dialogue1 () {
		LocString text = isSpeedDelivery ? new LocString ("Localization_Events", "[DELIVERY_DIALOGUE_0]") : new LocString ("Localization_Events", "[DELIVERY_DIALOGUE_1]");
		return new Dialogue (text);
	}

	private Dialogue get_Dialogue2 () {
		LocString text = new LocString ("Localization_Events", "[DELIVERY_DIALOGUE_3]");
		return new Dialogue (text);
	}

	private void do_FindNextStorage () {
		if (deliveries.Count == 0) {
			do_EnqueueBehaviour (
				Behaviour_Action.SetDialogue (get_Dialogue2 ()),
				new Behaviour_Despawn ()
			);
			return;
		}
		else {
			Delivery delivery = deliveries.Last ();
			IEnumerable<Instance_Storage> storages = BuildingManager.Instance.Get_Storages (delivery.type);
			do_EnqueueBehaviour (
				new Behaviour_FindBuilding (storages.ToArray (), on_StorageReached)
			);
		}
	}

	private void on_StorageReached (Instance_Building building) {
		if (building is not Instance_Storage storage)
			return;
		// Moves every delivery of the storage's type into it while space lasts; RemoveAt followed
		// by i-- keeps the index on the item that shifted down.
		for (int i=0; i<deliveries.Count; i++) {
			if (storage.CapacityLeft == 0) {
				break;
			}
			if (storage.StoredType == deliveries[i].type) {
				if (storage.CapacityLeft >= deliveries[i].amount) {
					storage.Do_AddResource (deliveries[i].amount);
					deliveries.RemoveAt (i);
					i--;
				}
				else {
					// The amount is reduced before adding, while CapacityLeft still holds the
					// pre-add value; e.g. 6 free for a delivery of 8 leaves 2 pending and fills
					// the storage.
					deliveries[i].amount -= storage.CapacityLeft;
					storage.Do_AddResource (storage.CapacityLeft);
					break;
				}
			}
		}
		do_EnqueueBehaviour (
			new Behaviour_Turn (building.Movement.Get_MiddlePoint ()),
			new Behaviour_Wait (4),
			new Behaviour_Action (do_FindNextStorage)
		);
	}
}
}
