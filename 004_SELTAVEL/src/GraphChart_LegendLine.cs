/*
 * Turns an Image into a grid line running the full length across or up its parent, at a given
 * offset, thickness and colour.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SELTAVEL
{
    public class GraphChart_LegendLine : MonoBehaviour
    {
        [SerializeField] private RectTransform  thisRectT = null;
        [SerializeField] private Image          image     = null;

        // +-----------------------------------------------------------------+
        // |  Functions                                                      |
        // +-----------------------------------------------------------------+

        public void Do_SetHorizontal(float position, float thickness, Color color)
        {
            // Anchors span the parent's bottom edge, and zero offsets stretch the line over the
            // full width; the height then becomes the thickness and y becomes the offset.
            thisRectT.anchorMin     = Vector2.zero;
            thisRectT.anchorMax     = Vector2.right;
            thisRectT.offsetMin     = Vector2.zero;
            thisRectT.offsetMax     = Vector2.zero;
            thisRectT.sizeDelta     = new Vector2(thisRectT.sizeDelta.x, thickness);
            thisRectT.anchoredPosition   = new Vector2(thisRectT.anchoredPosition.y,  position);

            image.color = color;
        }

        public void Do_SetVertical(float position, float thickness, Color color)
        {
            // Same scheme along the left edge: anchors span the full height, the width becomes the
            // thickness and x becomes the offset.
            thisRectT.anchorMin     = Vector2.zero;
            thisRectT.anchorMax     = Vector2.up;
            thisRectT.offsetMin     = Vector2.zero;
            thisRectT.offsetMax     = Vector2.zero;
            thisRectT.sizeDelta     = new Vector2(thickness, thisRectT.sizeDelta.y);
            thisRectT.anchoredPosition   = new Vector2(position, thisRectT.anchoredPosition.y);

            image.color = color;
        }
    }
}
