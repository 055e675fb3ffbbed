using TMPro;
using UnityEngine;

namespace SELTAVEL
{
    /// <summary>
    /// The window shows a manure storage
    /// </summary>
    public class Window_ManureStorage : Window_Building
    {
        [Header("Manure Storage")]
        [SerializeField]
        private TextMeshProUGUI amountText;

        private Instance_ManureStorage storage;

        public void Do_SetWindow(Instance_ManureStorage storage)
        {
            base.Do_SetWindow(storage);

            this.storage = storage;

            // Shows a raw fraction, such as "12 / 40", read once when the window opens; it does
            // not refresh while the window stays open.
            amountText.text = $"{storage.StoredAmount} / {storage.MaxCapacity}";
        }
    }
}
