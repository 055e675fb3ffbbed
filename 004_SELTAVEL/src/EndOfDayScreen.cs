/*
 * Runs the end-of-day transition as one coroutine. It fades in the background and reports end of
 * day to the game manager, then moves TimeManager to the next day and saves. Meanwhile it swings
 * the sun down, raises the moon and plays a rooster sound, then brings the sun back up. It waits
 * for the continue button, reports start of day, fades out and calls onComplete. Input stays
 * disabled through the disableInput token for the whole run. routine_Saving animates the save text
 * alongside, on its own coroutine.
 */
using MHUtils;
using System;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static MHUtils.Coroutines;

namespace SELTAVEL
{
    public class EndOfDayScreen : MonoBehaviour
    {
        [System.Serializable]
        private class SpecialDay
        {
            public int day;
            public int month;
            public AudioClip clip;
            public Sprite icon;
        }

        [SerializeField]
        private CanvasGroup background;
        [SerializeField]
        private CanvasGroup screen;
        [SerializeField]
        private TextMeshProUGUI dateText;
        [SerializeField]
        private TextMeshProUGUI saveText;
        [SerializeField]
        private MH_Button continueButton;

        /// <summary>
        /// Sun angles in degrees: day progress 0 maps to 12, progress 1 maps to 168.
        /// </summary>
        private const float startOfDayAngle = 12f;
        private const float endOfDayAngle = 168f;
        private const float extraAngle = 12f;
        private const float animationSpeed = 0.8f;

        [SerializeField]
        private RectTransform sunRotateRectT;
        [SerializeField]
        private RectTransform sunIconRectT;
        [SerializeField]
        private RectTransform moonRotateRectT;
        [SerializeField]
        private RectTransform moonIconRectT;

        [Space]
        [SerializeField]
        private SpecialDay[] specialDays;
        [SerializeField]
        private AudioClip[] roosterClips;
        [SerializeField]
        private Image[] specialDayImages;

        /// <summary>
        /// Set by the continue button and polled each frame by routine_EndOfDay.
        /// </summary>
        private bool isContinueTriggered;

        private Coroutine routine;
        private Coroutine savingRoutine;
        private ActionToken disableInput;

        private void Awake()
        {
            continueButton.onButtonPressed.AddListener(on_ContinueButton);
        }

        /// <summary>
        /// A restart stops the running routine and returns its token itself, since the stopped
        /// coroutine never reaches its own return; the object is activated first because a
        /// coroutine can't start on an inactive GameObject.
        /// </summary>
        public void Do_ShowScreen(GameDate oldDay, GameDate newDay, Action onComplete)
        {
            if (routine != null)
            {
                StopCoroutine(routine);
                ActionToken.Do_Return(ref disableInput);
            }

            gameObject.SetActive(true);
            routine = StartCoroutine(routine_EndOfDay(oldDay, newDay, onComplete));
        }

        /// <summary>
        /// Compares the current date's day and month with each entry and uses only the first match:
        /// its clip plays on the music channel and its icon goes on every special-day image. With
        /// no match, all the images are hidden.
        /// </summary>
        private void do_CheckSpecialDays()
        {
            for (int i = 0; i < specialDays.Length; i++)
            {
                if (specialDays[i].day == Singleton<TimeManager>.Instance.CurrentDate.day && specialDays[i].month == Singleton<TimeManager>.Instance.CurrentDate.month)
                {
                    AudioManager.Do_Play(specialDays[i].clip, AudioManager.Channel.Music, 1, 1);
                    for (int j = 0; j < specialDayImages.Length; j++)
                    {
                        specialDayImages[j].gameObject.SetActive(true);
                        specialDayImages[j].sprite = specialDays[i].icon;
                    }

                    return;
                }
            }

            for (int i = 0; i < specialDayImages.Length; i++)
            {
                specialDayImages[i].gameObject.SetActive(false);
            }
        }

        private void on_ContinueButton()
        {
            isContinueTriggered = true;
        }

        private IEnumerator routine_EndOfDay(GameDate oldDay, GameDate newDay, Action onComplete)
        {
            // Stops a save animation left from an earlier run, so two coroutines don't write
            // saveText at once.
            if (savingRoutine != null)
            {
                StopCoroutine(savingRoutine);
            }

            // Captured before the fade-out, so music is faded back in at the end only if it was
            // playing now.
            bool wasMusicPlaying = Singleton<MusicManager>.Instance.Get_IsPlaying();
            Singleton<MusicManager>.Instance.Do_FadeOut(1.5f);

            Singleton<InputManager>.Instance.disableTokenKeeper.Do_RefreshToken(ref disableInput);

            screen.gameObject.SetActive(false);

            // Reset here so a press from an earlier run can't skip the wait below.
            isContinueTriggered = false;
            continueButton.gameObject.SetActive(false);
            saveText.text = string.Empty;

            float beginDayProgress = Singleton<TimeManager>.Instance.Get_DayProgress();
            // The sun starts where the day currently is; progress 0.5 gives 90 degrees.
            float startAngle = Mathf.Lerp(startOfDayAngle, endOfDayAngle, beginDayProgress);
            Vector3 angle = new Vector3();

            moonIconRectT.gameObject.SetActive(false);
            sunIconRectT.gameObject.SetActive(true);
            angle.z = startAngle;

            sunRotateRectT.localEulerAngles = angle;
            yield return StartCoroutine(Lerp(l => background.alpha = l, 1f, EaseType.Sine_Out));

            screen.gameObject.SetActive(true);

            // Still shows the ending day, because the date only advances below.
            dateText.text = Singleton<TimeManager>.Instance.CurrentDate.Get_String();

            // On_EndOfDay gets the current day before Do_SetToNextDay moves it, and the save
            // follows the advance, so the saved state holds the new day.
            Singleton<GameManagerBase>.Instance.On_EndOfDay(Singleton<TimeManager>.Instance.CurrentDay);
            Singleton<TimeManager>.Instance.Do_SetToNextDay();
            savingRoutine = StartCoroutine(routine_Saving());
            Singleton<GameManagerBase>.Instance.Do_SaveGameState();
            Analytics.Do_PushLogs();

            Singleton<TimeManager>.Instance.Do_SetStartTime();

            yield return StartCoroutine(Lerp(l => screen.alpha = l, 0.2f, EaseType.Quadratic_Out));
            yield return new WaitForSeconds(0.15f);

            // Works out to 192 degrees, 12 past the 180 half turn.
            float endAngle = 180 + extraAngle * 2 + 12 - 24;
            // Duration shrinks as the day goes on: progress 0.5 gives (1 + 0.3) * 0.8 = 1.04 s,
            // progress 0 gives 1.84 s.
            yield return StartCoroutine(FloatLerp(l =>
            {
                angle.z = l;
                sunRotateRectT.localEulerAngles = angle;
            }, startAngle, endAngle, ((1 - beginDayProgress) * 2 + 0.3f) * animationSpeed, EaseType.Quadratic_In));

            // Runs after the day advance, so it checks the new date.
            do_CheckSpecialDays();

            dateText.text = Singleton<TimeManager>.Instance.CurrentDate.Get_String();

            moonIconRectT.gameObject.SetActive(true);
            // The moon sweeps linearly from -12 to the same 192 degrees over 2.08 s.
            yield return StartCoroutine(FloatLerp(l => moonRotateRectT.localEulerAngles = new Vector3(0, 0, l), -12, endAngle, 2.08f, EaseType.Linear));

            AudioManager.Do_Play(roosterClips[UnityEngine.Random.Range(0, roosterClips.Length)], AudioManager.Channel.SFX, 1, 1);

            // The sun then rises from -12 to 12 degrees, the start-of-day angle.
            yield return StartCoroutine(FloatLerp(l =>
            {
                angle.z = l;
                sunRotateRectT.localEulerAngles = angle;
            }, -12, 12, animationSpeed, EaseType.Quadratic_Out));

            continueButton.gameObject.SetActive(true);

            // Polls once per frame until the button sets the flag; the button is hidden before the
            // short pause.
            while (true)
            {
                if (isContinueTriggered)
                {
                    continueButton.gameObject.SetActive(false);
                    yield return new WaitForSeconds(0.2f);
                    break;
                }

                yield return null;
            }

            Singleton<GameManagerBase>.Instance.On_StartOfDay(Singleton<TimeManager>.Instance.CurrentDay);
            yield return StartCoroutine(Lerp(l => screen.alpha = 1 - l, 0.2f, EaseType.Quadratic_In));

            // onComplete and the music fade-in happen while the background is still opaque; the
            // token is only returned after the background has faded.
            onComplete?.Invoke();
            if (wasMusicPlaying)
            {
                Singleton<MusicManager>.Instance.Do_FadeIn(1.5f);
            }

            yield return StartCoroutine(Lerp(l => background.alpha = 1 - l, 1f, EaseType.Quadratic_In));

            ActionToken.Do_Return(ref disableInput);

            // The screen hides itself, so Do_ShowScreen must reactivate it for each run.
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Cycles the save text every 0.3 s for a random 2 to 3 s, then clears it. stepIndex is
        /// advanced before the first display, so the first text shown is steps[1]; repeated entries
        /// hold a text for two steps.
        /// </summary>
        private IEnumerator routine_Saving()
        {
            string[] steps = new string[]
            {
                "Opslaan",
                "Opslaan",
                "Opslaan.",
                "Opslaan..",
                "Opslaan...",
                "Opslaan..."
            };
            int stepIndex = 0;

            float stepTimer = 0;
            // Runs on its own coroutine, so the end-of-day routine doesn't wait for it.
            float timer = UnityEngine.Random.Range(2f, 3f);
            while (timer > 0)
            {
                if (stepTimer <= 0f)
                {
                    stepTimer = 0.3f;
                    if (++stepIndex >= steps.Length)
                    {
                        stepIndex = 0;
                    }

                    saveText.text = steps[stepIndex];
                }

                stepTimer -= Time.deltaTime;
                timer -= Time.deltaTime;

                yield return null;
            }

            saveText.text = string.Empty;
        }
    }
}
