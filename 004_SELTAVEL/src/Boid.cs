/*
 * Steers one 2D agent each frame by combining obstacle avoidance, flocking forces from the other
 * agents and random noise, then turns, moves and wraps it inside a fixed area. Do_Simulate runs
 * the steps in order: get_AvoidanceVector casts rays around the heading, get_TargetVector sums
 * separation, alignment and cohesion, do_RotateTowards eases the heading toward the result,
 * do_MoveForward advances along it and do_WrapPosition brings it back into the box. The heading is
 * held in degrees in direction, counterclockwise from up, with directionVector as its unit vector,
 * and do_RotateTowards updates both together. Do_SetStartValues places the agent and gives it a
 * random heading and its starting speed.
 */
using System.Collections.Generic;
using UnityEngine;
using SELTAVEL;
using MHUtils;

namespace SELTAVEL
{
    public class Boid : MonoBehaviour
    {
        [SerializeField] private Transform rotateTransform;
        /// <summary>
        /// Child markers whose local positions are set each frame to the separation, alignment,
        /// cohesion and final heading vectors; Do_SetStartValues hides them.
        /// </summary>
        [SerializeField] private Transform seperationPointer;
        [SerializeField] private Transform alignmentPointer;
        [SerializeField] private Transform cohesionPointer;
        [SerializeField] private Transform directionPointer;

        [SerializeField] private LayerMask raycastMask;
        /// <summary>
        /// Offsets in degrees from the current heading, tried in array order; only a clear ray at
        /// index 0 counts as the unobstructed path, and later entries are fallbacks.
        /// </summary>
        [SerializeField] private float[] raycastAngles;

        [SerializeField] private Transform raycastTest;
        /// <summary>
        /// The agent's own collider, which do_Raycast ignores along with anything touching it.
        /// </summary>
        [SerializeField] private Collider2D collider;

        /// <summary>
        /// Unit vector of the heading, (0,1) rotated counterclockwise by direction; other agents
        /// read it for alignment.
        /// </summary>
        public Vector2 directionVector { get; private set; } = Vector2.zero;

        private const float acceleration = 0.5f;
        private float currentSpeed = 1f;
        /// <summary>
        /// Always twice minSpeed, so 0.6 once Do_SetStartValues sets minSpeed to 0.3.
        /// </summary>
        private float maxSpeed => minSpeed * 2f;
        private float minSpeed = 1f;
        /// <summary>
        /// Half-width in degrees of the cone ahead in which neighbours count for alignment and
        /// cohesion, 220 degrees in all.
        /// </summary>
        private const float viewAngle = 110;
        /// <summary>
        /// Multiplied by Time.deltaTime to give the LerpAngle fraction, so at 60 fps each frame
        /// covers about 3.3% of the remaining turn.
        /// </summary>
        private const float turnSpeed = 2f;

        private const float avoidanceRange = 2f;
        private const float seperationRange = 3f;
        private const float alignmentRange = 5f;
        /// <summary>
        /// Neighbour distances in units: separation uses every agent within 3, alignment those in
        /// view within 5, cohesion those in view within 7.
        /// </summary>
        private const float cohesionRange = 7f;

        private const float avoidanceFactor = 3f;
        private const float seperationFactor = 3f;
        private const float alignmentFactor = 1f;
        private const float cohesionFactor = 1f;
        private const float noiseFactor = 1f;

        /// <summary>
        /// Heading in degrees, counterclockwise from up, on the same scale as Vector2.SignedAngle.
        /// </summary>
        private float direction;
        private bool debug;

        public Vector2 Get_Position()
        {
            return new Vector2(transform.localPosition.x, transform.localPosition.y);
        }

        public float Get_Rotation()
        {
            return direction;
        }

        public void Do_SetStartValues(Vector2 startPosition)
        {
            // Turns on the Debug.DrawLine rays drawn while checking for obstacles.
            debug = true;
            seperationPointer.gameObject.SetActive(false);
            alignmentPointer.gameObject.SetActive(false);
            cohesionPointer.gameObject.SetActive(false);
            directionPointer.gameObject.SetActive(false);
            transform.localPosition = startPosition;
            direction = UnityEngine.Random.Range(0f, 360f);
            // Lerping from direction to itself leaves the heading unchanged but refreshes
            // directionVector and the visual rotation.
            do_RotateTowards(direction);
            // Speed starts at this minimum, giving a 0.3 to 0.6 range.
            minSpeed = 0.3f;
            currentSpeed = minSpeed;
        }

        private void OnDrawGizmos()
        {
        }

        public void Do_Simulate(List<Boid> boids)
        {
            bool isAvoiding;
            Vector2 avoidanceVector = get_AvoidanceVector(out isAvoiding);
            Vector2 targetVector = get_TargetVector(boids);
            Vector2 noise = get_Noise();

            // While avoiding, flocking and noise are dropped so the escape direction alone decides
            // the turn; otherwise the clear forward ray is added to them.
            Vector2 nextDir = avoidanceVector;
            if (!isAvoiding)
                nextDir = nextDir + targetVector + noise;

            // Turning is eased, so nextDir only pulls the heading part of the way this frame.
            do_RotateTowards(nextDir);
            do_MoveForward();
            do_WrapPosition();

            directionPointer.localPosition = directionVector;
        }

        private static readonly Vector2 up = Vector2.up;
        private static readonly Vector2 zero = Vector2.zero;

        private Vector2 get_AvoidanceVector(out bool isAvoiding)
        {
            // Fallback when every ray is blocked or raycastAngles is empty: straight back, scaled
            // by 3, with isAvoiding left true.
            Vector2 avoidanceVector = -directionVector * avoidanceFactor;
            
            isAvoiding = true;
            for (int i = 0; i < raycastAngles.Length; i++)
            {
                bool hasRaycast = do_Raycast(raycastAngles[i], out Vector2 rayDirection);
                
                if (debug)
                    Debug.DrawLine(
                        transform.position, 
                        new Vector3(transform.position.x + rayDirection.x, transform.position.y + rayDirection.y, transform.position.z),
                        hasRaycast ? Color.red : Color.green);

                if (hasRaycast)
                    continue;

                // The first unblocked ray wins; its length is avoidanceRange, 2.
                avoidanceVector = rayDirection;
                // Only a clear ray at index 0 counts as not avoiding, returning that ray at length
                // 2 for the caller to add flocking to.
                isAvoiding = i != 0;

                if (!isAvoiding)
                    break;
                
                // A clear fallback ray is tripled: if rays 0 and 1 hit and ray 2 is clear, ray 2
                // is returned at length 6.
                avoidanceVector = avoidanceVector * avoidanceFactor;
                break;
            }

            return avoidanceVector;
        }

        private Vector2 get_TargetVector(List<Boid> boids)
        {
            Vector2 seperationVector = zero; int seperationAmount = 0;
            Vector2 alignmentVector = zero; int alignmentAmount = 0;
            Vector2 cohesionVector  = zero; int cohesionAmount = 0;
            
            Vector2 pos = Get_Position();
            for (int i = 0; i < boids.Count; i++)
            {
                if (boids[i] == this)
                    continue;
                
                Vector2 otherPos = boids[i].Get_Position();
                float distance = Vector2.Distance(pos, otherPos);

                // Separation counts neighbours in every direction, weighted by 1/distance: one at
                // distance 2 adds a unit vector away scaled by 0.5, one at distance 1 adds the
                // full unit vector.
                if (distance < seperationRange)
                {
                    seperationVector += (pos - otherPos).normalized / distance;
                    seperationAmount++;
                }

                float angle = get_Angle(pos, otherPos);
                float diff = Mathf.DeltaAngle(direction, angle);

                // Neighbours more than 110 degrees off the heading, such as one directly behind at
                // 180, are skipped for cohesion and alignment only.
                if (diff > viewAngle || diff < -viewAngle)
                        continue;

                if (distance < cohesionRange) {
                    cohesionVector += otherPos;
                    cohesionAmount++;
                }

                if (distance < alignmentRange) {
                    alignmentVector += boids[i].directionVector;
                    alignmentAmount++;
                }
            }

            // Each term is averaged only if it had contributors; otherwise it stays zero and adds
            // nothing.
            if (seperationAmount != 0) {
                seperationVector /= seperationAmount;
                seperationVector *= seperationFactor;
            }
            
            if (alignmentAmount != 0) {
                alignmentVector /= alignmentAmount;
                // Length 1 whatever the neighbours' spread, or zero if their headings cancel out.
                alignmentVector.Normalize();
                alignmentVector *= alignmentFactor;
            }

            if (cohesionAmount != 0) {
                cohesionVector /= cohesionAmount;
                // Turns the centroid into a unit vector from this agent toward it, so the cohesion
                // pull does not grow with distance.
                cohesionVector = (cohesionVector - pos).normalized;
                cohesionVector *= cohesionFactor;
            }

            seperationPointer.localPosition = seperationVector;
            alignmentPointer.localPosition = alignmentVector;
            cohesionPointer.localPosition = cohesionVector;
            
            return seperationVector + alignmentVector + cohesionVector;
        }

        private Vector2 get_Noise()
        {
            // Each component is uniform in -1..1, so the noise is at most about 1.41 long.
            return new Vector2(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f)) * noiseFactor;        
        }

        private bool do_Raycast(float angle, out Vector2 rayDirection)
        {
            //Calculate directions
            rayDirection = do_RotateVector(up, direction + angle);
            // Ray of length 2 pointing at heading plus the given offset.
            rayDirection = rayDirection.normalized * avoidanceRange;
            Vector2 point = new Vector2(transform.position.x, transform.position.y);

            if (debug)
                Debug.DrawLine(point, point + rayDirection, Color.cyan);

            // RaycastAll returns every hit along the ray, so the agent's own collider being hit
            // does not hide an obstacle behind it.
            RaycastHit2D[] hits = Physics2D.RaycastAll(point, rayDirection, avoidanceRange, raycastMask);
            for (int i = 0; i < hits.Length; i++)
            {
                // Skips the agent's own collider and any collider already touching it, so only
                // other colliders along the ray count as blocking.
                if (hits[i].collider == null || hits[i].collider == collider || hits[i].collider.IsTouching(collider))
                    continue;

                return true;
            }

            return false;
        }
        
        
        private void do_SetSpeed(float targetMultiplier)
        {
            currentSpeed = Mathf.Clamp(Mathf.Lerp(currentSpeed, minSpeed * targetMultiplier, acceleration), minSpeed, maxSpeed);
        }

        private void do_MoveForward()
        {
            // Moves currentSpeed units per second along the heading; z is pinned to 0.
            Vector2 nextDirection = new Vector2(0, 1);
            nextDirection = do_RotateVector(nextDirection, direction);
            nextDirection *= currentSpeed;
            nextDirection *= Time.deltaTime;

            transform.localPosition = new Vector3(
                transform.localPosition.x + nextDirection.x, 
                transform.localPosition.y + nextDirection.y, 0);
        }

        private void do_WrapPosition()
        {
            Vector2 position = new Vector2(
                transform.localPosition.x, 
                transform.localPosition.y);

            // Wraps x over a 20-wide span and y over a 10-wide span: x at 10.2 becomes -9.8; at
            // most one shift per axis per frame.
            if (position.x < -10f)
            {
                position.x += 20f;
            }
            else if (position.x > 10f)
            {
                position.x -= 20f;
            }
            
            if (position.y < -5f)
            {
                position.y += 10f;
            }
            else if (position.y > 5f)
            {
                position.y -= 10f;
            }

            transform.localPosition = new Vector3(position.x, position.y, 0);
        }

        private void do_RotateTowards(Vector2 vector)
        {
            // A zero steering vector has no angle, so the heading is kept whenever x + y is about
            // zero.
            if (Mathf.Approximately(vector.x + vector.y, 0f))
                return;
            do_RotateTowards(get_Angle(vector));
        }

        private void do_RotateTowards(float angle)
        {
            // LerpAngle takes the shorter way round 360, so turning from 350 toward 10 passes
            // through 0.
            direction = Mathf.LerpAngle(direction, angle, turnSpeed * Time.deltaTime);
            directionVector = do_RotateVector(up, direction);
            // Visual rotation about z matches the counterclockwise heading.
            rotateTransform.localEulerAngles = new Vector3(0, 0, direction);
        }

        private Vector2 do_RotateVector(Vector2 v2, float angle)
        {
            // Adds angle degrees to v2's own angle and returns a unit vector: up at 90 degrees
            // rotated by 90 gives (-1,0).
            angle = (Mathf.Atan2(v2.y, v2.x) * Mathf.Rad2Deg + angle) * Mathf.Deg2Rad;
            return new Vector2(Mathf.Cos(angle), Mathf.Sin(angle)).normalized;
        }

        private float get_Angle(Vector2 vector)
        {
            // Signed result in -180..180, counterclockwise positive, matching do_RotateVector.
            return Vector2.SignedAngle(up, vector);
        }

        private float get_Angle(Vector2 fromPosition, Vector2 toPosition)
        {
            return get_Angle(toPosition - fromPosition);
        }
    }

}
