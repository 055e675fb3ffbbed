using UnityEngine;

namespace SELTAVEL.PortfolioApp
{
    /// <summary>
    /// Base of the portfolio's views: a UI object with a RectTransform. Alpha and interactable go through a
    /// CanvasGroup that is added when first needed; front and back are the sibling order.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public class View : MonoBehaviour, IView
    {
        private CanvasGroup canvasGroup;

        public RectTransform rectTransform => transform as RectTransform;

        public bool visible
        {
            get => gameObject.activeSelf;
            set => gameObject.SetActive(value);
        }

        public float alpha
        {
            get => get_CanvasGroup().alpha;
            set => get_CanvasGroup().alpha = value;
        }

        public bool interactable
        {
            get => get_CanvasGroup().interactable;
            set => get_CanvasGroup().interactable = value;
        }

        public Rect rect => rectTransform.rect;

        public void AddView(IView view)
        {
            if (view is Component component)
            {
                component.transform.SetParent(transform, false);
            }
        }

        public void RemoveFromHierarchy()
        {
            transform.SetParent(null, false);
        }

        /// <summary>
        /// Stretches over the parent: anchors at its corners and no offsets.
        /// </summary>
        public void FitToParent()
        {
            rectTransform.anchorMin = Vector2.zero;
            rectTransform.anchorMax = Vector2.one;
            rectTransform.offsetMin = Vector2.zero;
            rectTransform.offsetMax = Vector2.zero;
        }

        public void BringForward()
        {
            transform.SetAsLastSibling();
        }

        public void SendBackward()
        {
            transform.SetAsFirstSibling();
        }

        public void Unload()
        {
            Destroy(gameObject);
        }

        /// <summary>
        /// Redraws from the current state; views override it and call the base.
        /// </summary>
        public virtual void RefreshView()
        {
        }

        private CanvasGroup get_CanvasGroup()
        {
            if (canvasGroup == null)
            {
                canvasGroup = GetComponent<CanvasGroup>();
                if (canvasGroup == null)
                {
                    canvasGroup = gameObject.AddComponent<CanvasGroup>();
                }
            }
            return canvasGroup;
        }
    }
}
