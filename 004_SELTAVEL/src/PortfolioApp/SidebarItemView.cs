/*
 * Renders one clickable sidebar row with an index, theme and title, a status swatch and two lock
 * overlays, and animates its hover and selection backgrounds. The serialized selected flag drives
 * every colour and the selected background's scale through the expression-bodied properties, which
 * PerformSelectedAnimation uses as animation targets, while RefreshView sets the matching scale
 * and text colours directly. Pointer enter and exit restart the hover coroutine, while
 * SetSelectedState stops both coroutines and replays the selection transition. A click passes the
 * row's sibling index to the parent SidebarView, which calls SetSelectedState back on this row and
 * on the previously selected one.
 */
using System.Collections;
using MHUtils;
using NaughtyAttributes;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace SELTAVEL.PortfolioApp
{
    [SelectionBase]
    public class SidebarItemView : View, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
    {
        [BoxGroup("Colors")]
        [SerializeField]
        [OnValueChanged("UpdateView")]
        private Color hoverBackgroundColor = Color.white;

        public Color HoverBackgroundImageColor => hoverBackgroundColor;


        [BoxGroup("Colors")]
        [SerializeField]
        [OnValueChanged("UpdateView")]
        private Color selectedBackgroundColor = Color.white;

        /// <summary>
        /// Clear when deselected, so the selection animation fades the background out while
        /// collapsing it.
        /// </summary>
        public Color SelectedBackgroundImageColor => selected ? selectedBackgroundColor : Color.clear;


        [BoxGroup("Colors")]
        [SerializeField]
        [OnValueChanged("UpdateView")]
        private Color statusColor = Color.white;

        [BoxGroup("Colors")]
        [SerializeField]
        [OnValueChanged("UpdateView")]
        private Color indexTextColor = Color.white;

        [BoxGroup("Colors")]
        [SerializeField]
        [OnValueChanged("UpdateView")]
        private Color selectedStatusColor = Color.white;

        public Color StatusImageColor => selected ? selectedStatusColor : statusColor;


        [BoxGroup("Colors")]
        [SerializeField]
        [OnValueChanged("UpdateView")]
        private Color titleTextColor = Color.white;

        [BoxGroup("Colors")]
        [SerializeField]
        [OnValueChanged("UpdateView")]
        private Color selectedTitleTextColor = Color.white;

        public Color TitleTextColor => selected ? selectedTitleTextColor : titleTextColor;

        /// <summary>
        /// When selected, the index text uses selectedTitleTextColor like the title; there is no
        /// separate selected index colour.
        /// </summary>
        public Color IndexTextColor => selected ? selectedTitleTextColor : indexTextColor;

        [BoxGroup]
        [SerializeField]
        private float hoverAnimationDuration = 0.1f;

        [BoxGroup]
        [SerializeField]
        private float selectedAnimationDuration = 0.15f;

        /// <summary>
        /// Found among the parents by Start when left unassigned; the click handler dereferences
        /// it.
        /// </summary>
        [BoxGroup("References")]
        [SerializeField]
        [ReadOnly]
        private SidebarView sidebar;

        [BoxGroup("References")]
        [SerializeField]
        [Required]
        private Image hoverBackgroundImage;

        [BoxGroup("References")]
        [SerializeField]
        [Required]
        private Image selectedBackgroundImage;

        [BoxGroup("References")]
        [SerializeField]
        [Required]
        private Image statusImage;

        [BoxGroup("References")]
        [SerializeField]
        [Required]
        private TextMeshProUGUI indexText;

        [BoxGroup("References")]
        [SerializeField]
        [Required]
        private Image titleTextContainerImage;

        [BoxGroup("References")]
        [SerializeField]
        [Required]
        private TextMeshProUGUI themeText;

        [BoxGroup("References")]
        [SerializeField]
        [Required]
        private TextMeshProUGUI titleText;

        [BoxGroup("References")]
        [SerializeField]
        [Required]
        private GameObject lockContainer;

        [BoxGroup("References")]
        [SerializeField]
        [Required]
        private GameObject lockByTeacherContainer;

        [BoxGroup("Properties")]
        [SerializeField]
        [OnValueChanged("UpdateView")]
        private bool selected;

        /// <summary>
        /// A zero x-scale collapses the background horizontally about its pivot while keeping its
        /// height, so selecting grows it sideways.
        /// </summary>
        public Vector3 SelectedBackgroundImageScale =>
            selected == false ? new Vector3(0f, 1f, 1f) : new Vector3(1f, 1f, 1f);

        [BoxGroup("Properties")]
        [SerializeField]
        [OnValueChanged("UpdateView")]
        private bool locked;

        [BoxGroup("Properties")]
        [SerializeField]
        [OnValueChanged("UpdateView")]
        private int index;

        [BoxGroup("Properties")]
        [SerializeField]
        [OnValueChanged("UpdateView")]
        private string theme;

        [BoxGroup("Properties")]
        [SerializeField]
        [OnValueChanged("UpdateView")]
        private string title;

        /// <summary>
        /// Set by callers, not by SetStatusColor; when true the selected background uses the status
        /// colour rather than selectedBackgroundColor.
        /// </summary>
        public bool HasCustomStatusColor { get; set; }

        private Coroutine selectCoroutine;
        private Coroutine hoverCoroutine;

        public override void RefreshView()
        {
            base.RefreshView();

            selectedBackgroundImage.rectTransform.localScale = selected ? Vector3.one : new Vector3(0f, 1f, 1f);
            // The colour is assigned even when deselected; the zero x-scale set just above is what
            // hides the background.
            selectedBackgroundImage.color = HasCustomStatusColor ? statusColor : selectedBackgroundColor;

            statusImage.color = selected ? selectedStatusColor : statusColor;

            indexText.color = selected ? selectedTitleTextColor : indexTextColor;
            titleText.color = selected ? selectedTitleTextColor : titleTextColor;

            indexText.text = index.ToString();
            themeText.text = theme;
            titleText.text = title;
        }

        public void SetSelectedState(bool isSelected)
        {
            // Repeating the current state returns before touching coroutines, so a running
            // transition is not restarted.
            if (selected == isSelected)
            {
                return;
            }

            if (selectCoroutine != null)
            {
                // Both transitions are stopped through Coroutines; a hover animation halted here
                // leaves the hover background wherever it was until the next hover change.
                Coroutines.StopCoroutine(selectCoroutine);
            }

            if (hoverCoroutine != null)
            {
                Coroutines.StopCoroutine(hoverCoroutine);
            }

            selected = isSelected;
            // Started only after selected is updated, since the animation reads its targets from
            // the selected-dependent properties.
            selectCoroutine = Coroutines.PlayCoroutine(PerformSelectedAnimation());

            // Deselecting also plays the hover exit, collapsing the hover background; on selection
            // that coroutine would exit at once, so it is not started.
            if (selected == false)
            {
                hoverCoroutine = Coroutines.PlayCoroutine(PerformEnterExitAnimation(false));
            }
        }

        public void SetContent(int contentIndex, string contentTheme, string contentTitle)
        {
            this.index = contentIndex;
            this.theme = contentTheme;
            this.title = contentTitle;
            RefreshView();
        }

        public void SetLockedState(bool isLocked)
        {
            // This flag is shared with SetLockedByTeacherState: if either method already set
            // locked to true, a call passing true returns here without showing this overlay.
            if (locked == isLocked)
            {
                return;
            }

            locked = isLocked;
            lockContainer.SetActive(locked);
            // Unlocking hides both overlays, e.g. SetLockedByTeacherState(true) then
            // SetLockedState(false) clears the teacher overlay too.
            if (locked == false)
            {
                lockByTeacherContainer.SetActive(false);
            }

            RefreshView();
        }

        public void SetLockedByTeacherState(bool isLocked)
        {
            if (locked == isLocked)
            {
                return;
            }

            locked = isLocked;
            lockByTeacherContainer.SetActive(locked);
            if (locked == false)
            {
                lockContainer.SetActive(false);
            }

            RefreshView();
        }

        public void SetStatusColor(StatusViewColorPair statusColorPair)
        {
            // Replaces the unselected status and index colours and paints them at once.
            statusColor = statusColorPair.BackgroundColor;
            indexTextColor = statusColorPair.TextColor;
            statusImage.color = statusColorPair.BackgroundColor;
            indexText.color = statusColorPair.TextColor;
            // On a selected row RefreshView then reapplies the selected colours, so the new pair
            // shows only through the background when HasCustomStatusColor is true.
            RefreshView();
        }

        private void Start()
        {
            if (sidebar == null)
            {
                sidebar = GetComponentInParent<SidebarView>();
            }
        }

        private IEnumerator PerformEnterExitAnimation(bool enter)
        {
            // A selected row ignores hover, keeping the hover background from changing while the
            // selection is shown.
            if (selected)
            {
                yield break;
            }

            var endScale = enter ? Vector3.one : new Vector3(0f, 1f, 1f);
            var endColor = enter ? hoverBackgroundColor : Color.clear;

            yield return StartCoroutine(AnimationUtility.Animate(hoverAnimationDuration, new[]
            {
                AnimationUtility.LerpScale(hoverBackgroundImage.rectTransform, endScale),
                AnimationUtility.LerpColor(hoverBackgroundImage, endColor)
            }));
            yield return null;
        }

        private IEnumerator PerformSelectedAnimation()
        {
            // Targets are read when the coroutine body first runs, after SetSelectedState has
            // updated selected.
            yield return StartCoroutine(
                AnimationUtility.Animate(selectedAnimationDuration, new[]
                {
                    AnimationUtility.LerpScale(selectedBackgroundImage.rectTransform, SelectedBackgroundImageScale),
                    AnimationUtility.LerpColor(selectedBackgroundImage,
                        HasCustomStatusColor ? statusImage.color : SelectedBackgroundImageColor),
                    AnimationUtility.LerpColor(statusImage, StatusImageColor),
                    AnimationUtility.LerpTextColor(titleText, TitleTextColor),
                    AnimationUtility.LerpTextColor(indexText, IndexTextColor)
                }));

            // Snaps every element and the texts to the final state once the animation coroutine
            // returns.
            RefreshView();
            yield return null;
        }

        void IPointerEnterHandler.OnPointerEnter(PointerEventData eventData)
        {
            // Each enter or exit stops the previous hover animation so the new one starts from
            // wherever the background currently is.
            if (hoverCoroutine != null)
            {
                StopCoroutine(hoverCoroutine);
            }

            hoverCoroutine = StartCoroutine(PerformEnterExitAnimation(true));
        }

        void IPointerExitHandler.OnPointerExit(PointerEventData eventData)
        {
            if (hoverCoroutine != null)
            {
                StopCoroutine(hoverCoroutine);
            }

            hoverCoroutine = StartCoroutine(PerformEnterExitAnimation(false));
        }

        void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
        {
            // The sibling index is used as the list index; SidebarView.Add both appends the row to
            // its list and parents it last under the content container, keeping the two orders
            // aligned. The tab index is always 0 from here.
            sidebar.SelectItem(gameObject.transform.GetSiblingIndex(), 0);
        }
    }
}
