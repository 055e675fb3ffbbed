using System;
using TMPro;
using UnityEngine;

namespace SELTAVEL
{
    /// <summary>
    /// The money bag over a building: it shows while money waits to be claimed, and a press on it
    /// then claims that money through the owner's callback.
    /// </summary>
    public class MoneyBag : MonoBehaviour, ITouchable
    {
        [SerializeField] private GameObject bagObject;
        [SerializeField] private TextMeshPro amountText;
        [SerializeField] private TouchableEvents[] touchableEvents;

        private int amount;
        private Action onPressed;
        private Action onClaim;

        private void Start()
        {
            for (int i = 0; i < touchableEvents.Length; i++)
            {
                touchableEvents[i].Do_AddListeningForInterface(this);
            }
        }

        /// <summary>
        /// onPressed hears every press, onClaim only a press while the bag holds money.
        /// </summary>
        public void Do_Subscribe(Action onPressed, Action onClaim)
        {
            this.onPressed = onPressed;
            this.onClaim = onClaim;
        }

        public void Do_SetMoneyBag(int amount)
        {
            this.amount = amount;
            bagObject.SetActive(amount > 0);
            amountText.text = MoneyUI.Do_FormatMoney(amount);
        }

        public void Input_OnStartTouch(Vector3 worldPosition) { }
        public void Input_OnHolding() { }
        public void Input_OnEndTouch() { }

        public void Input_OnPressed()
        {
            onPressed?.Invoke();
            if (amount > 0)
            {
                onClaim?.Invoke();
            }
        }
    }
}
