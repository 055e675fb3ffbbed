/*
 * Y-axis label, moved to the given y while keeping its current x.
 */
using UnityEngine;

namespace SELTAVEL
{
    public class GraphChart_LegendY : GraphChart_Legend
    {
        public override void Do_SetPosition(float position)
        {
            thisRectT.anchoredPosition = new Vector2(thisRectT.anchoredPosition.x, position);
        }
    }
}
