/*
 * Runs a riding field that schedules ride sessions and collects their income. Do_AddRideBlock
 * queues a timed action for each block. It brings the trainer, horses and riders onto the field,
 * then after a second timed action adds the earnings to unclaimedMoney and returns horses and
 * characters. The money bag shows the unclaimed amount, and claiming it moves the money to
 * FinanceManager. Ride blocks live only in memory and are cleared at the end of the day. Fence
 * color and a rotating platform complete the field's visuals.
 */
using MHUtils;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace SELTAVEL
{
    public class Instance_Field : Instance_Building
    {
        /// <summary>
        /// The rotation is static, so every field shares it; routine_Rotate rewrites it each frame.
        /// </summary>
        private static readonly Vector3 rotateSpeed = new Vector3(0, -15, 0);
        private static Vector3 rotation;

        /// <summary>
        /// The price saved with the field. Do_AddRideBlock pays out using the block's own rideCosts
        /// instead.
        /// </summary>
        private SavableInt rideCosts = new SavableInt("ride_costs", 45);
        private SavableInt unclaimedMoney = new SavableInt("unclaimed_money");

        /// <summary>
        /// This list is not a savable field, and On_EndOfDay clears it.
        /// </summary>
        private List<RideBlock> rideBlocks = new List<RideBlock>();

        /* ---------------------------------- */
        [Header("Field")]
        [SerializeField] private Fence fence;
        [SerializeField] private int horseCapacity;
        [SerializeField] private Vector3Int costsColorRanges;

        [SerializeField] private Instance_Horse horsePrefab;

        [SerializeField] private Transform rotateTransform;
        [SerializeField] private Transform[] horseAnchors;
        [SerializeField] private Transform trainerAnchor;

        [SerializeField] private MoneyBag moneyBag;

        /* ---------------------------------- */
        // ENGINE
        /* ---------------------------------- */
        protected virtual void Awake()
        {
            // Registers on_ClaimMoney for the money bag. The first argument is passed as null.
            moneyBag.Do_Subscribe(null, on_ClaimMoney);
        }

        /* ---------------------------------- */
        // READ/WRITE DATA
        /* ---------------------------------- */
        public override bool Do_ReadData(SaveFileData saveData)
        {
            var result = base.Do_ReadData(saveData);
            // Runs after base.Do_ReadData, so the bag shows the loaded unclaimedMoney amount.
            moneyBag.Do_SetMoneyBag(unclaimedMoney.value);

            return result;
        }

        /* ---------------------------------- */
        // INTERFACE
        /* ---------------------------------- */
        public override bool Get_Color(out Color color)
        {
            color = fence.Get_MaterialColor();
            return true;
        }
        public override bool Get_DefaultColor(out Color color)
        {
            color = fence.Get_DefaultColor();
            return true;
        }
        public override bool Get_CanBeColored()
        {
            return fence.Get_CanBeColored();
        }

        public int Get_MaxHorseCount() => horseCapacity;
        public int Get_UnclaimedMoney() => unclaimedMoney.value;

        /// <summary>
        /// Returns a copy, so callers cannot change the field's list.
        /// </summary>
        public IEnumerable<RideBlock> Get_RideBlocks() => rideBlocks.ToArray();

        public override void Do_SetColor(Color color)
        {
            base.Do_SetColor(color);
            fence.Do_SetMaterialColor(color);
        }

        public void Do_SetCosts(int costs) => rideCosts.value = costs;
        /// <summary>
        /// Keeps the money bag display in step with every change to the unclaimed amount.
        /// </summary>
        public void Do_AddUnclaimedMoney(int amount)
        {
            unclaimedMoney.value += amount;
            moneyBag.Do_SetMoneyBag(unclaimedMoney.value);
        }

        public void Do_AddRideBlock(RideBlock rideBlock)
        {
            rideBlocks.Add(rideBlock);

            // These lists and riderCount are captured by both timed actions. The start action
            // fills them, and the end action reads them to pay out and clean up.
            List<Instance_Horse> horses = new List<Instance_Horse>();
            List<CharacterInstance_Human> characters = new List<CharacterInstance_Human>();

            int riderCount = 0;
            TimeManager.Instance.timedActionKeeper.Get_TimedAction(rideBlock.time, () =>
            {
                var trainer = CharacterManager.Instance.Get_Character<CharacterInstance_Employee_Trainer>(rideBlock.trainer);
                characters.Add(trainer);

                trainer.Do_SetEmployeeData(rideBlock.trainer);
                trainer.CharacterModel.Do_SetInteractable(true);
                trainer.CharacterModel.Do_SetVisible(true);
                trainer.CharacterModel.transform.parent = trainerAnchor;
                trainer.CharacterModel.transform.localPosition = Vector3.zero;
                trainer.CharacterModel.transform.localEulerAngles = Vector3.zero;

                // Pairs riders with horses by index and drops extras. For example, 3 riders and 2
                // horses give 2 rides. Each index also needs a matching horseAnchors entry.
                riderCount = Mathf.Min(rideBlock.riders.Length, rideBlock.horses.Length);
                for (int i = 0; i < riderCount; i++)
                {
                    HorseManager.Instance.Get_Instance(rideBlock.horses[i].Get_ID(), out Instance_Horse currentHorse);
                    horses.Add(currentHorse);

                    currentHorse.Do_MarkAsOutside();
                    currentHorse.Do_SetInteractable(false);
                    currentHorse.Do_BringToField(horseAnchors[i]);
                    currentHorse.Do_StartRiding();

                    var rider = CharacterManager.Instance.Get_Character<CharacterInstance_Customer_Rider>(rideBlock.riders[i]);
                    characters.Add(rider);

                    rider.Do_SetCustomerData(rideBlock.riders[i]);
                    rider.CharacterModel.Do_SetInteractable(true);
                    rider.CharacterModel.Do_SetVisible(true);
                    rider.Do_StartRiding(currentHorse.Get_RiderAnchor());
                }

                // Schedules the end of the session, using GameTime.FromNow(12) measured from when
                // the block starts.
                TimeManager.Instance.timedActionKeeper.Get_TimedAction(GameTime.FromNow(12), () =>
                {
                    // Pays per seated rider at the block's price. For example, 2 riders at 45 add
                    // 90.
                    Do_AddUnclaimedMoney(riderCount * rideBlock.rideCosts);
                    foreach (var horse in horses)
                    {
                        horse.Do_MarkAsOutside();
                        horse.Do_SetInteractable(true);
                        horse.Do_StopRiding();
                        horse.Do_BringInside();
                    }

                    foreach (var character in characters)
                        CharacterManager.Instance.Do_KillCharacter(character);
                });
            });
        }

        public override void On_EndOfDay(int day)
        {
            base.On_EndOfDay(day);

            // Blocks are kept for one day only.
            rideBlocks.Clear();
        }

        protected override void on_ReadFinished()
        {
            // Runs before base, so the Do_SetColor call made inside base.on_ReadFinished paints a
            // fence that is already set up.
            fence.Do_SetFence();

            base.on_ReadFinished();
            StartCoroutine(routine_Rotate());
        }

        /* ---------------------------------- */
        // VIRTUAL
        /* ---------------------------------- */
        protected override void on_ObjectPressed()
        {
            WindowManager.Instance.Do_AddWindow<Window_Field>(false).Do_SetWindow(this);
        }


        /* ---------------------------------- */
        // EVENTS
        /* ---------------------------------- */

        private void on_ClaimMoney()
        {
            // Moves the full unclaimed amount into finances as rider income and then empties the
            // bag.
            FinanceManager.Instance.Do_AddMoney(unclaimedMoney.value, FinancialHistoryType.Inc_Rec_Riders);
            unclaimedMoney.value = 0;
            moneyBag.Do_SetMoneyBag(unclaimedMoney.value);
        }

        /* ---------------------------------- */
        // BUTTONS
        /* ---------------------------------- */
        [NaughtyAttributes.Button("Money test", NaughtyAttributes.EButtonEnableMode.Always)]
        private void test_Money()
        {
            // An editor button that shows RideCosts in the money bag without changing
            // unclaimedMoney.
            moneyBag.Do_SetMoneyBag(RideCosts);
        }

        /* ---------------------------------- */
        // ROUTINE
        /* ---------------------------------- */
        private IEnumerator routine_Rotate()
        {
            while(true)
            {
                yield return null;
                if (TimeManager.Instance.IsTimePaused)
                    continue;

                // Turns at -15 degrees per second around Y, scaled by the multiplier. For example,
                // a frame of 0.02 seconds at multiplier 2 turns -0.6 degrees.
                rotation = rotateSpeed * Time.deltaTime * TimeManager.Instance.TimeMultiplier;
                // Skips the Rotate call when the step is about zero, for example at a multiplier
                // of 0.
                if (!Mathf.Approximately(rotation.y,0))
                    rotateTransform.Rotate(rotation);
            }
        }

        /* ---------------------------------- */
        // PROPERTIES
        public int HorseCapacity => horseCapacity;
        public int RideCosts => rideCosts.value;
        public Vector3Int CostsColorRanges => costsColorRanges;
    }
}
