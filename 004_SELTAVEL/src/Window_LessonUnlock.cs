using MHUtils;
using System;
using TMPro;
using UnityEngine;

namespace SELTAVEL
{
    /// <summary>
    /// The window shown after you've unlocked a new riding lesson
    /// </summary>
    public class Window_LessonUnlock : Window
    {
        [Header("Lesson unlock")]
        [SerializeField]
        private LocalizationText titleText;
        [SerializeField]
        private LocalizationText descriptionText;
        [SerializeField]
        private TextMeshProUGUI descriptionTextTmp;
        [SerializeField]
        private RectTransform descriptionTextRectT;
        [SerializeField]
        private SimpleLayout layout;
        [SerializeField]
        private RectTransform windowRectT;
        [SerializeField]
        private GameObject[] badges;
        [SerializeField]
        private MH_Button continueButton;

        /// <summary>
        /// Never reset to false, so a second Do_ShowUnlock on the same instance returns at once.
        /// </summary>
        bool isContinuePressed;

        protected override void Awake()
        {
            base.Awake();

            continueButton.onButtonPressed.AddListener(on_ContinueButton);
        }

        /// <summary>
        /// Shows the window with the given unlock's details
        /// </summary>
        /// <param name="unlock">The lesson unlock to show</param>
        public async Awaitable Do_ShowUnlock(LessonUnlock unlock)
        {
            titleText.Do_SetText(unlock.lessonName);
            descriptionText.Do_SetText(unlock.lessonDescription);

            do_SetBadge(unlock.lessonBadgeKey);

            do_BuildLayout();

            // Blocks the caller until Continue is pressed, which lets unlock windows be shown one
            // after another.
            while (!isContinuePressed)
            {
                await Awaitable.NextFrameAsync();
            }
        }

        private void do_SetBadge(string badgeKey)
        {
            bool found = false;
            foreach (var badge in badges)
            {
                // Only the first badge whose GameObject name equals the key is shown; later
                // duplicates and every non-match are hidden, and an unknown key hides all of them.
                if (found || badge.name != badgeKey)
                {
                    badge.SetActive(false);
                    continue;
                }

                badge.SetActive(true);
                found = true;
            }
        }

        private void do_BuildLayout()
        {
            // Yes, I need these +32 extra pixels because otherwise it overlaps with the layout.
            // Don't ask me why, I don't know either.
            descriptionTextRectT.sizeDelta = new Vector2(descriptionTextRectT.sizeDelta.x, descriptionTextTmp.preferredHeight + 32f);
            layout.BuildLayout();
            // The window is made 100 units taller than the content the layout built, to leave room
            // for the frame around it.
            windowRectT.sizeDelta = new Vector2(windowRectT.sizeDelta.x, layout.RectTransform.sizeDelta.y + 100f);
        }

        void on_ContinueButton()
        {
            isContinuePressed = true;
            // Input is disabled before closing so a second press during the close cannot run the
            // handler again.
            continueButton.Do_SetInputEnabled(false, false);
            do_Close();
        }
    }
}
