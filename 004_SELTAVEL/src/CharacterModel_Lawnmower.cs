/*
 * Moves a lawnmower model at fixed timings and spins its two wheel transforms to match what it is
 * doing. The move and turn hooks set a spin rate for each wheel. Update turns those rates into
 * per-frame rotations, scaled by frame time and the game's time multiplier.
 */
using UnityEngine;

namespace SELTAVEL
{
    public class CharacterModel_Lawnmower : CharacterModel
    {
        // Const vars
        private const float moveTimePerTile = 1f;
        /// <summary>
        /// 1/90 per degree, so a 90-degree turn maps to 1, the same as one tile.
        /// </summary>
        private const float moveTimePerAngle = 1f / 90f;
        /// <summary>
        /// Wheel spin rate in degrees per second before time scaling.
        /// </summary>
        private const float rotationSpeed = 200f;

        // Serialized vars
        //  Components
        [Header("Lawnmower")]
        [SerializeField] private Transform leftWheel;
        [SerializeField] private Transform rightWheel;

        // Private vars
        //  Rotation
        private float leftRotation;
        private float rightRotation;
        private Vector3 _rotation;


        #region Move
        protected override float get_MoveTimePerTile()
        {
            return moveTimePerTile;
        }
        protected override float get_MoveTimePerAngle()
        {
            return moveTimePerAngle;
        }
        protected override bool get_PausesWhenTurning()
        {
            return true;
        }
        protected override bool get_InvertMovementPenalties()
        {
            return true;
        }
        protected override void on_MoveStart()
        {
            leftRotation = rotationSpeed;
            rightRotation = rotationSpeed;
        }
        protected override void on_MoveEnd(bool isFinalStop)
        {
            leftRotation = 0f;
            rightRotation = 0f;
        }
        /// <summary>
        /// The sign of deltaAngle picks the direction, and the right wheel gets the opposite rate.
        /// Because Update negates the right rate again, both wheels receive same-signed rotations
        /// during a turn, while a straight move gives them opposite signs.
        /// </summary>
        protected override void on_TurnStart(float deltaAngle)
        {
            leftRotation = rotationSpeed * Mathf.Sign(deltaAngle);
            rightRotation = -rotationSpeed * Mathf.Sign(deltaAngle);
        }
        protected override void on_TurnEnd()
        {
            leftRotation = 0f;
            rightRotation = 0f;
        }
        #endregion

        private void Update()
        {
            _rotation.z = leftRotation;
            // Example: at 0.02 s per frame and a multiplier of 1, a rate of 200 becomes 4 degrees
            // this frame. A multiplier of 0 makes the value 0, and the Approximately check then
            // skips Rotate.
            _rotation.z *= Time.deltaTime * TimeManager.StaticTimeMultiplier;
            if (!Mathf.Approximately(_rotation.z, 0f))
            {
                leftWheel.Rotate(_rotation);
            }

            _rotation.z = -rightRotation;
            _rotation.z *= Time.deltaTime * TimeManager.StaticTimeMultiplier;
            if (!Mathf.Approximately(_rotation.z, 0f))
            {
                rightWheel.Rotate(_rotation);
            }
        }
    }
}
