/*
 * Base for one step of a character's behaviour. Do_StartBehaviour stores the character and the
 * completion callback, then runs the subclass's start; subclasses report completion through
 * do_FinishBehaviour.
 */
using UnityEngine;
namespace SELTAVEL {
public abstract class Behaviour {
  protected CharacterInstance character;
  protected System.Action onBehaviourFinished;

  public void Do_StartBehaviour (CharacterInstance character, System.Action onBehaviourFinished) {
    this.character = character;
    this.onBehaviourFinished = onBehaviourFinished;
    this.do_StartBehaviour ();
  }

	public virtual void Do_PauseBehaviour () {}

  protected abstract void do_StartBehaviour ();

	protected virtual void do_FinishBehaviour () {
    onBehaviourFinished?.Invoke ();
  }
}
}
