using UnityEngine;

namespace Beldato.Common
{
    /// <summary>
    /// The creature's stats that its behaviours read: how fast it walks and turns, and how long it
    /// idles between walks. Sits on the creature next to its Common_WanderScript.
    /// </summary>
    public class AIStats : MonoBehaviour
    {
        [Tooltip("Walk speed in units per second.")]
        public float walkSpeed = 1.5f;
        [Tooltip("Turn speed in degrees per second.")]
        public float turnSpeed = 90f;
        [Tooltip("The creature walks only while facing within this many degrees of its target; beyond it, it turns on the spot.")]
        public float walkAngle = 45f;
        [Tooltip("Idle time range in seconds, between arriving and picking the next point.")]
        public Vector2 idleTimeRange = new Vector2(1f, 4f);
        [Tooltip("Distance at which a target counts as reached.")]
        public float arriveDistance = 0.25f;

        public float Get_IdleTime() => Random.Range(idleTimeRange.x, idleTimeRange.y);
    }
}
