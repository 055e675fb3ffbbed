/*
 * A step that runs a delegate and finishes at once, so the controller moves on within the same
 * call. The static factories build steps that change the character's model when they run.
 */
using UnityEngine;
using UnityEngine.Events;

namespace SELTAVEL {
public class Behaviour_Action : Behaviour {
    private System.Action action;

    public Behaviour_Action (System.Action action) {
        this.action = action;
    }

    public static Behaviour_Action SetVisible (bool visible) {
        Behaviour_Action behaviour = null;
        // The lambda reads the local behaviour, which is assigned on the next line. By run time it
        // holds this step, and Do_StartBehaviour has already set its character.
        System.Action action = () => {behaviour.character.CharacterModel.Do_SetVisible (visible);};
        behaviour = new Behaviour_Action (action);
        return behaviour;
    }

    public static Behaviour_Action SetDialogue (Dialogue dialogue) {
      return new Behaviour_Action (() => {});
    }
	
    public static Behaviour_Action SetInteractable (bool isInteractable) {
        Behaviour_Action behaviour = null;
        System.Action action = () => {behaviour.character.CharacterModel.Do_SetInteractable (isInteractable);};
        behaviour = new Behaviour_Action (action);
        return behaviour;
    }

    public static Behaviour_Action SetExclemation (ExclemationState state) {
		Behaviour_Action behaviour = null;
		System.Action action = () => {behaviour.character.CharacterModel.Do_SetExclemationState (state);};
		behaviour = new Behaviour_Action (action);
		return behaviour;
	}


    protected override void do_StartBehaviour () {
        // A null action still finishes the step.
        action?.Invoke ();
        do_FinishBehaviour ();
    }
}
}
