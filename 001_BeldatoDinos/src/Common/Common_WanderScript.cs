using UnityEngine;

namespace Beldato.Common
{
    /// <summary>
    /// Walks the creature to random points of its wander manager's area at its AIStats speed, turning
    /// toward each point first, idles there for a while and picks the next. Moves only across the
    /// ground plane (x, z) and turns only about the world up; Common_SurfaceRotation sets height and tilt.
    /// </summary>
    public class Common_WanderScript : MonoBehaviour
    {
        private AIStats stats;
        private Common_WanderManager wanderManager;
        private Vector3 target;
        private float idleUntil;
        private bool isIdle = true;

        public Vector3 Get_Target() => target;
        public bool Get_IsIdle() => isIdle;
        public Common_WanderManager Get_WanderManager() => wanderManager;

        /// <summary> Moves the creature to another manager's area. </summary>
        public void Do_SetWanderManager(Common_WanderManager manager)
        {
            if (wanderManager != null) wanderManager.Do_Unregister(this);
            wanderManager = manager;
            if (wanderManager != null) wanderManager.Do_Register(this);
            do_PickTarget();
        }

        private void Start()
        {
            stats = GetComponent<AIStats>();
            if (stats == null) stats = gameObject.AddComponent<AIStats>();
            if (wanderManager == null)
            {
                // The manager above the creature, else the first one in the scene.
                Common_WanderManager manager = GetComponentInParent<Common_WanderManager>();
                Do_SetWanderManager(manager != null ? manager : FindFirstObjectByType<Common_WanderManager>());
            }
        }

        private void OnDestroy()
        {
            if (wanderManager != null) wanderManager.Do_Unregister(this);
        }

        private void do_PickTarget()
        {
            if (wanderManager == null) return;
            target = wanderManager.Get_RandomPoint();
            isIdle = false;
        }

        private void Update()
        {
            if (wanderManager == null || stats == null) return;
            if (isIdle)
            {
                if (Time.time >= idleUntil) do_PickTarget();
                return;
            }

            Vector3 position = transform.position;
            Vector3 toTarget = new Vector3(target.x - position.x, 0f, target.z - position.z);
            if (toTarget.magnitude <= stats.arriveDistance)
            {
                isIdle = true;
                idleUntil = Time.time + stats.Get_IdleTime();
                return;
            }

            // Turn about the world up toward the target, at most turnSpeed degrees per second.
            Vector3 forward = transform.forward;
            float heading = Mathf.Atan2(forward.x, forward.z) * Mathf.Rad2Deg;
            float wanted = Mathf.Atan2(toTarget.x, toTarget.z) * Mathf.Rad2Deg;
            float delta = Mathf.DeltaAngle(heading, wanted);
            float turn = Mathf.Clamp(delta, -stats.turnSpeed * Time.deltaTime, stats.turnSpeed * Time.deltaTime);
            transform.rotation = Quaternion.AngleAxis(turn, Vector3.up) * transform.rotation;

            // Walk straight to the target once facing it, so the path stays inside the area.
            if (Mathf.Abs(delta - turn) <= stats.walkAngle)
            {
                Vector3 flat = new Vector3(position.x, 0f, position.z);
                Vector3 next = Vector3.MoveTowards(flat, new Vector3(target.x, 0f, target.z), stats.walkSpeed * Time.deltaTime);
                transform.position = new Vector3(next.x, position.y, next.z);
            }
        }
    }
}
