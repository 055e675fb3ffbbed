/*
 * Runs a character's behaviours one at a time from a queue. Each behaviour is dequeued and started
 * with on_BehaviourFinished as its callback, which sets the state to idle and plays the next one.
 * Steps that finish synchronously call back inside their own start, so a chain of such steps runs
 * recursively within one call.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace SELTAVEL {
public abstract class BehaviourController {
    public enum BehaviourState {Idle, Playing, Paused}

    protected CharacterInstance character;	
    protected BehaviourState currentState;
    protected Queue<Behaviour> behaviourQueue = new Queue<Behaviour> ();
    protected Behaviour currentBehaviour;

    public BehaviourController (CharacterInstance character) {
        this.character = character;
    }

	public abstract void Do_StartBehaviour ();

	public void Do_PauseBehaviour () {
		if (currentState == BehaviourState.Idle)
			return;
		if (currentState == BehaviourState.Paused)
			return;
		currentState = BehaviourState.Paused;
		currentBehaviour.Do_PauseBehaviour ();
	}

	/// <summary>
	/// Resuming restarts the current behaviour through its full start, not from where it paused.
	/// </summary>
	public void Do_ResumeBehaviour () {
		if (currentState == BehaviourState.Idle)
			return;
		if (currentState == BehaviourState.Playing)
			return;
		currentState = BehaviourState.Playing;
		currentBehaviour.Do_StartBehaviour (character, on_BehaviourFinished);
	}

    protected void do_StartBehaviour (Behaviour behaviour) {
        behaviourQueue.Clear ();
        behaviourQueue.Enqueue (behaviour);
        do_PlayNextBehaviour ();
    }

    protected void do_EnqueueBehaviour (params Behaviour[] behaviours) {
        foreach (Behaviour behaviour in behaviours) {
			behaviourQueue.Enqueue (behaviour);
		}
		// All given steps are queued before any of them starts; while a step is playing, they wait
		// behind it.
		if (currentState == BehaviourState.Idle)
			do_PlayNextBehaviour ();
    }

	protected void do_ClearQueue () {
		behaviourQueue.Clear ();
		// Pauses the current step, then forces the state to idle so that a later enqueue starts
		// playing again.
		Do_PauseBehaviour ();
		currentState = BehaviourState.Idle;
	}

    protected void do_PlayNextBehaviour () {
		if (behaviourQueue.Count == 0)
			return;
        currentState = BehaviourState.Playing;
        currentBehaviour = behaviourQueue.Dequeue ();
        currentBehaviour.Do_StartBehaviour (character, on_BehaviourFinished);
    }

    protected void on_BehaviourFinished () {
        currentBehaviour = null;
        currentState = BehaviourState.Idle;
        do_PlayNextBehaviour ();
    }
}
}
