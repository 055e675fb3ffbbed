/*
 * Turns the character toward a world point and finishes when the model's turn callback fires. The
 * Transform overload copies the position once, so later movement of that transform isn't followed.
 */
using UnityEngine;

namespace SELTAVEL {
  public class Behaviour_Turn : Behaviour {
    Vector3 target;

    #region Behaviours_Turn
    public Behaviour_Turn(Vector3 target) {
      this.target = target;
    }
    public Behaviour_Turn(Transform target) {
      this.target = target.position;
    }
    protected override void do_StartBehaviour() {
      character.CharacterModel.Do_Turn(target, do_FinishBehaviour);
    }
    #endregion
  }
}
