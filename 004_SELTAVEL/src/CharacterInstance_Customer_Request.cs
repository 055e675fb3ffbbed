/*
 * Runs a walk-in customer who takes a character slot, shows a blue marker and waits to be pressed
 * until a deadline based on difficulty. Pressing opens a dialogue whose answer accepts or declines
 * the customer before despawning. Timing out ignores the customer instead.
 */
using MHUtils;
using UnityEngine;

namespace SELTAVEL {
  public class CharacterInstance_Customer_Request : CharacterInstance_Customer {
    bool hasRequested;

    #region CharacterInstance_Customer_Request
    public override void Do_StartBehaviour() {
      Do_Spawn(true, on_SlotReached);
    }

    void on_SlotReached() {
      CharacterModel.Do_SetInteractable(true);
      CharacterModel.Do_SetExclemationState(ExclemationState.Blue);

      // The deadline is the current hour and minute step plus 18 to 72 minute steps. Mathf.Lerp
      // clamps the percentage to 0..1. Example: a percentage of 0.5 gives 45 steps.
      GameTime stopTime = new GameTime(Singleton<TimeManager>.Instance.CurrentTime.Hour, Singleton<TimeManager>.Instance.CurrentTime.MinuteStep);
      int customerMinuteSteps = Mathf.RoundToInt(Mathf.Lerp(18f, 72f, customer.CustomerDifficulty.PercentageValue));
      stopTime.Do_AddMinuteSteps(customerMinuteSteps);

      timedActionToken = Singleton<TimeManager>.Instance.timedActionKeeper.Get_TimedAction(stopTime, on_RequestTimeOut);
    }

    void on_RequestTimeOut() {
      CharacterModel.Do_SetInteractable(false);
      CharacterModel.Do_SetExclemationState(ExclemationState.NONE);
      Singleton<CustomerManager>.Instance.Do_IgnoreNewCustomer(customer);
      Do_Despawn();
    }

    /// <summary>
    /// Runs only once, guarded by hasRequested. Cancelling the token first keeps on_RequestTimeOut
    /// from despawning the customer mid-dialogue.
    /// </summary>
    void do_Request() {
      hasRequested = true;
      TimedActionToken.Do_Cancel(ref timedActionToken);
      CharacterModel.Do_SetInteractable(false);
      CharacterModel.Do_SetExclemationState(ExclemationState.NONE);
      bool isAcceptingCustomer = false;
      DialogueOption yesOption = new DialogueOption(new LocString("Localization", "[YES]"), new Dialogue(new LocString("Localization_Customers", "[CUSTOMER_REQUEST_RESPONSE_YES]")));
      DialogueOption noOption = new DialogueOption(new LocString("Localization", "[NO]"), new Dialogue(new LocString("Localization_Customers", "[CUSTOMER_REQUEST_RESPONSE_NO]")));
      Dialogue startDialogue;
      if (customer.CustomerType == CustomerType.Rider) {
        startDialogue = new Dialogue(new LocString("Localization_Customers", "[CUSTOMER_REQUEST_RIDER_0]"));
        startDialogue.playerResponses.Add(yesOption);
        startDialogue.playerResponses.Add(noOption);
      }   
      else {
        int customerAmount = customer.HorseCount;
        int availableCapacity = Singleton<BuildingManager>.Instance.Get_AvailableHorseCapacity();

        startDialogue = new Dialogue(
          customerAmount == 1 ? new LocString("Localization_Customers", "[CUSTOMER_REQUEST_PENSION_SINGLE_0]")
          : new LocString("Localization_Customers", "[CUSTOMER_REQUEST_PENSION_PLURAL_0]", customer.HorseCount.ToString())
          );

        // With too little free capacity the only reply is the full option. That option isn't
        // yesOption, so the dialogue always ends in a decline.
        if (customerAmount > availableCapacity) {
          DialogueOption unavailableOption = new DialogueOption(new LocString("Localization_Customers", "[CUSTOMER_REQUEST_OPTION_FULL]"),
            new Dialogue(new LocString("Localization_Customers", "[CUSTOMER_REQUEST_RESPONSE_NO]"))
            );
          startDialogue.playerResponses.Add(unavailableOption);
        }
        else {
          startDialogue.playerResponses.Add(yesOption);
          startDialogue.playerResponses.Add(noOption);
        }
      }

      // The response callback keeps the last chosen option, compared by reference. When the
      // dialogue ends, a yes goes to Do_AcceptNewCustomer, which despawns from its callback;
      // anything else declines and despawns at once.
      Singleton<AvatarSpeech>.Instance.Do_PlayDialogue(this, startDialogue, () => {
        if (isAcceptingCustomer) Singleton<CustomerManager>.Instance.Do_AcceptNewCustomer(customer, (accepted, customer) => { Do_Despawn(); });
        else {
          Singleton<CustomerManager>.Instance.Do_DeclineNewCustomer(customer);
          Do_Despawn();
        }
      }, false, (response) => isAcceptingCustomer = (response == yesOption));
    }
    #endregion

    #region OnPressedValues
    public override void On_Pressed() {
      if (hasRequested) return;
      do_Request();
    }
    #endregion
  }
}
