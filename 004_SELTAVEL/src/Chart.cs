/*
 * Draws a bar chart from (value, text) pairs. Do_SetValues first returns any earlier bars to the
 * pool and finds the value range. It widens that range, then has Recycler reuse or create one
 * Chart_Bar per value and spreads the bars across fullRect. Pressing a bar shows the label at that
 * bar, with the value rounded and formatted as money and the pair's text. Recycle hands the bars
 * back to the pool.
 */
using MHUtils;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace SELTAVEL
{
    public class Chart : MonoBehaviour, IRecyclable
    {
        [SerializeField]
        private ScrollRect scrollRect;
        [SerializeField]
        private RectTransform fullRect;
        [SerializeField]
        private RectTransform barParent;
        [SerializeField]
        private Chart_Bar barPrefab;
        [SerializeField]
        private GraphChart_Label label;

        private const float minSpacing = 32f;
        private const float minPadding = 50f;

        /// <summary>
        /// Kept so on_BarPressed can read the pressed bar's value and text later.
        /// </summary>
        private (float, string)[] values;

        private List<Chart_Bar> bars = new List<Chart_Bar>();

        private void OnEnable()
        {
            // The label starts hidden each time the chart is enabled, until a bar is pressed.
            label.gameObject.SetActive(false);
        }

        public void Do_SetValues((float, string)[] values)
        {
            // Runs even when the input is empty, so a null or empty array leaves the chart with no
            // bars.
            Recycle();

            if (values == null || values.Length == 0)
            {
                return;
            }

            this.values = values;

            // Calculate the chart values min, max and height
            Vector2 chartValues = new Vector2(values[0].Item1, values[0].Item1);
            // Finds min (x) and max (y) starting from the first value; for example 10, 50 gives x
            // = 10 and y = 50.
            for (int i = 1; i < values.Length; i++)
            {
                if (values[i].Item1 < chartValues.x)
                {
                    chartValues.x = values[i].Item1;
                }
                else if (values[i].Item1 > chartValues.y)
                {
                    chartValues.y = values[i].Item1;
                }
            }

            // Pads both ends by a tenth of the span. For 10..50 the span is 40, so x = 6 and y =
            // 54.
            float chartValuesHeight = chartValues.y - chartValues.x;
            chartValues.x -= chartValuesHeight * 0.1f;
            chartValues.y += chartValuesHeight * 0.1f;

            // A positive minimum is clamped to 0 so bars grow from zero; 6 becomes 0, while a
            // negative minimum is pushed 10% further down.
            if (chartValues.x > 0)
            {
                chartValues.x = 0;
            }
            else
            {
                chartValues.x *= 0.9f;
            }

            // Adds headroom on top; 54 becomes 59.4.
            chartValues.y *= 1.1f;

            // Do prefabs and matching
            float yPosition = (0 - chartValues.x) / (chartValues.y - chartValues.x) * fullRect.rect.height;
            // yPosition is the height of the zero line in fullRect; with x = 0 it is 0, and with a
            // range of -20..80 it is a fifth of the height.
            Recycler.MatchCount(values.Length, ref bars, barPrefab, barParent);
            // Set prefab values
            for (int i = 0; i < bars.Count; i++)
            {
                int ii = i;
                // With a single bar, the divisor is kept at 1 so the bar sits at x position 0.
                bars[i].Do_SetPosition(new Vector2((float)i / Mathf.Max(1f, (float)bars.Count - 1) * fullRect.rect.width, yPosition));
                // Height runs from the zero line to the value, so a value below zero gives a
                // negative height; with range 0..59.4, a value of 50 is about 0.84 of fullRect's
                // height.
                bars[i].Do_SetSize(new Vector2(minSpacing, (values[i].Item1 - chartValues.x) / (chartValues.y - chartValues.x) * fullRect.rect.height - yPosition));
                // ii is a per-iteration copy, so each callback keeps its own index rather than the
                // loop's final i.
                bars[i].Do_Subscribe(() => on_BarPressed(ii));
            }
        }

        public void Recycle()
        {
            Recycler.Store(ref bars);
        }

        private void on_BarPressed(int index)
        {
            label.Do_ShowLabel(MoneyUI.Do_FormatMoney(Mathf.RoundToInt(values[index].Item1), true), values[index].Item2, bars[index].transform);
        }
    }
}
