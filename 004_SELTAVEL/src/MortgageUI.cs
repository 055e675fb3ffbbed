using System.Collections.Generic;
using MHUtils;
using TMPro;
using UnityEngine;

namespace SELTAVEL
{
    /// <summary>
    /// Display of the mortgage money still available, beside the money display. It shows while a
    /// showMoneyTokens token is held and there is a mortgage, with popups for what is added or
    /// drawn.
    /// </summary>
    public class MortgageUI : Singleton<MortgageUI>
    {
        [SerializeField]    private TextMeshProUGUI     mortgageText    = null;
        [SerializeField]    private MoneyPopup          popupPrefab     = null;
        [SerializeField]    private SimpleLayout        popupLayout     = null;

                            private List<MoneyPopup>    popups          = new List<MoneyPopup>();

        // +-----------------------------------------------------------------+
        // |  Action Tokens                                                  |
        // +-----------------------------------------------------------------+

        /// <summary>
        /// ActionTokenKeeper describing whether the mortgage display should be visible.
        /// </summary>
        public ActionTokenKeeper    showMoneyTokens { get; private set; }

        protected override void Awake()
        {
            base.Awake();

            showMoneyTokens = new ActionTokenKeeper(do_ShowMortgage);
        }

        protected virtual void Start()
        {
            do_ShowMortgage(showMoneyTokens.Get_HasTokens());
        }

        // +-----------------------------------------------------------------+
        // |  Functions                                                      |
        // +-----------------------------------------------------------------+

        public void Do_AddPopup(int amount)
        {
            // A first mortgage may come while a token is already held.
            do_ShowMortgage(showMoneyTokens.Get_HasTokens());
            // A zero change shows no popup.
            if (amount == 0) return;

            MoneyPopup  popup = Recycler.Retrieve(popupPrefab, popupLayout.RectTransform);
            popups.Add(popup);
            popupLayout.BuildLayout();

            popup.Do_SetPopup(amount, FinancialHistoryType.NONE, () => do_RemovePopup(popup));
            popup.Do_FadeIn();
        }

        // +-----------------------------------------------------------------+
        // |  Utility                                                        |
        // +-----------------------------------------------------------------+

        private void do_ShowMortgage(bool show)
        {
            // The token may come back after this object was destroyed.
            if (this == null) return;

            gameObject.SetActive(show && Singleton<FinanceManager>.Instance.Get_MortgageCount() > 0);
            if (show) do_UpdateMortgage();
        }

        private void do_UpdateMortgage()
        {
            mortgageText.text = MoneyUI.Do_FormatMoney(Singleton<FinanceManager>.Instance.Get_TotalMortgageValueLeft());
        }

        private void do_RemovePopup(MoneyPopup popup)
        {
            popups.Remove(popup);
            // Reparented out of the layout so the rebuild ignores it while it fades out.
            popup.transform.SetParent(transform);

            for (int i = 0; i < popups.Count; i++) popups[i].Do_SavePosition();
            popupLayout.BuildLayout();
            for (int i = 0; i < popups.Count; i++) popups[i].Do_MoveToPosition();

            popup.Do_FadeOut();
        }
    }
}
