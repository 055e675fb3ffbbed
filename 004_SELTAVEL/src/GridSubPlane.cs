/*
 * An extra grid section that can be bought. It stays inactive until it is unlocked, unless
 * Do_MakeSelectable shows it with its price and a tap target. A press on that target passes this
 * plane to the stored callback.
 */
using MHUtils;
using System;
using TMPro;
using UnityEngine;

namespace SELTAVEL
{
    public class GridSubPlane : MonoBehaviour, ITouchable
    {
        public bool isUnlocked { get; private set; } = false;
        public int Cost => cost;

        [SerializeField] GridArea gridArea;
        [SerializeField] GridSubPlane[] requiredConnections;
        [SerializeField] GameObject selectableBase;
        [SerializeField] TextMeshProUGUI priceText;
        [SerializeField] TouchableEvents selectableInput;
        [SerializeField] int cost;

        /// <summary>
        /// Created in Awake with on_MakeSelectable as its callback.
        /// </summary>
        ActionTokenKeeper makeSelectableKeeper;
        Action<GridSubPlane> onSelected;

        private void Awake()
        {
            makeSelectableKeeper = new ActionTokenKeeper(on_MakeSelectable);
            selectableInput.Do_AddListeningForInterface(this);
            priceText.text = MoneyUI.Do_FormatMoney(cost, true);
            Do_HideSelectable();
        }

        public bool Get_CanBeUnlocked()
        {
            // A plane with no required connections can always be unlocked. Otherwise every listed
            // plane must already be unlocked.
            foreach (var connection in requiredConnections)
            {
                if (!connection.isUnlocked) return false;
            }
            return true;
        }

        public GridArea Get_GridArea()
        {
            return gridArea;
        }

        public void Do_SetUnlockedState(bool isUnlocked)
        {
            this.isUnlocked = isUnlocked;
            gameObject.SetActive(isUnlocked);
        }

        public void Do_MakeSelectable(Action<GridSubPlane> onSelected)
        {
            // Activates the object even when it is locked, so a plane that is not yet bought can
            // show its tap target.
            gameObject.SetActive(true);
            this.onSelected = onSelected;
            on_MakeSelectable(true);
        }

        public void Do_HideSelectable()
        {
            on_MakeSelectable(false);
        }

        void on_MakeSelectable(bool makeSelectable)
        {
            selectableBase.SetActive(makeSelectable);
        }

        /// <summary>
        /// The touch callbacks other than the press are left empty. Only a completed press selects
        /// the plane.
        /// </summary>
        public void Input_OnStartTouch(Vector3 worldPosition)
        {
        }

        public void Input_OnHolding()
        {
        }

        public void Input_OnEndTouch()
        {
        }

        public void Input_OnPressed()
        {
            onSelected?.Invoke(this);
        }

        private void OnDrawGizmos()
        {
            Gizmos.color = Color.blue;
            Gizmos.matrix = transform.localToWorldMatrix;
            // Drawn in the object's local space and sized directly from areaSize, centred on the
            // area.
            Gizmos.DrawWireCube(new Vector3(gridArea.areaSize.x * 0.5f, 0.05f, gridArea.areaSize.y * 0.5f),
                new Vector3(gridArea.areaSize.x, 0.1f, gridArea.areaSize.y));
        }
    }
}
