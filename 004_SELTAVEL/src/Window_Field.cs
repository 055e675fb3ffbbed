/*
 * Window for a riding field, built on the shared building window. Do_SetWindow runs the base
 * setup, stores the field, remembers its current ride price, loads the slider, fills the capacity
 * labels and moves the camera to the field's middle. Each slider change writes the rounded price
 * to the field at once, updates the VAT labels, and recolors the slider from the field's three
 * price thresholds.
 */
namespace SELTAVEL
{
    using System.Linq;
    using MHUtils;
    using TMPro;
    using UnityEngine;
    using UnityEngine.UI;

    public class Window_Field : Window_Building
    {
        [Header("Field")]
        [SerializeField]
        private Slider costsSlider;
        [SerializeField]
        private TextMeshProUGUI sliderValueText;
        [SerializeField]
        private TextMeshProUGUI sliderOldValueText;
        [SerializeField]
        private TextMeshProUGUI vatAmountText;
        [SerializeField]
        private TextMeshProUGUI excVatAmountText;
        [SerializeField]
        private Image sliderFillImage;
        [SerializeField]
        private Image sliderImage;
        [SerializeField]
        private Color[] sliderFeedbackColors;
        [Space]
        [SerializeField]
        private TextMeshProUGUI horsesPerBlockText;
        [SerializeField]
        private TextMeshProUGUI blocksPerDayText;
        [SerializeField]
        private TextMeshProUGUI ridersPerDayText;

        /// <summary>
        /// The price when the window was set up; the old-price label stays visible only while the
        /// slider differs from it.
        /// </summary>
        private int oldCosts;

        private Instance_Field field;

        protected override void Awake()
        {
            base.Awake();

            this.costsSlider.onValueChanged.AddListener(this.on_CostsSlider);
        }

        public void Do_SetWindow(Instance_Field field)
        {
            base.Do_SetWindow(field);

            // Assigned before the slider is set because changing Slider.value fires
            // onValueChanged, and on_CostsSlider uses this field.
            this.field = field;

            this.oldCosts = field.RideCosts;
            this.costsSlider.value = this.oldCosts;
            this.sliderOldValueText.text = MoneyUI.Do_FormatMoney(this.oldCosts);

            var rideBlocks = field.Get_RideBlocks();

            // Capacity limits come from RideBlock: 6 horses per block, 4 blocks and 24 riders per day.
            this.horsesPerBlockText.text = RideBlock.ridersPerBlock.ToString();
            this.blocksPerDayText.text = $"{rideBlocks.Count()} / {RideBlock.blocksPerDay}";
            this.ridersPerDayText.text = $"{RideBlock.Get_RiderCount(rideBlocks)} / {RideBlock.ridersPerDay}";

            // Tracks the field's middle point with the value 0.5f, so opening the window also
            // moves the camera.
            Singleton<CameraControls>.Instance.Do_TrackTransform(field.Movement.Get_MiddlePoint(), 0.5f);
        }

        private void on_CostsSlider(float value)
        {
            // The slider is float, so its value is rounded; the rounded price goes to the field on
            // every change, with no confirm step.
            var intValue = Mathf.RoundToInt(value);
            this.sliderValueText.text = MoneyUI.Do_FormatMoney(intValue);
            this.field.Do_SetCosts(intValue);

            this.sliderOldValueText.gameObject.SetActive(intValue != this.oldCosts);

            // VAT
            var vatType = VAT.Get_Type(FinancialHistoryType.Inc_Rec_Riders);
            // Prices the chosen amount under the VAT type for rider income and splits it into the
            // VAT amount and the amount without VAT for the two labels.
            var vat = VAT.Get_VAT(intValue, vatType, true, out var excVat);
            this.vatAmountText.text = MoneyUI.Do_FormatMoney(vat);
            this.excVatAmountText.text = MoneyUI.Do_FormatMoney(excVat);

            // Colors
            var ranges = this.field.CostsColorRanges;
            var offset = 5;
            Color newColor;

            // The rounded price picks a band: below x, below y, or otherwise. Each band passes the
            // 5 units just under its threshold and a pair of neighboring colors, together with the
            // unrounded slider value. Example: with x = 20, a price of 17 uses 15..20 and colors 0
            // and 1. sliderFeedbackColors needs at least four entries.
            if (intValue < ranges.x)
            {
                newColor = MHUtils.FrankMath.Remap(ranges.x - offset, ranges.x, this.sliderFeedbackColors[0], this.sliderFeedbackColors[1], value);
            }
            else if (intValue < ranges.y)
            {
                newColor = MHUtils.FrankMath.Remap(ranges.y - offset, ranges.y, this.sliderFeedbackColors[1], this.sliderFeedbackColors[2], value);
            }
            else
            {
                newColor = MHUtils.FrankMath.Remap(ranges.z - offset, ranges.z, this.sliderFeedbackColors[2], this.sliderFeedbackColors[3], value);
            }

            this.sliderFillImage.color = newColor;
            // Multiplying a Color scales alpha too, so alpha is put back to 1 to keep the darker
            // background opaque.
            newColor *= 0.8f;
            newColor.a = 1f;
            this.sliderImage.color = newColor;
        }
    }
}
