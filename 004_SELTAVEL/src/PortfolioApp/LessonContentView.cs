/*
 * Fills the lesson tab's texts and start button with values the caller passes in; it keeps no
 * lesson of its own. The start button therefore asks the nearest PortfolioController among its
 * parents, inactive ones included, to start whatever lesson that controller has selected. Whether
 * the button can be pressed and what it says are both set from outside.
 */
using NaughtyAttributes;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SELTAVEL.PortfolioApp
{
    /// <summary>
    /// The lesson tab: theme, title, descriptions, XP, the pill naming the required lesson, and the start button,
    /// which starts the selected lesson through the PortfolioController above this view.
    /// </summary>
    public class LessonContentView : View
    {
        [BoxGroup("References")]
        [SerializeField, Required] private TextMeshProUGUI themeText;
        [BoxGroup("References")]
        [SerializeField, Required] private TextMeshProUGUI titleText;
        [BoxGroup("References")]
        [SerializeField, Required] private TextMeshProUGUI shortDescriptionText;
        [BoxGroup("References")]
        [SerializeField, Required] private TextMeshProUGUI xpText;
        [BoxGroup("References")]
        [SerializeField, Required] private TextMeshProUGUI descriptionText;
        [BoxGroup("References")]
        [SerializeField, Required] private Button lessonStartButton;
        [BoxGroup("References")]
        [SerializeField, Required] private TextMeshProUGUI lessonStartButtonText;
        [BoxGroup("References")]
        [Required] public Pill requiredLessonPill;

        private void Awake()
        {
            // Hooked up once in Awake, so the button keeps a single listener however often the
            // content is refreshed.
            lessonStartButton.onClick.AddListener(on_LessonStartButton);
        }

        public void SetLessonContent(string theme, string title, string shortDescription, int xp, string description)
        {
            themeText.text = theme;
            titleText.text = title;
            shortDescriptionText.text = shortDescription;
            // For example, an xp of 150 shows as "150 XP".
            xpText.text = xp + " XP";
            descriptionText.text = description;
        }

        public void SetLessonStartButtonActive(bool active)
        {
            lessonStartButton.interactable = active;
        }

        public void SetLessonStartButtonText(string text)
        {
            lessonStartButtonText.text = text;
        }

        private void on_LessonStartButton()
        {
            // Looked up on every click rather than cached; when no controller is found the click
            // does nothing.
            var controller = GetComponentInParent<PortfolioController>(true);
            if (controller != null)
            {
                controller.StartSelectedLesson();
            }
        }
    }
}
