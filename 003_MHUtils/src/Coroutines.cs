using System;
using System.Collections;
using UnityEngine;

namespace MHUtils
{
    /// <summary>
    /// Routines run by the engine loop: eased lerps over time (started with StartCoroutine on the
    /// caller, or with PlayCoroutine on a hidden runner object that lives across scenes), delayed
    /// actions and queues. Every lerp calls its change delegate once per frame, from the start
    /// value, and ends exactly on the target before onComplete.
    /// </summary>
    public static class Coroutines
    {
        public delegate void FloatChange(float value);
        public delegate void Vector2Change(Vector2 value);
        public delegate void Vector3Change(Vector3 value);
        public delegate void ColorChange(Color value);
        /// <summary> Maps linear progress 0..1 to eased progress. </summary>
        public delegate float CalcMethod(float progress);

        private class Runner : MonoBehaviour { }

        private static Runner runner;

        #region Meta
        /// <summary>
        /// Starts the routine on the hidden runner, so it runs whatever object asked for it;
        /// onComplete runs when the routine ends, not when it is stopped.
        /// </summary>
        public static Coroutine PlayCoroutine(IEnumerator routine, Action onComplete = null)
        {
            if(runner == null)
            {
                GameObject runnerObject = new GameObject("Coroutines");
                UnityEngine.Object.DontDestroyOnLoad(runnerObject);
                runner = runnerObject.AddComponent<Runner>();
            }

            return runner.StartCoroutine(onComplete == null ? routine : routine_Then(routine, onComplete));
        }

        /// <summary> Stops a routine started by PlayCoroutine; null is ignored. </summary>
        public static void StopCoroutine(Coroutine routine)
        {
            if(routine != null && runner != null)
                runner.StopCoroutine(routine);
        }

        public static IEnumerator InvokeAction(float time, Action action)
        {
            yield return new WaitForSeconds(time);
            action?.Invoke();
        }

        public static IEnumerator EndOfFrame(Action action)
        {
            yield return new WaitForEndOfFrame();
            action?.Invoke();
        }

        /// <summary> Waits delay seconds, runs the routines one after another, then calls onComplete. </summary>
        public static Coroutine RoutineQueue(float delay, Action onComplete, params IEnumerator[] routines)
        {
            return PlayCoroutine(routine_Queue(delay, routines), onComplete);
        }
        #endregion

        #region Lerp
        /// <summary>
        /// Calls onLerp with the eased progress each frame for time seconds (counted as the
        /// CalculateType says), ending with exactly 1.
        /// </summary>
        public static IEnumerator Lerp(FloatChange onLerp, float time, EaseType easeType = EaseType.Linear, CalculateType calculateType = CalculateType.Lerp, Action onComplete = null)
        {
            CalcMethod calcMethod = FrankMath.CalcMethod(easeType, calculateType);
            bool unscaled = calculateType == CalculateType.Unscaled || calculateType == CalculateType.Lerp_Unscaled;

            for(float t = 0f; t < time; t += unscaled ? Time.unscaledDeltaTime : Time.deltaTime)
            {
                onLerp?.Invoke(calcMethod(t / time));
                yield return null;
            }

            onLerp?.Invoke(1f);
            onComplete?.Invoke();
        }

        public static IEnumerator FloatLerp(FloatChange onFloatChange, float from, float to, float time, EaseType easeType = EaseType.Linear, CalculateType calculateType = CalculateType.Lerp, Action onComplete = null)
        {
            return Lerp(new FloatRoutineBlock(onFloatChange, from, to).Lerp, time, easeType, calculateType, onComplete);
        }

        public static IEnumerator LocalScaleLerp(Transform transform, Vector3 to, float time, EaseType easeType = EaseType.Linear, CalculateType calculateType = CalculateType.Lerp, Action onComplete = null)
        {
            return LocalScaleLerp(transform, transform.localScale, to, time, easeType, calculateType, onComplete);
        }

        public static IEnumerator LocalScaleLerp(Transform transform, Vector3 from, Vector3 to, float time, EaseType easeType = EaseType.Linear, CalculateType calculateType = CalculateType.Lerp, Action onComplete = null)
        {
            return Lerp(new Vector3RoutineBlock(v3 => transform.localScale = v3, from, to).Lerp, time, easeType, calculateType, onComplete);
        }

        public static IEnumerator LocalPositionLerp(Transform transform, Vector3 from, Vector3 to, float time, EaseType easeType = EaseType.Linear, CalculateType calculateType = CalculateType.Lerp, Action onComplete = null)
        {
            return Lerp(new Vector3RoutineBlock(v3 => transform.localPosition = v3, from, to).Lerp, time, easeType, calculateType, onComplete);
        }

        public static IEnumerator AnchoredPositionLerp(RectTransform rectTransform, Vector2 to, float time, EaseType easeType = EaseType.Linear, CalculateType calculateType = CalculateType.Lerp, Action onComplete = null)
        {
            return AnchoredPositionLerp(rectTransform, rectTransform.anchoredPosition, to, time, easeType, calculateType, onComplete);
        }

        public static IEnumerator AnchoredPositionLerp(RectTransform rectTransform, Vector2 from, Vector2 to, float time, EaseType easeType = EaseType.Linear, CalculateType calculateType = CalculateType.Lerp, Action onComplete = null)
        {
            return Lerp(new Vector2RoutineBlock(v2 => rectTransform.anchoredPosition = v2, from, to).Lerp, time, easeType, calculateType, onComplete);
        }

        /// <summary> Lerps every block with the same eased progress. </summary>
        public static IEnumerator RoutineBlocksLerp(float time, EaseType easeType, CalculateType calculateType, Action onComplete, params RoutineBlock[] routineBlocks)
        {
            return Lerp(f => { foreach(RoutineBlock block in routineBlocks) block.Lerp(f); }, time, easeType, calculateType, onComplete);
        }

        /// <summary> Grows the transform from nothing to scale 1, overshooting a little. </summary>
        public static IEnumerator ScaleSpawn(Transform transform, Action onComplete = null)
        {
            return LocalScaleLerp(transform, Vector3.zero, Vector3.one, 0.3f, EaseType.EaseOut, CalculateType.Back, onComplete);
        }

        /// <summary> Scales the transform up to scale in the first half of time and back to 1 in the second. </summary>
        public static IEnumerator ScaleBump(Transform transform, float scale, float time)
        {
            yield return LocalScaleLerp(transform, Vector3.one, Vector3.one * scale, time / 2f, EaseType.EaseOut, CalculateType.Quadratic);
            yield return LocalScaleLerp(transform, Vector3.one * scale, Vector3.one, time / 2f, EaseType.EaseIn, CalculateType.Quadratic);
        }
        #endregion

        private static IEnumerator routine_Then(IEnumerator routine, Action onComplete)
        {
            yield return routine;
            onComplete();
        }

        private static IEnumerator routine_Queue(float delay, IEnumerator[] routines)
        {
            if(delay > 0f)
                yield return new WaitForSeconds(delay);
            foreach(IEnumerator routine in routines)
                yield return routine;
        }
    }
}
