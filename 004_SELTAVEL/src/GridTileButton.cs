/*
 * A UI button for one tile type, with its per-tile cost shown as money text. Whether it can be
 * pressed depends on a quest unlock. A press goes to the callback set by Do_SetButton, and the
 * selected state changes only the default colour.
 */
using System;
using TMPro;
using UnityEngine;

namespace SELTAVEL
{
    public class GridTileButton : MonoBehaviour
    {
        [SerializeField] private MHUtils.MH_Button button;
        [SerializeField] private TextMeshProUGUI costText;
        [SerializeField] private int tileType;
        [SerializeField] private int costPerTile;
        [SerializeField] private Color isSelectedColor;
        [SerializeField] private Color defaultColor;
        [SerializeField] private UnlockType unlockType;

        private Action onButtonPressed;

        public int TileType => tileType;
        public int CostPerTile => costPerTile;

        private void Awake()
        {
            button.onButtonPressed.AddListener(on_ButtonPressed);
        }

        private void Start()
        {
            costText.text = MoneyUI.Do_FormatMoney(costPerTile, true);
        }

        private void OnEnable()
        {
            // Checked again each time the button is enabled, so an unlock gained while the button
            // was hidden shows the next time it opens.
            button.Do_SetInputEnabled(MHUtils.Singleton<QuestManager>.Instance.Get_HasUnlock(unlockType), true);
        }

        public void Do_SetButton(Action onButtonPressed)
        {
            // Replaces any earlier callback.
            this.onButtonPressed = onButtonPressed;
        }

        public void Do_SetSelected(bool isSelected)
        {
            button.Do_SetDefaultColor(isSelected ? isSelectedColor : defaultColor);
        }

        void on_ButtonPressed()
        {
            onButtonPressed?.Invoke();
        }
    }
}
