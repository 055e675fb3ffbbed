/*
 * Single tab in a TabGroupView: shows its title, sits higher when selected, greys out when
 * disabled and, on click, asks its group to select it. Position changes are animated by
 * coroutines, and ExecuteInEditMode lets Awake apply the layout in the editor too.
 */
using UnityEngine;
using NaughtyAttributes;
using TMPro;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections;

namespace SELTAVEL
{
    [ExecuteInEditMode]
    public class TabView : PortfolioApp.View, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
    {
        [BoxGroup("References")]
        [SerializeField, ReadOnly] private TabGroupView tabGroup = null;

        [BoxGroup("References")]
        [Required(), SerializeField] private TextMeshProUGUI titleText = null;

        [BoxGroup("References")]
        [Required(), SerializeField] private RectTransform rect = null;

        [BoxGroup("References")]
        [Required(), SerializeField] private Image backgroundImage = null;      

        [BoxGroup("Properties")]
        [OnValueChanged(nameof(RefreshView))]
        [SerializeField] private string title = "Tab";

        [BoxGroup("Properties")]
        [OnValueChanged(nameof(RefreshView))]
        [SerializeField] private bool selected = false;

		[BoxGroup("Properties")]
		[OnValueChanged(nameof(RefreshView))]
		[SerializeField] private bool disabled = false;

		/// <summary>
		/// The running coroutines are kept so a new state change can stop them before starting
		/// another animation.
		/// </summary>
		private Coroutine selectCoroutine = null;
		private Coroutine hoverCoroutine = null;


		/// <summary>
		/// Sets the final position at once, with no animation: y = -8 when selected, y = -28 when
		/// not, 20 units apart.
		/// </summary>
		public override void RefreshView()
        {
            titleText.text = title;

            if (selected)
                rect.anchoredPosition = new Vector2(0, -8);
            else 
                rect.anchoredPosition = new Vector2(0, -28);
        }
 
        /// <summary>
        /// Returns early when the state is unchanged; otherwise any running hover or select
        /// animation is stopped so two coroutines never drive the position at once.
        /// </summary>
        public void SetSelectedState(bool isSelected)
        {
            if (selected == isSelected)
                return;

            if (hoverCoroutine != null)
                StopCoroutine(hoverCoroutine);
            if (selectCoroutine != null)
                StopCoroutine(selectCoroutine);

            this.selected = isSelected;
            selectCoroutine = StartCoroutine(PerformSelectAnimation());
        }

        public void SetDisabledState(bool isDisabled)
        {
            if (disabled == isDisabled)
                return;

            this.disabled = isDisabled;
            // Disabled greys the background to 0.5 and the title to 0.7; enabled restores white
            // and black.
            this.backgroundImage.color = isDisabled ? new Color(.5f, .5f, .5f, 1f) : Color.white;
            this.titleText.color = isDisabled ? new Color(.7f, .7f, .7f, 1f) : Color.black;
        }


        private void Awake()
        {
            RefreshView();
        }

        private void Start()
        {
            if (tabGroup == null)
                tabGroup = GetComponentInParent<TabGroupView>();
        }

        /// <summary>
        /// Eases from the current position, not the resting one, so an interrupted animation
        /// continues smoothly; for example, a stop halfway at y = -18 moves on from -18.
        /// </summary>
        private IEnumerator PerformSelectAnimation()
        {
            var startPosition = rect.anchoredPosition;
            var targetPosition = selected ? new Vector2(0, -8) : new Vector2(0, -28);
            var duration = 0.1f;
            var elapsedTime = 0f;

            // About 0.1 seconds; at 60 frames per second, roughly six steps.
            while (elapsedTime < duration)
            {
                elapsedTime += Time.deltaTime;
                // Clamping keeps t at 1 on the last frame, so the tab ends exactly on its target.
                var t = Mathf.Clamp01(elapsedTime / duration);
                t = AnimationCurve.EaseInOut(0, 0, 1, 1).Evaluate(t);
                rect.anchoredPosition = Vector2.Lerp(startPosition, targetPosition, t);
                yield return null;
            }
        }

        private IEnumerator PerformHoverAnimation(bool enter)
        {
            Vector2 startPosition = rectTransform.anchoredPosition;
            // Hover target works out to y = -14, 14 units up from the resting -28.
            Vector2 targetPosition = enter ? new Vector2(0, 14 - 28) : new Vector2(0, -28);
            float duration = 0.1f;
            float elapsedTime = 0f;

            while (elapsedTime < duration)
            {
                elapsedTime += Time.deltaTime;
                float t = Mathf.Clamp01(elapsedTime / duration);
                t = AnimationCurve.EaseInOut(0, 0, 1, 1).Evaluate(t);
                rectTransform.anchoredPosition = Vector2.Lerp(startPosition, targetPosition, t);
                yield return null;
            }
        }


        // Input

        void IPointerEnterHandler.OnPointerEnter(PointerEventData eventData)
        {
        }

        void IPointerExitHandler.OnPointerExit(PointerEventData eventData)
        {
        }

        /// <summary>
        /// Clicks on a disabled tab are ignored.
        /// </summary>
        void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
        {
			if (disabled)
				return;

			// The group is given the tab's sibling index, so it picks this tab only when the order
			// of the group's tabs list matches the sibling order.
			tabGroup.SelectTab(gameObject.transform.GetSiblingIndex());
        }
    }
}
