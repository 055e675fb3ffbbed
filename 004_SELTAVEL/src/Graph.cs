/*
 * Plots values as points joined by lines, on top of GraphChart_Base, which supplies values, the
 * min and max, the label and the position and color helpers. do_PlotData stops any running
 * animation and matches the pooled point and line counts to the values. If animate is set, it
 * tweens every point over 0.5 s and redraws every line each frame so the lines follow the points.
 * Recycle returns points and lines to the pool after the base clean-up.
 */
using System.Collections.Generic;
using UnityEngine;
using static MHUtils.Coroutines;

namespace SELTAVEL
{
    public class Graph : GraphChart_Base, MHUtils.IRecyclable
    {
        [Header("Graph")]
        [SerializeField]
        private bool animate = true;

        [Header("Prefabs")]
        [SerializeField]
        private Graph_Point pointPrefab;
        [SerializeField]
        private RectTransform pointParent;
        [SerializeField]
        private Graph_Line linePrefab;
        [SerializeField]
        private RectTransform lineParent;

        private List<Graph_Point> points = new List<Graph_Point>();
        private List<Graph_Line> lines = new List<Graph_Line>();

        private Coroutine animateRoutine;

        public override void Recycle()
        {
            base.Recycle();

            MHUtils.Recycler.Store(ref points);
            MHUtils.Recycler.Store(ref lines);
        }

        /// <summary>
        /// Points must be placed before lines, because each line is built from two placed points.
        /// </summary>
        protected override void do_PlotData()
        {
            if (animateRoutine != null)
            {
                StopCoroutine(animateRoutine);
            }

            do_SetPoints();
            do_SetLines();

            if (animate)
            {
                animateRoutine = StartCoroutine(Lerp(lerp =>
                {
                    for (int i = 0; i < points.Count; i++)
                    {
                        points[i].Do_Animate(lerp);
                    }

                    for (int i = 0; i < lines.Count; i++)
                    {
                        lines[i].Do_SetLine();
                    }
                }, 0.5f, MHUtils.EaseType.Quadratic_Out, MHUtils.CalculateType.CodeOptimized));
            }
        }

        private void do_SetPoints()
        {
            MHUtils.Recycler.MatchCount(values.Length, ref points, pointPrefab, pointParent);

            // Set point values
            float minValue = this.minValue;
            // When the range crosses zero, points rise from 0; otherwise they rise from the
            // minimum. Min -10, max 40 starts at 0; min 5, max 40 starts at 5; without animation
            // the value is null.
            float maxValue = this.maxValue;

            float? animationStartValue = animate
                ? (float?)(minValue < 0f && maxValue > 0f ? 0f : minValue)
                : null;

            for (int i = 0; i < points.Count; i++)
            {
                // ii is a per-iteration copy, so each point's callback keeps its own index.
                int ii = i;

                points[i].Do_SetPoint(
                    get_PositionX(i),
                    get_PositionY(values[i].Item1),
                    get_ValueColor(values[i].Item1),
                    () => on_PointPressed(ii),
                    animationStartValue);
            }
        }

        private void do_SetLines()
        {
            // One line fewer than points: 4 values give 3 lines, and line i joins point i to point
            // i + 1.
            MHUtils.Recycler.MatchCount(values.Length - 1, ref lines, linePrefab, lineParent);

            for (int i = 0; i < lines.Count; i++)
            {
                lines[i].Do_SetLine(points[i], points[i + 1]);
            }
        }

        private void on_PointPressed(int index)
        {
            // Item2 is turned into a GameDate for the label text, and the value is formatted as
            // money without rounding.
            label.Do_ShowLabel(MoneyUI.Do_FormatMoney(values[index].Item1, true), new GameDate(values[index].Item2).Get_String(), points[index].transform);
        }
    }
}
