/*
 * Animates a human model through animator booleans for walking, running, waving, texting and
 * riding. The base model's movement and turning hooks keep the walking flag on across a whole
 * move. Waving is a timed routine that turns the model to face the camera first.
 */
using MHUtils;
using System;
using UnityEngine;

namespace SELTAVEL
{
    public class CharacterModel_Human : CharacterModel
    {
        // Serialized vars
        //  Components
        [Header("Human Character")]
        [SerializeField] private Animator animator;

        // Private vars
        private bool isWalking;


        #region Character
        /// <summary>
        /// The Button attribute also lets this reset be run from the Inspector; it clears every
        /// animator flag this class sets.
        /// </summary>
        [NaughtyAttributes.Button("Reset character")]
        public override void Do_ResetCharacter()
        {
            base.Do_ResetCharacter();

            animator.SetBool("isRunning", false);
            animator.SetBool("isWalking", false);
            animator.SetBool("isWaving", false);
            animator.SetBool("isTexting", false);
            animator.SetBool("isRiding", false);
        }
        /// <summary>
        /// Turns to the main camera and waves for 2, then waits 1 more before onComplete; both
        /// waits run through TimeManager.Routine_InvokeAction as Behaviour routines.
        /// </summary>
        public void Do_Wave(Action onComplete)
        {
            Do_Turn(Camera.main.transform.position, () =>
            {
                animator.SetBool("isWaving", true);
                Do_PlayRoutine(RoutineType.Behaviour, Singleton<TimeManager>.Instance.Routine_InvokeAction(2f, () =>
                {
                    animator.SetBool("isWaving", false);
                    Do_PlayRoutine(RoutineType.Behaviour, Singleton<TimeManager>.Instance.Routine_InvokeAction(1f, onComplete));
                }));
            });
        }
        [NaughtyAttributes.Button("Start riding")]
        public void Do_StartRiding()
        {
            // Riding stays on until Do_ResetCharacter clears it.
            animator.SetBool("isRiding", true);
        }
        #endregion


        protected override void on_MoveStart()
        {
            isWalking = true;
            animator.SetBool("isWalking", true);
        }
        protected override void on_MoveEnd(bool isFinalStop)
        {
            // Intermediate stops between tiles leave the walk animation running, so it does not
            // switch off at each tile.
            if (!isFinalStop)
            {
                return;
            }

            isWalking = false;
            animator.SetBool("isWalking", false);
        }
        /// <summary>
        /// A turn plays the walk animation. When the turn ends, the animation is switched off only
        /// if no move is in progress, so a turn in the middle of a path keeps walking.
        /// </summary>
        protected override void on_TurnStart(float deltaAngle)
        {
            animator.SetBool("isWalking", true);
        }
        protected override void on_TurnEnd()
        {
            if (isWalking)
            {
                return;
            }

            animator.SetBool("isWalking", false);
        }
    }
}
