/*
 * Shows the player's money and a stack of popups for money changes. Start subscribes to
 * FinanceManager's money event and shows the current amount, and OnDestroy unsubscribes. The
 * popups list mirrors the popups in popupLayout. Adding one rebuilds the layout and fades it in;
 * when its timer ends it leaves the layout, the rest slide to their new slots and it fades out.
 * The static Do_FormatMoney overloads turn an int into a euro string with dots between thousands
 * and optional colour tags.
 */
using System.Collections.Generic;
using MHUtils;
using TMPro;
using UnityEngine;

namespace SELTAVEL
{
    public class MoneyUI : Singleton<MoneyUI>
    {
        [SerializeField]    protected TextMeshProUGUI       moneyText   = null;
        [SerializeField]    protected MoneyPopup            popupPrefab = null;
        [SerializeField]    protected SimpleLayout          popupLayout = null;

                            private List<MoneyPopup>        popups      = new List<MoneyPopup>();

        // +-----------------------------------------------------------------+
        // |  Unity Functions                                                |
        // +-----------------------------------------------------------------+

        protected virtual void Start()
        {
            FinanceManager.onMoneyChange.AddListener(do_UpdateMoney);
            // Sets the text once from the current amount instead of waiting for a change.
            do_UpdateMoney(Singleton<FinanceManager>.Instance.Money);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            FinanceManager.onMoneyChange.RemoveListener(do_UpdateMoney);
        }

        // +-----------------------------------------------------------------+
        // |  Functions                                                      |
        // +-----------------------------------------------------------------+

        public void Do_AddPopup(int amount, FinancialHistoryType type)
        {
            // A zero change shows no popup.
            if(amount == 0) return;

            MoneyPopup  popup = Recycler.Retrieve(popupPrefab, popupLayout.RectTransform);
            popups.Add(popup);
            // Rebuilt after adding, so the new popup has its slot before it fades in.
            popupLayout.BuildLayout();

            // The lambda captures this popup, so its timer removes exactly the popup it was
            // created for.
            popup.Do_SetPopup(amount, type, () => do_RemovePopup(popup));
            popup.Do_FadeIn();
        }

        // +-----------------------------------------------------------------+
        // |  Utility                                                        |
        // +-----------------------------------------------------------------+

        private void do_UpdateMoney(int money)
        {
            moneyText.text  = Do_FormatMoney(money);
        }

        private void do_RemovePopup(MoneyPopup popup)
        {
            if (popups.Contains(popup)) popups.Remove(popup);
            // Reparented out of the layout rect, so the rebuild below no longer places it while it
            // fades out.
            popup.transform.SetParent(base.transform);

            // Old positions are saved before the rebuild and the moves start after it, so each
            // remaining popup animates from its old slot to its new one.
            for (int i = 0; i < popups.Count; i++)
            {
                popups[i].Do_SavePosition();
            }

            popupLayout.BuildLayout();

            for (int i = 0; i < popups.Count; i++)
            {
                popups[i].Do_MoveToPosition();
            }

            popup.Do_FadeOut();
        }


        #region Format Money

        // Format with different negative colors.

        public static string Do_FormatMoney(int amount, string negativeColor)
        {
            string  value = do_FormatMoney(amount);

            if (amount < 0)
            {
                // Only negatives are wrapped in the colour tag; for example, -1500 with "red"
                // gives <color=red>-€1.500</color>.
                value = "<color=" + negativeColor + ">" + value + "</color>";
            }

            return value;
        }


        // Format with red negative color.

        public static string Do_FormatMoney(int amount, bool makeRedNegative = true)
        {
            // Passing false returns the plain string without any colour tag.
            if (!makeRedNegative) return do_FormatMoney(amount);
            return Do_FormatMoney(amount, "red");
        }


        // Format without negative color.

        private static string do_FormatMoney(int amount)
        {
            bool    negative    = amount < 0;
            amount = Mathf.Abs(amount);

            string  amountString    = Mathf.Abs(amount).ToString();
            string  value           = string.Empty;
            int     count           = 0;

            // Builds the string from the last digit backward, putting a dot before every fourth
            // digit. Example: 1234567 gives 1.234.567 and then €1.234.567, and -1500 gives
            // -€1.500.
            for (int i = amountString.Length - 1; i >= 0; i--)
            {
                if (count == 3)
                {
                    value = "." + value;
                    count = 0;
                }

                value = amountString[i] + value;
                count++;
            }

            value = "€" + value;

            if (negative)
            {
                value = "-" + value;
            }

            return value;
        }

        #endregion
    }
}
