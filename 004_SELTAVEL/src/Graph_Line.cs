/*
 * Draws a straight segment between two positions by moving, rotating and stretching one rect. It
 * can also remember two Graph_Point objects so the segment can be redrawn after they move.
 */
using MHUtils;
using UnityEngine;
using UnityEngine.UI;

namespace SELTAVEL
{
    public class Graph_Line : MonoBehaviour, IRecyclable
    {
        [SerializeField] private RectTransform  thisRectT = null;
        [SerializeField] private Image          lineImage = null;

        private bool        hasPoints       = false;
        private Graph_Point pointA          = null;
        private Graph_Point pointB          = null;

        // +-----------------------------------------------------------------+
        // |  Functions                                                      |
        // +-----------------------------------------------------------------+

        public void Do_SetLine(Vector2 pointA, Vector2 pointB)
        {
            // The rect is placed at pointA and turned so its up axis points at pointB. Example:
            // pointB directly to the right of pointA gives -90 degrees.
            thisRectT.anchoredPosition = pointA;

            // With identical points there is no direction, so the previous rotation is kept and
            // the length below becomes 0.
            if (pointA != pointB)
            {
                thisRectT.localEulerAngles = new Vector3(0f, 0f, Vector2.SignedAngle(Vector2.up, pointB - pointA));
            }

            // The height is the distance between the points; the width, which is the line's
            // thickness, is kept.
            thisRectT.sizeDelta = new Vector2(thisRectT.sizeDelta.x, Vector2.Distance(pointA, pointB));
        }

        public void Do_SetLine(Graph_Point pointA, Graph_Point pointB)
        {
            hasPoints = true;
            this.pointA = pointA;
            this.pointB = pointB;

            Do_SetLine(pointA.Get_Position(), pointB.Get_Position());
        }

        public void Do_SetLine()
        {
            // Without stored points, for example after Recycle, this does nothing; with them it
            // re-reads both current positions, such as while Graph_Point.Do_Animate moves them.
            if(hasPoints)
            {
                Do_SetLine(pointA.Get_Position(), pointB.Get_Position());
            }
        }

        public void Do_SetColor(Color color)
        {
            lineImage.color = color;
        }

        public void Recycle()
        {
            hasPoints   = false;
            pointA      = null;
            pointB      = null;
        }
    }
}
