/*
 * Drives a dog model's animator: walking or running speed, plus one-off actions such as digging or
 * sniffing, chosen either by type or at random by weight. Each action resets the animator, sets an
 * integer parameter, and waits a fixed time through the TimeManager. It then clears the integer
 * and calls the completion callback. Actions run as Behaviour routines of the base model.
 */
using MHUtils;
using System;
using UnityEngine;

namespace SELTAVEL
{
    public class CharacterModel_Dog : CharacterModel
    {
        // Serialized vars
        //  Components & Properties
        [Header("Dog Model")]
        [SerializeField] private Animator animator;
        [SerializeField] private HorseParticles particles;

        // Public vars
        public HorseParticles Particles => particles;
        // Private vars
        private bool isRunning = false;
        /// <summary>
        /// Each entry gives the value written to ActionType_int, the weight used by random picks,
        /// and the duration passed to Routine_InvokeAction. Beg has weight 0, so the random pick
        /// never chooses it; it plays only when asked for by type.
        /// </summary>
        private DogAction[] dogActions = new DogAction[]
        {
            new DogAction(ActionType.Dig, 4, 3, 5f),
            new DogAction(ActionType.Pee, 8, 2, 3f),
            new DogAction(ActionType.Poo, 9, 1, 7f),
            new DogAction(ActionType.Shake, 10, 5, 3f),
            new DogAction(ActionType.Sniff, 11, 5, 5f),
            new DogAction(ActionType.Yawn, 12, 5, 5f),
            new DogAction(ActionType.Beg, 2, 0, 4f),
        };


        /// <summary>
        /// Running halves the time per tile, from 0.85 to 0.425.
        /// </summary>
        protected override float get_MoveTimePerTile()
        {
            if (!isRunning)
            {
                return 0.85f;
            }

            return 0.425f;
        }

        #region Character
        public override void Do_ResetCharacter()
        {
            base.Do_ResetCharacter();

            // A value of 0 on both parameters is the idle state that do_PlayDogAction and
            // on_MoveEnd also return to.
            animator.SetFloat("Movement_f", 0f);
            animator.SetInteger("ActionType_int", 0);
        }
        #endregion


        #region Actions
        public void Do_SetIsRunning(bool isRunning)
        {
            this.isRunning = isRunning;
        }
        /// <summary>
        /// Looks up the first table entry with that type; if none matches, nothing plays and
        /// onComplete is never called.
        /// </summary>
        public void Do_PlayDogAction(ActionType type, Action onComplete)
        {
            for (int i = 0; i < dogActions.Length; i++)
            {
                if (dogActions[i].actionType != type)
                {
                    continue;
                }

                do_PlayDogAction(dogActions[i], onComplete);
                return;
            }
        }
        /// <summary>
        /// With toCamera, the dog first turns to face the main camera and starts the action only
        /// when the turn has finished.
        /// </summary>
        public void Do_PlayDogAction(ActionType type, bool toCamera, Action onComplete)
        {
            if (!toCamera)
            {
                Do_PlayDogAction(type, onComplete);
                return;
            }

            Do_Turn(Camera.main.transform.position, () => Do_PlayDogAction(type, onComplete));
        }
        /// <summary>
        /// Weighted pick: total weight is 21, and a roll of 10 skips Dig (3), Pee (2) and Poo (1),
        /// then lands on Shake, since 10 - 6 = 4 is below its weight of 5.
        /// </summary>
        public void Do_PlayRandomDogAction(Action onComplete)
        {
            // Get total weight
            int totalWeight = 0;
            for (int i = 0; i < dogActions.Length; i++)
            {
                totalWeight += dogActions[i].randomWeight;
            }

            // Get action
            int chosenWeight = UnityEngine.Random.Range(0, totalWeight);
            // Subtracting each weight walks the roll through consecutive ranges; entries with
            // weight 0 are passed over because no roll is below 0.
            for (int i = 0; i < dogActions.Length; i++)
            {
                if (chosenWeight < dogActions[i].randomWeight)
                {
                    do_PlayDogAction(dogActions[i], onComplete);
                    return;
                }
                chosenWeight -= dogActions[i].randomWeight;
            }
        }
        #endregion


        /// <summary>
        /// Resetting first stops a movement blend or earlier action from mixing with the new one.
        /// After action.duration, the routine restores 0 and calls onComplete.
        /// </summary>
        private void do_PlayDogAction(DogAction action, Action onComplete)
        {
            Do_ResetCharacter();
            animator.SetInteger("ActionType_int", action.parameterIndex);

            var routine = Singleton<TimeManager>.Instance.Routine_InvokeAction(action.duration, () =>
            {
                animator.SetInteger("ActionType_int", 0);
                onComplete?.Invoke();
            });
            Do_PlayRoutine(RoutineType.Behaviour, routine);

        }
        protected override void on_MoveStart()
        {
            // Movement_f is 0.5 for walking and 1 for running.
            animator.SetFloat("Movement_f", isRunning ? 1f : 0.5f);
        }
        protected override void on_MoveEnd(bool isFinalStop)
        {
            animator.SetFloat("Movement_f", 0f);
        }



        #region Classes
        [Serializable]
        public class DogAction
        {
            public ActionType actionType;
            public int parameterIndex;
            public int randomWeight;
            public float duration;

            public DogAction(ActionType actionType, int parameterIndex, int randomWeight, float duration)
            {
                this.actionType = actionType;
                this.parameterIndex = parameterIndex;
                this.randomWeight = randomWeight;
                this.duration = duration;
            }
        }

        public enum ActionType
        {
            Dig,
            Pee,
            Poo,
            Shake,
            Sniff,
            Yawn,
            Beg,
        }
        #endregion
    }
}
