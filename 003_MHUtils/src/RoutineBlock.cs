/*
 * Each block keeps a start and end value of one type and a callback; a driver calls Lerp on
 * several blocks with the same progress, so all their values move in step, each block turning
 * progress into its own value and passing it on.
 */
using UnityEngine;

namespace MHUtils
{
    /// <summary>
    /// One value animated by a shared lerp (Coroutines.RoutineBlocksLerp, Awaitables.Do_RoutineBlocksLerp):
    /// Lerp gets the eased progress, 0 at the start and exactly 1 at the end.
    /// </summary>
    public abstract class RoutineBlock
    {
        /// <summary>
        /// Progress outside 0..1, as an overshooting ease may give, is not clamped by the blocks
        /// shown here.
        /// </summary>
        public abstract void Lerp(float progress);
    }

    public class FloatRoutineBlock : RoutineBlock
    {
        private readonly Coroutines.FloatChange onChange;
        private readonly float from;
        private readonly float to;

        public FloatRoutineBlock(Coroutines.FloatChange onChange, float from, float to)
        {
            this.onChange = onChange;
            this.from = from;
            this.to = to;
        }

        /// <summary>
        /// At exactly 1 the end value is passed as it is, since the lerp arithmetic can miss it by
        /// a rounding error; otherwise LerpUnclamped extrapolates, so from 0 to 10 at progress 1.2
        /// gives 12. With no callback nothing happens.
        /// </summary>
        public override void Lerp(float progress) => onChange?.Invoke(progress == 1f ? to : Mathf.LerpUnclamped(from, to, progress));
    }

    public class Vector2RoutineBlock : RoutineBlock
    {
        private readonly Coroutines.Vector2Change onChange;
        private readonly Vector2 from;
        private readonly Vector2 to;

        public Vector2RoutineBlock(Coroutines.Vector2Change onChange, Vector2 from, Vector2 to)
        {
            this.onChange = onChange;
            this.from = from;
            this.to = to;
        }

        /// <summary>
        /// Same rule per component: from (0,0) to (4,2) at progress 0.5 gives (2,1), and progress 1
        /// gives (4,2) exactly.
        /// </summary>
        public override void Lerp(float progress) => onChange?.Invoke(progress == 1f ? to : Vector2.LerpUnclamped(from, to, progress));
    }

    public class Vector3RoutineBlock : RoutineBlock
    {
        private readonly Coroutines.Vector3Change onChange;
        private readonly Vector3 from;
        private readonly Vector3 to;

        public Vector3RoutineBlock(Coroutines.Vector3Change onChange, Vector3 from, Vector3 to)
        {
            this.onChange = onChange;
            this.from = from;
            this.to = to;
        }

        public override void Lerp(float progress) => onChange?.Invoke(progress == 1f ? to : Vector3.LerpUnclamped(from, to, progress));
    }
}
