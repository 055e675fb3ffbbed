using UnityEngine;

namespace SELTAVEL
{
    /// <summary>
    /// The scene's sun: turns its light over the sky with the day's progress, rising in the east at
    /// the start of the day and setting in the west at its end.
    /// </summary>
    public class Sun : MonoBehaviour
    {
        [SerializeField] private Light sunLight;
        [SerializeField] private float startOfDayAngle = 10f;
        [SerializeField] private float endOfDayAngle = 170f;
        [SerializeField] private float yAngle = -30f;

        public float DayProgress { get; private set; }

        /// <summary>
        /// 0 is the start of the day, 1 its end; values outside are clamped.
        /// </summary>
        public void Do_SetDayProgress(float dayProgress)
        {
            DayProgress = Mathf.Clamp01(dayProgress);
            Transform lightTransform = sunLight != null ? sunLight.transform : transform;
            lightTransform.rotation = Quaternion.Euler(Mathf.Lerp(startOfDayAngle, endOfDayAngle, DayProgress), yAngle, 0f);
        }
    }
}
