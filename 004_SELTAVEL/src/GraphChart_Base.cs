/*
 * Draws a scrollable chart of (value, day) pairs. Do_SetData clears the previous plot, finds the
 * lowest and highest value, and sizes the plot area. It then lays out day labels along X, and
 * value labels with grid lines along Y. Last, it hands off to a subclass's do_PlotData to draw the
 * data itself. The shared fields values, minValue, maxValue and areaRect are filled in that order,
 * and get_PositionX and get_PositionY read them, so a subclass may only use them once those steps
 * have run. Grid lines and axis labels come from Recycler and go back through Recycler.Store in
 * Recycle, which also runs at the start of every new data set.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using MHUtils;

namespace SELTAVEL
{
    /// <summary>
    /// Use 'Do_SetData' to plot your graph.
    /// *1. Call 'Do_EmptyData'
    /// *2. Call 'Do_SetData'
    /// *3. Call 'Recycle'
    /// </summary>
    public abstract class GraphChart_Base : MonoBehaviour, IRecyclable
    {
        #region Variables

        // +-----------------------------------------------------------------+
        // |  Inspector                                                      |
        // +-----------------------------------------------------------------+

        [Header("Base")]
        [SerializeField] private float      minDataSpacing      = 32f;
        /// <summary>
        /// Inset in pixels on every side of the plot area; it is also areaRect's origin, so the
        /// content rect grows by twice this value in each direction.
        /// </summary>
        [SerializeField] private float      edgePadding         = 16f;
        /// <summary>
        /// Number of value labels and horizontal grid lines, spread evenly from minValue to
        /// maxValue.
        /// </summary>
        [SerializeField] private int        legendYCount        = 5;

        /// <summary>
        /// When set, a data set whose values are all positive still starts its Y axis at zero
        /// instead of at its lowest value.
        /// </summary>
        [SerializeField] private bool           zeroAsMinValue  = false;
        /// <summary>
        /// Chooses between one colour for every value and red or green by sign; see get_ValueColor.
        /// </summary>
        [SerializeField] private ColorMode      colorMode       = ColorMode.Default;
        [Space]
        [SerializeField] private Color          defaultValueColor       = Color.blue;
        [SerializeField] private Color          redValueColor           = Color.red;
        [SerializeField] private Color          greenValueColor         = Color.green;

        #region Layout

        [Space]
        [SerializeField] private ScrollRect     scrollRect      = null;
        [SerializeField] private RectTransform  contentRect     = null;
        [SerializeField] private RectTransform  fullAreaRect    = null;
        [SerializeField] protected GraphChart_Label label       = null;

        [Space]
        [SerializeField] private GraphChart_LegendLine  legendLinePrefab    = null;
        [SerializeField] private RectTransform          legendLineParent    = null;
        [SerializeField] private Color                  lineColorThin       = Color.white;
        [SerializeField] private Color                  lineColorThick      = Color.white;
        [SerializeField] private float                  lineThicknessThin   = 1f;
        [SerializeField] private float                  lineThicknessThick  = 2f;

        [SerializeField] private GraphChart_LegendX legendXPrefab   = null;
        [SerializeField] private RectTransform      legendXParent   = null;

        [SerializeField] private GraphChart_LegendY legendYPrefab   = null;
        [SerializeField] private RectTransform      legendYParent   = null;


        #endregion

        // +-----------------------------------------------------------------+
        // |  Data                                                           |
        // +-----------------------------------------------------------------+

        // Static

        private List<GraphChart_LegendLine> legendLines     = new List<GraphChart_LegendLine>();
        private List<GraphChart_LegendX>    legendX         = new List<GraphChart_LegendX>();
        private List<GraphChart_LegendY>    legendY         = new List<GraphChart_LegendY>();

        // Data-set
        protected (int value, int day)[]    values;
        /// <summary>
        /// Plot area inside contentRect, in the content's local pixels; get_AreaRect computes it
        /// before any legend or point is placed.
        /// </summary>
        protected Rect                      areaRect;
        /// <summary>
        /// minValue and maxValue form the Y range that get_PositionY maps onto areaRect's height;
        /// minValue may be forced to 0 by zeroAsMinValue.
        /// </summary>
        protected int                       minValue;
        protected int                       maxValue;

        /// <summary>
        /// Read by get_LegendXSpacing to pick how many entries lie between day labels.
        /// </summary>
        protected TimeFrame                 timeFrame;

        private void OnEnable()
        {
            // Hides any value label left open when the chart is shown again.
            label.gameObject.SetActive(false);
        }

        #endregion

        // +-----------------------------------------------------------------+
        // |  Set Data                                                       |
        // +-----------------------------------------------------------------+

        // *1.

        public void Do_EmptyData()
        {
            // Passes the previous data set's grid lines and axis labels to the recycler and closes
            // the value label.
            Recycle();
            label.gameObject.SetActive(false);
        }

        // *2.

        public void Do_SetData((int value, int day)[]   values)
        {
            // Clearing first means a null or empty input still wipes the old plot before
            // returning.
            Do_EmptyData();     // *1

            if (values == null || values.Length == 0)
            {
                return;
            }

            this.values = values;

            // Order matters: the value range feeds do_SetLegendY and get_PositionY, and areaRect
            // must exist before any X or Y position is computed.
            get_EffectiveValueRange();

            get_AreaRect();
            do_SetLegendX();
            do_SetLegendY();

            // Content size is the area plus padding on both sides: with 16 padding and a 608x200
            // area it becomes 640x232.
            contentRect.sizeDelta               = areaRect.position * 2f + areaRect.size;
            // Scrolls to the right end, where the highest-index entry is drawn.
            scrollRect.horizontalNormalizedPosition = 1f;

            // Runs last, so the subclass sees the final values, range and area.
            do_PlotData();
        }

        // *3.

        public virtual void Recycle()
        {
            // With values cleared, get_PositionX and get_PositionY must not be used until the next
            // Do_SetData.
            values = null;

            Recycler.Store(ref legendLines);
            Recycler.Store(ref legendX);
            Recycler.Store(ref legendY);
        }

        protected abstract void do_PlotData();

        // +-----------------------------------------------------------------+
        // |  Utility                                                        |
        // +-----------------------------------------------------------------+

        private void get_AreaRect()
        {
            // Width is the larger of minDataSpacing per gap and the visible width minus padding.
            // Example: 10 values at 32 give 288 against 368 for a 400-wide view, so 368 is used
            // and the chart fits; 20 values give 608, which is wider and makes the content scroll.
            areaRect = new Rect(edgePadding, edgePadding, Mathf.Max((values.Length - 1) * minDataSpacing, fullAreaRect.rect.width - edgePadding * 2f), fullAreaRect.rect.height - edgePadding * 2f);
        }

        protected float get_PositionX(int dataIndex)
        {
            // With a single value there is no spacing, so the one entry is centred.
            float   normalized = values.Length > 1 ? dataIndex / (values.Length - 1f) : 0.5f;
            // Example: with 5 values, index 2 maps to 0.5, the middle of areaRect.
            return areaRect.x + normalized * areaRect.width;
        }

        protected float get_PositionY(int value)
        {
            // When every value is equal the range is zero, so the value is centred.
            float   normalized = maxValue != minValue ? (value - minValue) / (float) (maxValue - minValue) : 0.5f;
            // Example: minValue -100, maxValue 300 and value 0 give 0.25, a quarter of the way up
            // from areaRect.y.
            return areaRect.y + normalized * areaRect.height;
        }

        protected Color get_ValueColor(int value)
        {
            // In GreenAndRed mode only negatives are red; zero counts as green.
            if (colorMode == ColorMode.Default) return defaultValueColor;

            if (value < 0) return redValueColor;
            return greenValueColor;
        }

        #region Get Value Range

        /// <summary>
        /// Single pass over the values. The else-if is enough because a value below the running
        /// minimum can never also exceed the running maximum. The bool result reports whether there
        /// was any data.
        /// </summary>
        private bool get_EffectiveValueRange()
        {
            if (values == null || values.Length == 0)
            {
                minValue    = 0;
                maxValue    = 0;
                return false;
            }

            minValue = values[0].value;
            maxValue = values[0].value;

            for (int i = 1; i < values.Length; i++)
            {
                if (values[i].value < minValue)
                {
                    minValue = values[i].value;
                }
                else if (values[i].value > maxValue)
                {
                    maxValue = values[i].value;
                }
            }

            // Only an all-positive minimum is lowered to zero; a negative minimum is kept as is.
            if (zeroAsMinValue && minValue > 0)
            {
                minValue = 0;
            }

            return true;
        }

        #endregion

        #region LegendX

        private int get_LegendXSpacing()
        {
            // Entries between day labels per time frame; any other frame labels every entry.
            switch (timeFrame)
            {
                case TimeFrame.Daily:   return 7;
                case TimeFrame.Weekly:  return 4;
                case TimeFrame.Monthly: return 3;
                case TimeFrame.Yearly:  return 1;
                default:                return 1;
            }
        }

        private GraphChart_LegendLine get_NewValueLine()
        {
            GraphChart_LegendLine   valueLine = Recycler.Retrieve(legendLinePrefab, legendLineParent);
            // Tracked in legendLines so Recycle stores it with the other grid lines.
            legendLines.Add(valueLine);
            return valueLine;
        }

        private void do_SetLegendX()
        {
            int spacing = get_LegendXSpacing();

            // Walks backward from the last entry so the newest one is always labelled. Example: 10
            // values with Daily spacing 7 label indices 9 and 2.
            for (int i = values.Length - 1; i >= 0; i -= spacing)
            {
                float   posX    = get_PositionX(i);

                GraphChart_LegendX  legendX_New = Recycler.Retrieve(legendXPrefab, legendXParent);
                legendX.Add(legendX_New);
                legendX_New.Do_SetText((new GameDate(values[i].day)).Get_String());
                legendX_New.Do_SetPosition(posX);

                // Each day label also gets a thin vertical grid line at the same x.
                get_NewValueLine().Do_SetVertical(posX, lineThicknessThin, lineColorThin);
            }
        }

        #endregion

        #region LegendY

        private void do_SetLegendY()
        {
            // The loop below indexes legendY from 0 to legendYCount - 1, so the list must hold at
            // least legendYCount entries after this call.
            Recycler.MatchCount(legendYCount, ref legendY, legendYPrefab, legendYParent);

            for (int i = 0; i < legendYCount; i++)
            {
                float   normalized  = i / (legendYCount - 1f);
                // Label values are rounded to whole numbers. Example: min -100, max 300 and a
                // count of 5 give -100, 0, 100, 200 and 300.
                int     value    = Mathf.RoundToInt(Mathf.Lerp(minValue, maxValue, normalized));
                // Positioned from the rounded value, so each label and its grid line sit exactly
                // at the value shown.
                float   posY        = get_PositionY(value);

                legendY[i].Do_SetPosition(posY);
                legendY[i].Do_SetText(MoneyUI.Do_FormatMoney(value));

                get_NewValueLine().Do_SetHorizontal(posY, lineThicknessThin, lineColorThin);
            }

            // A thick zero line is added only when the range spans zero, as in -100..300, and not
            // for 50..300.
            if (minValue <= 0 && maxValue >= 0)
            {
                get_NewValueLine().Do_SetHorizontal(get_PositionY(0), lineThicknessThick, lineColorThick);
            }
        }

        #endregion

        // +-----------------------------------------------------------------+
        // |  Definitions                                                    |
        // +-----------------------------------------------------------------+

        public enum TimeFrame
        {
            Daily,
            Weekly,
            Monthly,
            Yearly,
        }

        public enum ColorMode
        {
            Default,
            GreenAndRed,
        }
    }
}
