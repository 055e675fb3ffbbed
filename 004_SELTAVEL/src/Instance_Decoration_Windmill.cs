/*
 * Animates a colorable windmill whose wind direction and strength are shared by all windmills and
 * rolled once per game day. On_StartOfDay turns the direction anchor toward the wind while
 * allowing for the building's grid rotation, then resets the trails. After loading,
 * on_ReadFinished sets a random rotor angle, applies the day's wind and starts a coroutine that
 * spins the rotor. The spin scales with wind strength and the time multiplier and stops while time
 * is paused. Pause and speed events change how long the trails last.
 */
using MHUtils;
using System.Collections;
using UnityEngine;

namespace SELTAVEL
{
    public class Instance_Decoration_Windmill : Instance_Decoration
    {
        [Header("Windmill")]
        [SerializeField] private Transform windmillDirectionAnchor;
        [SerializeField] private Transform windmillRotateAnchor;

        [SerializeField] private Renderer colorRenderer;
        [SerializeField] private Color defaultColor;
        [SerializeField] private TrailRenderer[] trailrenderers;

        /// <summary>
        /// These fields are static, so every windmill shares one wind. The first windmill to run
        /// On_StartOfDay on a new day rolls it, and the others reuse it.
        /// </summary>
        private static int lastWindDirectionUpdateDay = -1;
        private static float windDirection;
        private static float windStrength;

        /* ---------------------------------- */
        // ENGINE
        /* ---------------------------------- */     
        protected override void Start()
        {
            base.Start();

            TimeManager.onTimePauseChange.AddListener(on_PauseChange);
            TimeManager.onTimeMultiplierChange.AddListener(on_TimeMultiplierChange);
        }
        protected override void OnDestroy()
        {
            base.OnDestroy();
            TimeManager.onTimePauseChange.RemoveListener(on_PauseChange);
            TimeManager.onTimeMultiplierChange.RemoveListener(on_TimeMultiplierChange);
        }

        /* ---------------------------------- */
        // INTERFACE
        /* ---------------------------------- */

        public override bool Get_Color(out Color color)
        {
            color = colorRenderer.material.color;
            return true;
        }
        public override bool Get_DefaultColor(out Color color)
        {
            color = defaultColor;
            return true;
        }
        public override bool Get_CanBeColored()
        {
            return true;
        }

        /// <summary>
        /// When the stored color counts as null, the default is painted here as well, because the
        /// windmill's colorRenderer is separate from GridBuilding.
        /// </summary>
        public override void Do_SetColor(Color color)
        {
            base.Do_SetColor(color);

            if (buildingColor.isNull)
                Get_DefaultColor(out color);

            colorRenderer.material.color = color;
        }

        public override void On_StartOfDay(int day)
        {
            base.On_StartOfDay(day);

            if(TimeManager.Instance.CurrentDay != lastWindDirectionUpdateDay)
            {
                lastWindDirectionUpdateDay = TimeManager.Instance.CurrentDay;
                // Random.Range with ints excludes the upper bound, so the direction is one of 45,
                // 135, 225 or 315 degrees.
                windDirection = Random.Range(0,4) * 90 + 45;

                // The strength is one of 0, 0.3, 0.6, 0.9, 1.2 or 1.5. With 0, routine_Rotate
                // leaves the rotor still for that day.
                windStrength = Random.Range(0, 6) * 0.3f;
            }

            // Subtracts the building's own quarter turns, so windmills placed at different
            // rotations face the same way. For example, a wind of 135 with gridRotation 1 gives a
            // local angle of 45.
            float direction = windDirection - Movement.Get_GridArea().gridRotation * 90;
            windmillDirectionAnchor.localEulerAngles = new Vector3(0, direction, 0);

            for (int i = 0; i < trailrenderers.Length; i++)
            {
                trailrenderers[i].gameObject.SetActive(true);
                // Clears the trails so that no streak from the old direction carries over after
                // the anchor turns.
                trailrenderers[i].Clear();
            }
        }
        protected override void on_ReadFinished()
        {
            base.on_ReadFinished();

            // A random starting angle keeps windmills loaded together from turning in step.
            windmillRotateAnchor.localEulerAngles = new Vector3(0,0, Random.Range(0f, 360f));

            // Calls On_StartOfDay directly, so the wind is rolled if needed and the direction is
            // set as soon as the windmill is loaded.
            On_StartOfDay(TimeManager.Instance.CurrentDay);

            StartCoroutine(routine_Rotate());
        }

        /* ---------------------------------- */
        // VIRTUAL
        /* ---------------------------------- */

        protected override void on_ObjectPressed()
        {
            WindowManager.Instance.Do_AddWindow<Window_Windmill>(false).Do_SetWindow(this);
        }

        /* ---------------------------------- */
        // EVENT
        /* ---------------------------------- */

        private void on_PauseChange(bool isPaused)
        {
            // While paused, the trails get an unlimited lifetime so they stay visible. Otherwise
            // they last 0.75 seconds divided by the multiplier.
            float time = isPaused ? float.MaxValue : 0.75f / TimeManager.Instance.TimeMultiplier;
            for (int i = 0; i < trailrenderers.Length; i++)
                trailrenderers[i].time = time;
        }
        private void on_TimeMultiplierChange()
        {
            // Trail length follows game speed. For example, a multiplier of 3 gives 0.25 seconds.
            float time = 0.75f / TimeManager.Instance.TimeMultiplier;
            for (int i = 0; i < trailrenderers.Length; i++)
                trailrenderers[i].time = time;
        }

        /* ---------------------------------- */
        // ROUTINE
        /* ---------------------------------- */

        private IEnumerator routine_Rotate()
        {
            var axis = new Vector3(0, 0, 1);
            var angle = 45f;

            while (true)
            {
                yield return null;
                if (TimeManager.Instance.IsTimePaused)
                    continue;

                // Turns at 45 degrees per second times strength and multiplier. For example,
                // strength 0.9 at multiplier 2 gives 81 degrees per second.
                windmillRotateAnchor.Rotate(axis, angle * Time.deltaTime * windStrength * TimeManager.Instance.TimeMultiplier, Space.Self);
            }
        }
    }
}
