/*
 * Common base for axis labels: holds the text and the rect, while Do_SetPosition does nothing here
 * and subclasses move the rect along one axis.
 */
using TMPro;
using UnityEngine;

namespace SELTAVEL
{
    abstract public class GraphChart_Legend : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI        text        = null;
        [SerializeField] protected RectTransform        thisRectT   = null;

        public virtual void Do_SetPosition(float position) { }

        public void Do_SetText(string text)
        {
            this.text.text  = text;
        }
    }
}
