/*
 * Lets the player split a payment between a mortgage and money on hand, using a slider of 20
 * steps. Do_SetWindow stores the amount and callbacks and starts at the full-mortgage step. Each
 * slider change recomputes both shares, marks in red any share FinanceManager reports it cannot
 * cover, and enables Accept only if both can be covered. Accept checks again, closes the window
 * and reports the mortgage amount. Cancelling goes through on_Close, which invokes onCancelled.
 */
using System;
using MHUtils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SELTAVEL
{
    public class Window_MortgageSlider : Window
    {
        /// <summary>
        /// The slider runs over whole numbers from 0 to this value, so each step is one twentieth
        /// of the amount.
        /// </summary>
        private const int percentageSteps = 20;



        [UnityEngine.Header("Mortgage slider")]
        [UnityEngine.SerializeField]
        private LocalizationText text = default;
        [UnityEngine.SerializeField]
        private Slider slider = default;
        [UnityEngine.SerializeField]
        private TextMeshProUGUI mortgagePercentageText = default;
        [UnityEngine.SerializeField]
        private TextMeshProUGUI mortgageMoneyText = default;
        [UnityEngine.SerializeField]
        private TextMeshProUGUI pocketPercentageText = default;
        [UnityEngine.SerializeField]
        private TextMeshProUGUI pocketMoneyText = default;
        [UnityEngine.SerializeField]
        private MHUtils.MH_Button acceptButton = default;
        [UnityEngine.SerializeField]
        private MHUtils.MH_Button cancelButton = default;

        private int amount;
        /// <summary>
        /// Set by on_SliderChanged and read by on_AcceptButton, so Accept uses the last value
        /// shown.
        /// </summary>
        private int mortgageAmount;

        private Action<int> onMortgageValueSelected;
        private Action onCancelled;

        private ActionToken showMortgageToken;



        protected override void Awake()
        {
            base.Awake();

            acceptButton.onButtonPressed.AddListener(on_AcceptButton);
            cancelButton.onButtonPressed.AddListener(on_CancelButton);

            slider.minValue = 0;
            slider.maxValue = percentageSteps;
            slider.wholeNumbers = true;            
            slider.onValueChanged.AddListener(on_SliderChanged);
        }

        protected override void OnEnable()
        {
            base.OnEnable();

            // A token is held from enable until OnDisable returns it.
            MortgageUI.Instance.showMoneyTokens.Do_RefreshToken(ref showMortgageToken);
        }

        private void OnDisable()
        {
            ActionToken.Do_Return(ref showMortgageToken);
        }



        public void Do_SetWindow(
            int amount,
            Action<int>onMortgageValueSelected,
            Action onCancelled = null
            )
        {
            this.amount = amount;
            this.onMortgageValueSelected = onMortgageValueSelected;
            this.onCancelled = onCancelled;

            text.Do_SetParameter(MoneyUI.Do_FormatMoney(amount));

            // Setting the value without notify and then calling the handler directly refreshes the
            // texts and the button even when the slider was already at 20.
            slider.SetValueWithoutNotify(percentageSteps);
            on_SliderChanged(percentageSteps);
        }



        private void on_SliderChanged(float value)
        {
            Percentage mortgagePercentage = new Percentage(value / percentageSteps);
            // The pocket share is the mortgage share's points subtracted from 1000.
            Percentage pocketPercentage = new Percentage(1000 - mortgagePercentage.PointsValue);

            mortgagePercentageText.text = mortgagePercentage.Get_PercentageString();
            pocketPercentageText.text = pocketPercentage.Get_PercentageString();

            // Rounding up puts any fraction on the mortgage side. For example, if 15 steps give
            // 0.75, an amount of 1001 yields ceil(750.75) = 751 mortgaged and 250 from pocket.
            mortgageAmount = Mathf.CeilToInt(amount * mortgagePercentage.PercentageValue);
            int pocketAmount = amount - mortgageAmount;

            string mortgageValueString = MoneyUI.Do_FormatMoney(mortgageAmount);
            string pocketValueString = MoneyUI.Do_FormatMoney(pocketAmount);

            bool mortgageEnough = true;
            if (!MHUtils.Singleton<FinanceManager>.Instance.Get_HasMortgageAmount(mortgageAmount))
            {
                mortgageEnough = false;
                mortgageValueString = $"<color=red>{mortgageValueString}</color>";
            }
            if (!MHUtils.Singleton<FinanceManager>.Instance.Get_HasEnoughMoney(pocketAmount))
            {
                mortgageEnough = false;
                pocketValueString = $"<color=red>{pocketValueString}</color>";
            }

            mortgageMoneyText.text = mortgageValueString;
            pocketMoneyText.text = pocketValueString;

            acceptButton.Do_SetInputEnabled(mortgageEnough);
        }



        private void on_AcceptButton()
        {
            int pocketAmount = amount - mortgageAmount;

            // Funds are checked again at the moment of acceptance rather than relying on the
            // button state. A failing check logs an error and cancels instead of paying.
            if(!MHUtils.Singleton<FinanceManager>.Instance.Get_HasMortgageAmount(mortgageAmount) ||
                    !MHUtils.Singleton<FinanceManager>.Instance.Get_HasEnoughMoney(pocketAmount))
            {
                Debug.LogError($"Payment should not be allowed: {amount}, {mortgageAmount}, {pocketAmount}");
                on_CancelButton();
                return;
            }

            do_Close();

            onMortgageValueSelected?.Invoke(mortgageAmount);
        }
        private void on_CancelButton()
        {
            on_Close();
        }

        /// <summary>
        /// If the base refuses to close, onCancelled is not invoked.
        /// </summary>
        protected override bool on_Close()
        {
            if (!base.on_Close())
            {
                return false;
            }

            onCancelled?.Invoke();
            return true;
        }
    }
}
