/*
 * Window for one stabled horse. Do_SetWindow shows name and stabled-since date, then fills either
 * the pension panel (customer owner, box rent) or the personal panel ("you" as owner,
 * productivity, sell price) by HorseType. The camera and place buttons close the window and act on
 * the horse. Cancel contract and sell recheck the type, log the horse ID as an error on mismatch,
 * and otherwise defer their action to a confirmation popup that also closes the window.
 */
namespace SELTAVEL
{
    using MHUtils;
    using TMPro;
    using UnityEngine;

    public class Window_Horse : Window
    {
        [Header("Horse")]
        [SerializeField]
        private TextMeshProUGUI nameText;
        [SerializeField]
        private LocalizationText stabledSinceText;
        [SerializeField]
        private TextMeshProUGUI ownerName;
        [SerializeField]
        private GameObject pensionInfo;
        [SerializeField]
        private GameObject personalInfo;
        [SerializeField]
        private TextMeshProUGUI pensionRentText;
        [SerializeField]
        private TextMeshProUGUI personalProductivityText;
        [SerializeField]
        private MH_Button cameraButton;
        [SerializeField]
        private MH_Button cancelContractButton;
        [SerializeField]
        private MH_Button sellHorseButton;
        [SerializeField]
        private TextMeshProUGUI sellAmountText;
        [SerializeField]
        private MH_Button placeHorseButton;

        /// <summary>
        /// Set by Do_SetWindow; the pension panel reads the stable from this field and each button
        /// handler acts on it.
        /// </summary>
        private Instance_Horse horse;

        protected override void Awake()
        {
            base.Awake();

            this.cameraButton.onButtonPressed.AddListener(this.on_CameraButton);
            this.cancelContractButton.onButtonPressed.AddListener(this.on_CancelContractButton);
            this.sellHorseButton.onButtonPressed.AddListener(this.on_SellHorseButton);
            this.placeHorseButton.onButtonPressed.AddListener(this.on_PlaceHorse);
        }

        public void Do_SetWindow(Instance_Horse horse)
        {
            this.horse = horse;

            var horseData = horse.Get_HorseData();

            this.nameText.text = horseData.Name;
            // StabledSinceDay is a day number, wrapped in GameDate to get display text.
            this.stabledSinceText.Do_SetText(new GameDate(horseData.StabledSinceDay).Get_Text());

            if (horseData.Type == HorseType.Pension)
            {
                this.do_SetPensionInfo(horseData);
            }
            else if (horseData.Type == HorseType.Personal)
            {
                this.do_SetPersonalInfo();
            }

            // Button things
            this.cancelContractButton.Do_SetInputEnabled(Singleton<QuestManager>.Instance.Get_HasUnlock(UnlockType.Customers_Pension));
        }

        /// <summary>
        /// Owner comes from the customer manager by horse ID, and the rent from the stable box of
        /// the stored horse rather than from the passed data.
        /// </summary>
        private void do_SetPensionInfo(HorseData_Stabled horseData)
        {
            Singleton<CustomerManager>.Instance.Get_HorseOwner(horseData.Get_ID(), out var owner);
            this.ownerName.text = owner.CharacterName;

            this.pensionInfo.SetActive(true);
            this.personalInfo.SetActive(false);

            horse.Get_Stable(out var stable);
            this.pensionRentText.text = MoneyUI.Do_FormatMoney(stable.BoxDailyRent);
        }

        /// <summary>
        /// The owner label uses a localized "you" string instead of a customer name.
        /// </summary>
        private void do_SetPersonalInfo()
        {
            var ownerNameString = new LocString("Localization_Windows", "[WIN_HORSE_OWNER_YOU]");
            this.ownerName.text = ownerNameString.Get_String();

            this.pensionInfo.SetActive(false);
            this.personalInfo.SetActive(true);

            var horseData = this.horse.Get_HorseData();

            this.personalProductivityText.text = horseData.Get_RideProductivity().ToString();
            // The same sell price is computed again when selling, so the shown and confirmed
            // amounts come from the same call.
            this.sellAmountText.text = MoneyUI.Do_FormatMoney(Singleton<HorseManager>.Instance.Get_HorseSellPrice(horseData));
        }

        private void on_CameraButton()
        {
            // The camera tracks the horse with the value 0.8f, then the window closes.
            Singleton<CameraControls>.Instance.Do_TrackTransform(this.horse.transform, 0.8f);

            this.do_Close();
        }

        private void on_CancelContractButton()
        {
            var horseData = this.horse.Get_HorseData();

            // Only pension horses have a contract; any other type logs the horse ID and returns
            // without a popup.
            if (horseData.Type != HorseType.Pension)
            {
                Debug.LogError(this.horse.Get_ID());
                return;
            }

            Window_Popup.Show(new LocString("Localization_Windows", "[WIN_HORSE_CONTRACT_CANCEL_CONFIRM]", horseData.Name), () =>
            {
                // The owner is looked up at confirm time; removing that customer is what cancels
                // the contract.
                Singleton<CustomerManager>.Instance.Get_HorseOwner(horseData.Get_ID(), out var owner);

                Singleton<CustomerManager>.Instance.Do_RemoveCustomer(owner);
                Singleton<WindowManager>.Instance.Do_CloseWindow(this);
            });
        }

        private void on_SellHorseButton()
        {
            var horseData = this.horse.Get_HorseData();

            // Only personal horses can be sold; other types log the horse ID and stop.
            if (horseData.Type != HorseType.Personal)
            {
                Debug.LogError(this.horse.Get_ID());
                return;
            }

            // Computed once and used both in the popup text and in the analytics call, so the
            // logged amount matches what the player saw.
            var sellAmount = Singleton<HorseManager>.Instance.Get_HorseSellPrice(horseData);
            Window_Popup.Show(new LocString("Localization_Windows", "[WIN_HORSE_SELL_CONFIRM]", horseData.Name, MoneyUI.Do_FormatMoney(sellAmount)), () =>
            {
                // The sale runs first; analytics then reads stabled-since and productivity from
                // the horse data captured before the popup.
                Singleton<HorseManager>.Instance.Do_SellPersonalHorse(horseData);

                // Analytics
                Analytics.Do_LogHorseSold(sellAmount, horseData.StabledSinceDay, horseData.Get_RideProductivity());

                Singleton<WindowManager>.Instance.Do_CloseWindow(this);
            });
        }

        private void on_PlaceHorse()
        {
            this.do_Close();

            // Outside -> Inside
            if (this.horse.Get_IsOutside(out _))
            {
                this.horse.Do_BringInside();
            }
            else
            {
                Singleton<HorsePlacer>.Instance.Do_MoveHorseToBox(this.horse);
            }
        }
    }
}
