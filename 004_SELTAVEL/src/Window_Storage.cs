/*
 * Shows a storage building's fill level as "stored / capacity" and lets the player switch it
 * between hay and straw. Do_SetWindow binds the storage, refreshes a ResourceUI token and, for an
 * empty storage, asks right away which type to use. Both switch buttons share one handler that
 * flips the current type. It warns first when something is stored. Do_Destroy hands the token back
 * before the base teardown.
 */
using MHUtils;
using UnityEngine;

namespace SELTAVEL
{
    public class Window_Storage : Window_Building
    {
        [Header("Storage")]
        [SerializeField] GameObject hayTitle = null;
        [SerializeField] GameObject strawTitle = null;
        [SerializeField] TMPro.TextMeshProUGUI amountText = null;
        [SerializeField] MHUtils.MH_Button switchToHayButton = null;
        [SerializeField] MHUtils.MH_Button switchToStrawButton = null;

        //------------------------------------------------------------------
        // Instance_Storage
        //------------------------------------------------------------------
        Instance_Storage storage = null;

        //------------------------------------------------------------------
        // ActionTokens
        //------------------------------------------------------------------
        MHUtils.ActionToken showResourcesToken;

        //------------------------------------------------------------------
        // Monobehaviour
        //------------------------------------------------------------------
        protected override void Awake()
        {
            base.Awake();
            switchToHayButton.onButtonPressed.AddListener(on_ToggleType);
            switchToStrawButton.onButtonPressed.AddListener(on_ToggleType);
        }

        //------------------------------------------------------------------
        // Window_Building
        //------------------------------------------------------------------
        public void Do_SetWindow(Instance_Storage storage)
        {
            // The local binding runs before the base setup; the token is refreshed by reference so
            // reopening reuses one token.
            do_SetWindow(storage);
            base.Do_SetWindow(storage);
            Singleton<ResourceUI>.Instance.showResourcesTokens.Do_RefreshToken(ref showResourcesToken);

            if (storage.StoredAmount == 0)
            {
                // With nothing stored, the player picks hay or straw immediately; each choice
                // changes the type, redraws the window and calls Do_DoubleClickProtection.
                Window_Popup.Show(new LocString("Localization_Windows", "[WIN_STORAGE_SWITCH_ASK]"),
                    new LocString("Localization", "[HAY]"), () => apply_SwitchType(StorageType.Hay),
                    new LocString("Localization", "[STRAW]"), () => apply_SwitchType(StorageType.Straw),
                    false);
            }

            //--------------------------------------------------------------
            // LOCAL FUNCTIONS
            //--------------------------------------------------------------
            void apply_SwitchType(StorageType toType)
            {
                storage.Do_ChangeStorageType(toType);
                do_SetWindow(storage);
                Do_DoubleClickProtection();
            }
        }

        public override void Do_Destroy()
        {
            // Returning the token releases this window's hold on showing resources.
            MHUtils.ActionToken.Do_Return(ref showResourcesToken);
            base.Do_Destroy();
        }

        //------------------------------------------------------------------
        // Methods
        //------------------------------------------------------------------
        void do_SetWindow(Instance_Storage storage)
        {
            this.storage = storage;
            // Only one title and the button for the other type are visible; with a type that is
            // neither, all four are hidden. With 12 of 50 stored, the text reads "12 / 50".
            bool isHay = storage.StoredType == StorageType.Hay;
            bool isStraw = storage.StoredType == StorageType.Straw;
            hayTitle.SetActive(isHay);
            strawTitle.SetActive(isStraw);
            switchToHayButton.gameObject.SetActive(isStraw);
            switchToStrawButton.gameObject.SetActive(isHay);
            do_SetAmountText();
        }

        void do_SetAmountText()
        {
            amountText.text = $"{storage.StoredAmount} / {storage.MaxCapacity}";
        }

        void on_ToggleType()
        {
            // An empty storage switches without a warning; otherwise do_Go runs as the popup's
            // confirm callback.
            if (storage.StoredAmount == 0)
            {
                do_Go();
                return;
            }

            Window_Popup.Show(new LocString("Localization_Windows", "[WIN_STORAGE_SWITCH_WARNING]"),
                do_Go, null, false);

            //----------------------------------------------------------
            // LOCAL FUNCTIONS
            //----------------------------------------------------------
            void do_Go()
            {
                // This re-runs the public Do_SetWindow, so the hay-or-straw popup opens again
                // whenever StoredAmount reads 0 at that point.
                storage.Do_ChangeStorageType(storage.StoredType == StorageType.Hay ? StorageType.Straw : StorageType.Hay);
                Do_SetWindow(storage);
            }
        }
    }
}
