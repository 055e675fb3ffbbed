/*
 * Models a deliveryman who gathers deliveries while not leaving and greets with a speed or normal
 * dialogue and a blue marker. On delivery it records the batch and adds its hay and straw to the
 * buildings.
 */
using System.Collections.Generic;
using MHUtils;
using UnityEngine;

namespace SELTAVEL {
  public class CharacterInstance_Deliveryman : CharacterInstance_Human {
    bool isSpeedDelivery;
    List<Delivery> deliveries = new List<Delivery>();

    #region CharacterInstance_Deliveryman
    public bool Get_IsSpeedDelivery() {
      return isSpeedDelivery;
    }

    /// <summary>
    /// Returns false once leaving, so the caller can tell the batch wasn't taken. The speed flag is
    /// OR-ed, so a single speed batch marks the whole visit as speed.
    /// </summary>
    public bool Do_AddDeliveries(bool isSpeedDelivery, IEnumerable<Delivery> deliveries) {
      if (isLeaving) return false;
      this.isSpeedDelivery |= isSpeedDelivery;
      this.deliveries.AddRange(deliveries);
      return true;
    }

    public override void Do_StartBehaviour() {
      isLeaving = false;
      Do_DialogueRoutine(do_getDialogue(isSpeedDelivery), ExclemationState.Blue, do_deliver, null, do_deliver, null, true);
    }

    Dialogue do_getDialogue(bool isSpeedDelivery) {
      return new Dialogue(isSpeedDelivery ? new LocString("Localization_Events", "[DELIVERY_DIALOGUE_0]") : new LocString("Localization_Events", "[DELIVERY_DIALOGUE_1]"));
    }
    void do_deliver() {
      Singleton<ScheduleManager_Delivery>.Instance.Do_SaveDelivery(isSpeedDelivery, deliveries);
      
      int hayAmount = 0;
      int strawAmount = 0;
      // Only Hay and Straw are summed; other storage types are saved but not added. Example:
      // batches of 10 hay, 5 straw and 3 hay add 13 hay and 5 straw.
      foreach (Delivery delivery in deliveries) {
        if (delivery.type == StorageType.Hay) hayAmount += delivery.amount;
        else if (delivery.type == StorageType.Straw) strawAmount += delivery.amount;
      }

      Debug.Log($"Delivering {hayAmount} hay");
      Debug.Log($"Delivering {strawAmount} straw");
      Singleton<BuildingManager>.Instance.Do_AddResources(hayAmount, StorageType.Hay);
      Singleton<BuildingManager>.Instance.Do_AddResources(strawAmount, StorageType.Straw);
    }
    #endregion
  }
}
