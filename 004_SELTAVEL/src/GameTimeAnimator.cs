using UnityEngine;

namespace SELTAVEL
{
    /// <summary>
    /// An animator that plays at the game's time multiplier and stops while game time is paused.
    /// With listenToPause off it keeps playing at normal speed through a pause, as a horse being
    /// carried by the player does.
    /// </summary>
    public class GameTimeAnimator : MonoBehaviour
    {
        [SerializeField] protected Animator animator;

        private bool listenToPause = true;

        protected virtual void Awake()
        {
            TimeManager.onTimePauseChange.AddListener(on_TimeChange);
            TimeManager.onTimeMultiplierChange.AddListener(on_TimeChange);
            do_UpdateSpeed();
        }

        protected virtual void OnDestroy()
        {
            TimeManager.onTimePauseChange.RemoveListener(on_TimeChange);
            TimeManager.onTimeMultiplierChange.RemoveListener(on_TimeChange);
        }

        public void Do_SetListenToPause(bool listenToPause)
        {
            this.listenToPause = listenToPause;
            do_UpdateSpeed();
        }

        private void do_UpdateSpeed()
        {
            if (animator == null)
                return;
            animator.speed = listenToPause ? TimeManager.StaticTimeMultiplier : 1f;
        }

        private void on_TimeChange(bool isPaused)
        {
            do_UpdateSpeed();
        }

        private void on_TimeChange()
        {
            do_UpdateSpeed();
        }
    }
}
