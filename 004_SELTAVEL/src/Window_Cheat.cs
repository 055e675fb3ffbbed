/*
 * Debug window behind a keypad. It shows the keypad until the stored code is entered, then swaps
 * to the unlocked panel, whose buttons grant every lesson unlock or add money. The unlocked state
 * is a static flag, so after one success every later opening skips the keypad.
 */
namespace SELTAVEL
{
    using System.Collections.Generic;
    using MHUtils;
    using UnityEngine;

    public class Window_Cheat : Window
    {
        // Keypad 
        private const string keypadPassword = "058058";
        /// <summary>
        /// Static, so it is shared by all instances and is not cleared when the window closes; it
        /// is not written to any save here.
        /// </summary>
        private static bool hasUnlocked;

        [Header("Window Cheat")]
        [SerializeField]
        private Keypad keypad;
        [SerializeField]
        private GameObject unlockedObject;
        [SerializeField]
        private MH_Button giveAllUnlocksButton;
        [SerializeField]
        private MH_Button giveMoneyButton;

        protected override void Awake()
        {
            base.Awake();

            this.giveAllUnlocksButton.onButtonPressed.AddListener(this.on_GiveAllUnlocks);
            this.giveMoneyButton.onButtonPressed.AddListener(this.on_GiveMoney);
        }

        public override void Do_ShowWindow(bool delay, bool animateFromUp)
        {
            base.Do_ShowWindow(delay, animateFromUp);

            // Prepare keypad and object
            this.keypad.gameObject.SetActive(!hasUnlocked);
            // The keypad and the unlocked panel are always shown as opposites.
            this.unlockedObject.SetActive(hasUnlocked);

            // Keypad or not ?
            if (!hasUnlocked)
            {
                // The keypad is given the constant code, on_unlocked as the success callback, and
                // do_Close as its other callback.
                this.keypad.Do_SetKeypad(keypadPassword, this.on_unlocked, this.do_Close);
            }
        }

        private void on_unlocked()
        {
            hasUnlocked = true;
            this.keypad.gameObject.SetActive(false);
            this.unlockedObject.SetActive(true);
        }

        /// <summary>
        /// Closes the window first, then passes the dataCraftID of every lesson unlock to the quest
        /// manager's completed-lessons check and awaits it; being async void, it returns to the
        /// button at the first await.
        /// </summary>
        private async void on_GiveAllUnlocks()
        {
            this.do_Close();

            LessonUnlock.Get_AllLessonUnlocks(out var allUnlocks);

            var databaseIDs = new List<string>();
            foreach (var i in allUnlocks)
            {
                databaseIDs.Add(i.dataCraftID);
            }

            await Singleton<QuestManager>.Instance.Do_CompletedLessonsCheck(databaseIDs);
        }

        private void on_GiveMoney()
        {
            // The money is tagged CHEAT so it shows under that category in financial history.
            Singleton<FinanceManager>.Instance.Do_AddMoney(10000, FinancialHistoryType.CHEAT);
        }
    }
}
