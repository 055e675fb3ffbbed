/*
 * A temporary badge for a money change. Do_SetPopup fills the text, sizes the background and
 * starts a 5 second timer that calls the owner back. Fades and moves share one coroutine handle,
 * and a save-then-move pair animates the popup into a new layout slot. Fading out ends by passing
 * the popup to Recycler.Store.
 */
using System;
using MHUtils;
using NaughtyAttributes;
using TMPro;
using UnityEngine;

namespace SELTAVEL
{
    public class MoneyPopup : MonoBehaviour
    {
        [SerializeField] private RectTransform      thisRectT           = null;
        [SerializeField] private RectTransform      backRectT           = null;
        [SerializeField] private TextMeshProUGUI    moneyText           = null;

        [SerializeField] private CanvasGroup        canvasGroup         = null;

        [ShowNonSerializedField]            private FinancialHistoryType type;
                                            private Vector2              savedPosition;

                                            /// <summary>
                                            /// Shared by the move and fade coroutines: starting
                                            /// either one stops whichever is running.
                                            /// </summary>
                                            private Coroutine            routine        = null;

        // +-----------------------------------------------------------------+
        // |  Functions                                                      |
        // +-----------------------------------------------------------------+

        public void Do_SetPopup(int amount, FinancialHistoryType type, Action onTimerFinished)
        {
            this.type   = type;

            string  content = MoneyUI.Do_FormatMoney(amount);

            if(amount > 0)
            {
                // Positive amounts get a green colour tag and a plus sign, while negatives keep
                // the red formatting from Do_FormatMoney. Example: 1500 gives
                // <color=green>+€1.500.
                content = "<color=green>+" + content;
            }
            moneyText.text = content;

            // The background is 15 pixels wider than the text's preferred width; its height is
            // unchanged.
            backRectT.sizeDelta = new Vector2(moneyText.preferredWidth + 15f, backRectT.sizeDelta.y);

            canvasGroup.alpha = 1f;

            // The timer is not kept in routine, so later fades or moves do not stop it.
            Coroutines.PlayCoroutine(Coroutines.InvokeAction(5f, onTimerFinished));
        }

        public void Do_SavePosition()
        {
            savedPosition = thisRectT.anchoredPosition;
        }

        public void Do_MoveToPosition()
        {
            if (routine != null)    Coroutines.StopCoroutine(routine);

            // Animates from the position saved before the relayout to the one the layout just
            // assigned, over 0.3 seconds, so Do_SavePosition must run before the layout changes.
            routine = Coroutines.PlayCoroutine(Coroutines.AnchoredPositionLerp(thisRectT, savedPosition, thisRectT.anchoredPosition, 0.3f));
        }

        public void Do_FadeOut()
        {
            do_Fade(false, do_Store);
        }

        public void Do_FadeIn()
        {
            do_Fade(true, null);
        }

        // +-----------------------------------------------------------------+
        // |  Utility                                                        |
        // +-----------------------------------------------------------------+

        private void do_Fade(bool fadeIn, Action onComplete)
        {
            if (routine != null)    Coroutines.StopCoroutine(routine);

            // A 0.1 second alpha fade: 0 to 1 eased out when fading in, 1 to 0 eased in when
            // fading out; onComplete runs at the end.
            routine = Coroutines.PlayCoroutine(
            Coroutines.FloatLerp((f) => { canvasGroup.alpha = f; }, fadeIn ? 0f : 1f, fadeIn ? 1f : 0f, 0.1f, fadeIn ? EaseType.EaseOut : EaseType.EaseIn, onComplete: onComplete));
        }

        private void do_Store()
        {
            Recycler.Store(this);
        }
    }
}
