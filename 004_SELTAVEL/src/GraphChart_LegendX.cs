/*
 * X-axis label, moved to the given x with y reset to 0.
 */
using UnityEngine;

namespace SELTAVEL
{
    public class GraphChart_LegendX : GraphChart_Legend
    {
        public override void Do_SetPosition(float position)
        {
            thisRectT.anchoredPosition = new Vector2(position, 0);
        }
    }
}
