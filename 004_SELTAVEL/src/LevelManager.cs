/*
 * Stores total experience as the only saved value and derives the level and in-level progress from
 * it. Do_AddExperience resets the panel to the pre-gain values and slides it in. It then animates
 * the bar to the new progress, or to full, then empty, then the new progress on a level-up, and
 * hides the panel after a delay. The panel motion and the bar fill run as separate coroutines
 * tracked in panelRoutine and barRoutine. Starting a new motion of either kind stops the one it
 * replaces.
 */
using MHUtils;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SELTAVEL
{
    public class LevelManager : Singleton<LevelManager>
    {
        // -KeyPoint- Keys
        public const string dataKey = "level";
        public const string experienceKey = "exp";

        // -KeyPoint- Components
        [SerializeField]
        private GameObject panelBase;
        [SerializeField]
        private CanvasGroup panelGroup;
        [SerializeField]
        private RectTransform panelAnimateRectT;
        [SerializeField]
        private RectTransform barAnimateRectT;
        [SerializeField]
        private Image barFillImage;
        [SerializeField]
        private TextMeshProUGUI levelText;

        // -KeyPoint- Variables
        private SavableInt experience = new SavableInt(experienceKey);

        private bool isVisible = false;
        private Coroutine panelRoutine = null;

        private readonly Vector2 panelShowPosition = Vector2.zero;
        /// <summary>
        /// Off-screen anchored position: 100 units above the shown position.
        /// </summary>
        private readonly Vector2 panelHidePosition = new Vector2(0.0f, 100.0f);
        private const float panelShowAlpha = 1.0f;
        private const float panelHideAlpha = 0.0f;

        private Coroutine barRoutine = null;

        // -KeyPoint- Test
        [SerializeField]
        private int test_GiveExperience = 0;



        // -KeyPoint- Implementation: MonoBehaviour
        protected override void Awake()
        {
            base.Awake();

            // Hide
            do_SetVisible(false, skipCheck: true, instant: true);
        }



        // -KeyPoint- Saving
        public void Do_ReadData(SaveFile saveFile)
        {
            // Get data
            if (saveFile.Get_FirstSaveData(dataKey, out SaveFileData data))
            {
                // With no saved entry, experience keeps its current value.
                experience.Do_Load(data);
            }

            // Show level
            Get_Level(out int level, out float levelProgress);
            // Set directly, without animation, so the loaded level shows immediately.
            levelText.text = level.ToString();
            barFillImage.fillAmount = levelProgress;
        }

        public void Do_WriteData(SaveFile saveFile)
        {
            // Add data
            SaveFileData data = new SaveFileData(dataKey);
            experience.Do_Save(data);
            saveFile.Do_AddData(data);
        }



        // -KeyPoint- Get
        public int Get_Level()
        {
            Get_Level(out int level, out float _);
            return level;
        }
        public bool Get_Level(out int level, out float levelProgress)
        {
            return Get_LevelFromExperience(experience.value, out level, out levelProgress);
        }
        public int Get_TotalExperience()
        {
            return experience.value;
        }

        /// <summary>
        /// Walks the level curve. Level 1 needs 100 experience; each later level needs 1.2 times
        /// the previous amount, rounded: 120, 144, 173, 208, 250, 300, 360, 432. From level 9
        /// onward every level costs 432. Example: 250 experience minus 100 gives level 2 with 150
        /// left, minus 120 gives level 3 with 30 left, so progress is 30/144, about 0.21. It always
        /// returns true, and a negative total gives level 1 with negative progress.
        /// </summary>
        public static bool Get_LevelFromExperience(int experience, out int level, out float levelProgress)
        {
            // Start
            level = 1;
            int experiencePerLevel = 100;

            // Update levels
            while(experiencePerLevel <= experience)
            {
                // Subtract
                experience -= experiencePerLevel;

                // Increase level
                level += 1;

                // New experience required
                if(level < 10)
                {
                    experiencePerLevel = Mathf.RoundToInt(experiencePerLevel * 1.2f);
                }
            }

            // Finally, calculate progress
            levelProgress = (float)experience / experiencePerLevel;

            // Success
            return true;
        }

        /// <summary>
        /// Sums the same curve up to the given level. Level 1 gives 0 and level 3 gives 100 + 120 =
        /// 220, which Get_LevelFromExperience maps back to level 3 with 0 progress.
        /// </summary>
        public static int Get_TotalExperienceForLevel(int level)
        {
            int experience = 0;
            int experiencePerLevel = 100;
            for(int i = 1; i < level; i++)
            {
                experience += experiencePerLevel;
                // i + 1 is the level just reached, which keeps the cost growth in step with the
                // check in Get_LevelFromExperience.
                if(i + 1 < 10)
                {
                    experiencePerLevel = Mathf.RoundToInt(experiencePerLevel * 1.2f);
                }
            }
            return experience;
        }



        // -KeyPoint- Experience
        public void Do_AddExperience(int experienceToAdd)
        {
            // Failed
            if (experienceToAdd <= 0)
            {
                return;
            }

            // Check starting level
            Get_Level(out int oldLevel, out float _);

            // Add exp
            experience.value += experienceToAdd;

            // Check ending level
            Get_Level(out int newLevel, out float newLevelProgress);

            // Log
            Analytics.Do_LogReceivedExperience(experienceToAdd, (oldLevel != newLevel));

            // Show panel (starting values)
            levelText.text = oldLevel.ToString();
            // Recomputes the progress from before the gain so the bar can animate from where it
            // was.
            barFillImage.fillAmount = Get_LevelFromExperience(experience.value - experienceToAdd, out int _, out float startingProgress) ?
                                                startingProgress : 0.0f;

            // Show panel
            do_SetVisible(true, skipCheck: false, instant: false, onComplete: () =>
            {
                // When several levels are gained at once, only one fill-and-reset is shown and the
                // text jumps straight to the final level.
                if (newLevel != oldLevel)
                {
                    // Level up
                    do_AnimateLevelUpProgress(newLevel, newLevelProgress, onComplete: do_HideAfterDelay);
                }
                else
                {
                    // Animate progress
                    do_AnimateLevelProgress(newLevelProgress, onComplete: do_HideAfterDelay);
                }
            });
        }



        // -KeyPoint- UI
        private void do_SetVisible(bool visible, bool skipCheck, bool instant, Action onComplete = null)
        {
            // Already fine
            if (!skipCheck && visible == isVisible)
            {
                onComplete?.Invoke();
                return;
            }

            // Stop routine
            if(panelRoutine != null)
            {
                // Also cancels a pending delayed hide, since do_HideAfterDelay uses the same
                // routine field.
                Coroutines.StopCoroutine(panelRoutine);
            }

            // Store flag
            isVisible = visible;

            // Enable so scripts can run
            panelBase.SetActive(true);
            
            // Determine target positions
            Vector2 endPosition;
            float endAlpha;
            EaseType easeType;
            if (visible)
            {
                endPosition = panelShowPosition;
                endAlpha = panelShowAlpha;
                easeType = EaseType.QuadInOut;
            }
            else
            {
                endPosition = panelHidePosition;
                endAlpha = panelHideAlpha;
                easeType = EaseType.QuadIn;
            }

            // Instant change
            if (instant)
            {
                panelAnimateRectT.anchoredPosition = endPosition;
                panelGroup.alpha = endAlpha;

                // Disable again
                if (!isVisible)
                {
                    panelBase.SetActive(false);
                }

                // Invoke on complete
                onComplete?.Invoke();
            }

            // Animate change
            else
            {
                Vector2 startPosition = panelAnimateRectT.anchoredPosition;
                float startAlpha = panelGroup.alpha;
                panelRoutine = Coroutines.PlayCoroutine(Coroutines.Lerp((l) =>
                {
                    panelAnimateRectT.anchoredPosition = Vector2.Lerp(startPosition, endPosition, l);
                    panelGroup.alpha = Mathf.Lerp(startAlpha, endAlpha, l);
                },
                time: 0.5f, easeType, onComplete: () =>
                {
                    // Disable again
                    if (!isVisible)
                    {
                        panelBase.SetActive(false);
                    }

                    // Invoke on complete
                    onComplete?.Invoke();
                }));
            }
        }

        /// <summary>
        /// Replaces any pending panel routine, so each new gain restarts the 3-second countdown
        /// before hiding.
        /// </summary>
        private void do_HideAfterDelay()
        {
            // Stop routine
            if (panelRoutine != null)
            {
                Coroutines.StopCoroutine(panelRoutine);
            }

            // Create coroutine
            panelRoutine = Coroutines.PlayCoroutine(Coroutines.InvokeAction(3.0f, () =>
            {
                do_SetVisible(false, skipCheck: false, instant: false);
            }));
        }

        private void do_AnimateLevelProgress(float newLevelProgress, Action onComplete)
        {
            // Stop routine
            if (barRoutine != null)
            {
                Coroutines.StopCoroutine(barRoutine);
            }

            // Duration depends on fill amount change (Minimum time of 0.3 seconds)
            float duration = Mathf.Max(Mathf.Abs(newLevelProgress - barFillImage.fillAmount) * 2.0f, 0.3f);

            // Create coroutine
            barRoutine = Coroutines.PlayCoroutine(Coroutines.FloatLerp((f) =>
            {
                barFillImage.fillAmount = f;
            },
            barFillImage.fillAmount, newLevelProgress, duration, EaseType.Sine, onComplete: onComplete));
        }

        private void do_AnimateLevelUpProgress(int newLevel, float newLevelProgress, Action onComplete)
        {
            do_AnimateLevelProgress(1.0f, onComplete: () =>
            {
                // Update text
                levelText.text = newLevel.ToString();
                barFillImage.fillAmount = 0.0f;

                // Wait a bit
                barRoutine = Coroutines.PlayCoroutine(Coroutines.InvokeAction(1.0f, () =>
                {
                    do_AnimateLevelProgress(newLevelProgress, onComplete: onComplete);
                }));
            });
        }
    }
}
