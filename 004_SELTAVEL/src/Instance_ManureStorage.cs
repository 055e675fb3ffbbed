/*
 * Runs a manure store with a capacity, whose visuals follow the stored amount. Every change to the
 * amount goes through do_UpdateStoredAmount. That method updates the text and fill bar, turns on
 * enough manure layer objects and fly particles, and sets the exclamation icon from the capacity
 * left. The amount is savable, and on_ReadFinished refreshes the visuals after loading.
 */
using MHUtils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SELTAVEL
{
    public class Instance_ManureStorage : Instance_Building
    {
        [Header("Manure Storage")]
        [SerializeField] private int maxCapacity = 100;
        [SerializeField] private GameObject[] manureLayers;
        [SerializeField] private GameObject flyParticles;

        [SerializeField] private Image storedAmountFillImage;
        [SerializeField] private TextMeshProUGUI storedAmountText;

        protected SavableInt storedAmount = new SavableInt("storedamount");

        /* ---------------------------------- */
        // INTERFACE
        /* ---------------------------------- */
        public int StoredAmount => storedAmount.value;

        public int MaxCapacity => maxCapacity;
        public int CapacityLeft => MaxCapacity - StoredAmount;
        /// <summary>
        /// Returns a fraction from 0 to 1 of maxCapacity, using float division.
        /// </summary>
        public Percentage StoredPercentage => new Percentage(StoredAmount / (float)MaxCapacity);

        /// <summary>
        /// Refuses only when the store is already full. Otherwise the result is clamped to 0 to
        /// maxCapacity, so overflow is dropped and true is still returned. For example, 95 of 100
        /// plus 10 stores 100.
        /// </summary>
        public bool Do_AddToStorage(int amount)
        {
            if (CapacityLeft == 0)
                return false;

            storedAmount.value = Mathf.Clamp(storedAmount.value + amount, 0, maxCapacity);
            do_UpdateStoredAmount();
            return true;
        }
        public bool Do_EmptyStorage()
        {
            storedAmount.value = 0;
            do_UpdateStoredAmount();
            return true;
        }

        /* ---------------------------------- */
        // VIRTUAL
        /* ---------------------------------- */

        protected override void on_ReadFinished()
        {
            base.on_ReadFinished();

            do_UpdateStoredAmount();
        }

        /* ---------------------------------- */
        // PRIVATE
        /* ---------------------------------- */

        private void do_UpdateStoredAmount()
        {
            storedAmountText.text = string.Format("{0} / {1}", storedAmount.value, maxCapacity);
            storedAmountFillImage.fillAmount = storedAmount.value / (float)maxCapacity;

            // The number of layer objects to turn on: none when empty and all when full.
            int layer;
            if (StoredAmount == 0)
            {
                layer = 0;
            }
            else if (StoredAmount >= MaxCapacity)
            {
                layer = manureLayers.Length;
            }
            else
            {
                // Counts how many interval steps the amount has reached. With 100 capacity and 5
                // layers the interval is 25, so 30 stored gives 2 layers and turns the flies on.
                float interval = maxCapacity / (manureLayers.Length - 1f);
                float amountLeft = StoredAmount;
                layer = 0;
                while (amountLeft > 0)
                {
                    layer++;
                    amountLeft -= interval;
                }
            }

            for (int i = 0; i < manureLayers.Length; i++)
                manureLayers[i].SetActive(i < layer);

            // Flies show only from the second layer upward.
            flyParticles.SetActive(layer > 1);

            // Escalates the warning as the store fills. With capacity 100, 90 stored leaves 10 and
            // gives yellow, 97 gives orange, and 100 gives red.
            if(CapacityLeft == 0)
            {
                exclemationIcon.Do_SetExclemationState(ExclemationState.Red);
            }
            else if(CapacityLeft < 5)
            {
                exclemationIcon.Do_SetExclemationState(ExclemationState.Orange);
            }
            else if(CapacityLeft < 15)
            {
                exclemationIcon.Do_SetExclemationState(ExclemationState.Yellow);
            }
            else
            {
                exclemationIcon.Do_SetExclemationState(ExclemationState.NONE);
            }

        }

        /* ---------------------------------- */
        // VIRTUAL
        /* ---------------------------------- */

        protected override void on_ObjectPressed()
        {
            WindowManager.Instance.Do_AddWindow<Window_ManureStorage>(false).Do_SetWindow(this);
        }
    }
}
