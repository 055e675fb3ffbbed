/*
 * Drives the horse's Animator parameters for flying, walking, idle, eating and head shaking, using
 * the animator from GameTimeAnimator. It also shows the shadow object for every pose except
 * flying. Each pose method sets StateOn and a State value from HorseStates; walking and idle share
 * the Walk state and differ only in Vertical. Neigh plays a sound through HorseSoundManager and
 * changes no parameters.
 */
using MHUtils;
using NaughtyAttributes;
using UnityEngine;

namespace SELTAVEL
{
    public class HorseAnimator : GameTimeAnimator
    {
        [SerializeField] GameObject shadow = null;

        protected override void Awake()
        {
            base.Awake();
            animator.SetInteger("LastState", 2);
        }

        [NaughtyAttributes.Button("Start flying")]
        public void Do_StartFlying()
        {
            // Flying uses the KnockedOut state and hides the shadow.
            animator.SetBool("StateOn", true);
            animator.SetInteger("LastState", 2);
            animator.SetInteger("State", (int)HorseStates.KnockedOut);
            shadow.SetActive(false);
        }

        [NaughtyAttributes.Button("Start walking")]
        public void Do_StartWalking()
        {
            animator.SetBool("StateOn", true);
            animator.SetInteger("LastState", 2);
            animator.SetInteger("State", (int)HorseStates.Walk);
            animator.SetFloat("Vertical", 1f);
            shadow.SetActive(true);
        }

        [NaughtyAttributes.Button("Set Idle")]
        public void Do_SetIdle()
        {
            animator.SetBool("StateOn", true);
            // Idle is the Walk state with Vertical 0. Unlike the walk and fly methods, it leaves
            // LastState as it was.
            animator.SetInteger("State", (int)HorseStates.Walk);
            animator.SetFloat("Vertical", 0f);
            shadow.SetActive(true);
        }

        [NaughtyAttributes.Button("Eat")]
        public void Do_Eat()
        {
            animator.SetBool("StateOn", true);
            animator.SetInteger("State", (int)HorseStates.HeadDown);
            shadow.SetActive(true);
        }

        [NaughtyAttributes.Button("Head shake")]
        public void Do_HeadShake()
        {
            animator.SetBool("StateOn", true);
            animator.SetInteger("State", (int)HorseStates.HeadShake);
            shadow.SetActive(true);
        }

        [NaughtyAttributes.Button("Neigh")]
        public void Do_Neigh()
        {
            Singleton<HorseSoundManager>.Instance.Do_PlayNeigh(transform);
        }
    }
}
