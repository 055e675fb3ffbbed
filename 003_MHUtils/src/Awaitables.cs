/*
 * Async helpers that run on Unity's Awaitable by polling once per frame. They wait for a coroutine
 * to finish, download text, JSON or textures with a timeout, and drive timed interpolations.
 * Downloads signal failure by returning an empty string, default or null instead of throwing. The
 * typed lerps all go through Do_Lerp, which passes a progress value to a callback once per frame.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine.Networking;

namespace MHUtils
{
    public static class Awaitables
    {
        #region Meta
        /// <summary>
        /// Completion is detected only through the callback handed to Coroutines.PlayCoroutine. The
        /// method checks the flag once per frame, so it returns on the first frame after that
        /// callback sets it.
        /// </summary>
        public static async Awaitable Do_PlayRoutine(IEnumerator routine)
        {
            bool isDone = false;

            Coroutines.PlayCoroutine(routine, () => isDone = true);

            while (!isDone)
                await Awaitable.NextFrameAsync();
        }
        #endregion

        #region IO
        /// <summary>
        /// An empty or failed download yields default(T) without calling JsonUtility, so callers
        /// cannot tell a missing file from a timeout.
        /// </summary>
        public static async Awaitable<T> Do_DownloadFromStreamingAssets<T>(string fileName)
        {
            string raw = await Do_DownloadFromStreamingAssets(fileName);
            if (String.IsNullOrEmpty(raw)) return default;
            return JsonUtility.FromJson<T>(raw);
        }
        public static async Awaitable<string> Do_DownloadFromStreamingAssets(string fileName)
        {
            // The path is joined with "/". On iPhone this string is used directly as a file path;
            // on other platforms it is treated as a URL.
            string url = Application.streamingAssetsPath + "/" + fileName;
            
            if (Application.platform is RuntimePlatform.IPhonePlayer)
                return File.ReadAllText(url);
            else
                return await Do_Download(url);
        }
        /// <summary>
        /// Returns String.Empty on timeout and on any non-success result. The timeout uses unscaled
        /// time, so it still runs while timeScale is zero. For example, a request started at
        /// unscaledTime 10 with maxWaitTime 5 is aborted on the first frame at or after 15.
        /// </summary>
        public static async Awaitable<string> Do_Download(string url, float maxWaitTime = 5.0f)
        {
            UnityWebRequest webRequest = UnityWebRequest.Get(url);
            float startTime = Time.unscaledTime;

            // The returned operation is not awaited; isDone is polled below instead.
            webRequest.SendWebRequest();

            while (!webRequest.isDone)
            {
                await Awaitable.NextFrameAsync();
                if (Time.unscaledTime - startTime >= maxWaitTime)
                {
                    webRequest.Abort();
                    webRequest.Dispose();
                    return String.Empty;
                }
            }

            if (webRequest.result is UnityWebRequest.Result.Success)
            {
                // The text is read before Dispose, which releases the request and its download
                // handler.
                string content = webRequest.downloadHandler.text;
                webRequest.Dispose();
                return content;
            }
            else
            {
                webRequest.Dispose();
                return String.Empty;
            }
        }
        public static async Awaitable<T> Do_Download<T>(string url, float maxWaitTime = 5.0f)
        {
            string raw = await Do_Download(url, maxWaitTime);
            if (String.IsNullOrEmpty(raw)) return default;
            return JsonUtility.FromJson<T>(raw);
        }
        /// <summary>
        /// Follows the same timeout and dispose pattern as Do_Download, but returns null on
        /// failure.
        /// </summary>
        public static async Awaitable<Texture2D> Do_DownloadTexture(string url, float maxWaitTime = 5.0f)
        {
            UnityWebRequest webRequest = UnityWebRequestTexture.GetTexture(url);
            float startTime = Time.unscaledTime;

            webRequest.SendWebRequest();

            while (!webRequest.isDone)
            {
                await Awaitable.NextFrameAsync();
                if (Time.unscaledTime - startTime >= maxWaitTime)
                {
                    webRequest.Abort();
                    webRequest.Dispose();
                    return null;
                }
            }

            if (webRequest.result is UnityWebRequest.Result.Success)
            {
                Texture2D tex = DownloadHandlerTexture.GetContent(webRequest);
                webRequest.Dispose();
                return tex;
            }
            else
            {
                webRequest.Dispose();
                return null;
            }
        }
        #endregion

        #region Lerp
        public static async Awaitable Do_Lerp(
            Coroutines.FloatChange onLerp,
            float lerpTime,
            EaseType easeType,
            CalculateType calculateType
        )
        {
            var calculateMethod = FrankMath.CalcMethod(easeType, calculateType);
            // Progress uses scaled Time.deltaTime, unlike the downloads. For example, with
            // lerpTime 1 and a steady deltaTime of 0.25, the eased samples are taken at 0, 0.25,
            // 0.5 and 0.75.
            for (float t = 0f; t < lerpTime; t += Time.deltaTime)
            {
                onLerp?.Invoke(calculateMethod.Invoke(t / lerpTime));
                await Awaitable.NextFrameAsync();
            }
            // The loop's last sample has t short of lerpTime, so the final sample is sent here; the
            // value is fed raw, not through the easing method. With lerpTime of zero or less the
            // loop never runs and only this call happens.
            onLerp?.Invoke(1f);
        }
        public static async Awaitable Do_FloatLerp(
            Coroutines.FloatChange onFloatChange,
            float startValue,
            float endValue,
            float lerpTime,
            EaseType easeType,
            CalculateType calculateType
        )
        {
            // LerpUnclamped keeps easing values outside 0..1, so overshooting curves can move past
            // startValue or endValue.
            await Do_Lerp(f => onFloatChange(Mathf.LerpUnclamped(startValue, endValue, f)), lerpTime, easeType, calculateType);
        }
        public static async Awaitable Do_Vector2Lerp(
            Coroutines.Vector2Change onVector2Change,
            Vector2 startValue,
            Vector2 endValue,
            float lerpTime,
            EaseType easeType,
            CalculateType calculateType
        )
        {
            await Do_Lerp(f => onVector2Change(Vector2.LerpUnclamped(startValue, endValue, f)), lerpTime, easeType, calculateType);
        }
        public static async Awaitable Do_Vector3Lerp(
            Coroutines.Vector3Change onVector3Change,
            Vector3 startValue,
            Vector3 endValue,
            float lerpTime,
            EaseType easeType,
            CalculateType calculateType
        )
        {
            await Do_Lerp(f => onVector3Change(Vector3.LerpUnclamped(startValue, endValue, f)), lerpTime, easeType, calculateType);
        }
        public static async Awaitable Do_AngleLerp(
            Coroutines.FloatChange onAngleChange,
            float startAngle,
            float endAngle,
            float lerpTime,
            EaseType easeType,
            CalculateType calculateType
        )
        {
            // Mathf.LerpAngle wraps across 360 and takes the shorter way. For example, 350 to 10
            // moves 20 degrees through 0. It also clamps its t, so easing overshoot is cut off
            // here, unlike the other lerps.
            await Do_Lerp(f => onAngleChange(Mathf.LerpAngle(startAngle, endAngle, f)), lerpTime, easeType, calculateType);
        }
        public static async Awaitable Do_AngleLerp(
            Coroutines.Vector3Change onAngleChange,
            float startAngle,
            float endAngle,
            Vector3 axis,
            float lerpTime,
            EaseType easeType,
            CalculateType calculateType
        )
        {
            // Each angle scales the axis. For example, axis (0,1,0) at angle 90 gives (0,90,0).
            await Do_AngleLerp(a => onAngleChange(a * axis), startAngle, endAngle, lerpTime, easeType, calculateType);
        }
        public static async Awaitable Do_ColorLerp(
            Coroutines.ColorChange onColorChange,
            Color startValue,
            Color endValue,
            float lerpTime,
            EaseType easeType,
            CalculateType calculateType
        )
        {
            await Do_Lerp(f => onColorChange(Color.LerpUnclamped(startValue, endValue, f)), lerpTime, easeType, calculateType);
        }
        public static async Awaitable Do_RoutineBlocksLerp(
            float time,
            EaseType easeType,
            CalculateType calculateType,
            params RoutineBlock[] routineBlocks
        )
        {
            // Every block gets the same progress value each frame, in array order.
            await Do_Lerp(f => { foreach (var v in routineBlocks) v.Lerp(f); }, time, easeType, calculateType);
        }
        public static async Awaitable Do_RoutineBlocksLerp(
            float time,
            EaseType easeType,
            CalculateType calculateType,
            IEnumerable<RoutineBlock> routineBlocks
        )
        {
            // The sequence is enumerated again on every frame, so a lazy IEnumerable is
            // re-evaluated once per sample.
            await Do_Lerp(f => { foreach (var v in routineBlocks) v.Lerp(f); }, time, easeType, calculateType);
        }
        #endregion
    }
}
