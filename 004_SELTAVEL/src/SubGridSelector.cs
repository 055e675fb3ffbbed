/*
 * Runs the sub-grid selection mode. Starting it shows the panel, tells GridManager to start the
 * selector, shows the mortgage money and pauses time through tokens. Cancel or Do_CloseUI hides
 * everything again, returns both tokens and calls the stored callback.
 */
using System;
using UnityEngine;
using NaughtyAttributes;
using MHUtils;

namespace SELTAVEL
{
    public class SubGridSelector : SpecialUI<SubGridSelector>
    {
        // Settings
        [SerializeField] MH_Button cancelButton;

        ActionToken showMortgageToken;
        ActionToken freezeTimeToken;
        Action finishedCallback;

        // Awake and Start
        protected override void Awake()
        {
            base.Awake();
            cancelButton.onButtonPressed.AddListener(on_CancelButton);
            gameObject.SetActive(false);
        }

        // Public Functions
        public void Do_StartSelector(System.Action finishedCallback)
        {
            this.finishedCallback = finishedCallback;
            gameObject.SetActive(true);
            GridManager.Instance.Do_StartSubGridSelector();

            MortgageUI.Instance.showMoneyTokens.Do_RefreshToken(ref showMortgageToken);
            TimeManager.Instance.pauseTokenKeeper.Do_RefreshToken(ref freezeTimeToken);
        }

        public override void Do_CloseUI()
        {
            on_CancelButton();
        }

        /// <summary>
        /// Inspector button from NaughtyAttributes that starts the selector with no callback.
        /// </summary>
        [Button]
        void do_StartSelector()
        {
            Do_StartSelector(null);
        }

        void on_CancelButton()
        {
            gameObject.SetActive(false);
            GridManager.Instance.Do_HideSubGridSelector();
            ActionToken.Do_Return(ref showMortgageToken);
            ActionToken.Do_Return(ref freezeTimeToken);
            // Runs after the tokens have been returned.
            finishedCallback?.Invoke();
        }
    }
}
