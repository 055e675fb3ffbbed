/*
 * Holds the saved state of a horse boarded in the stable: health, happiness, a care profile, the
 * day it arrived and rent waiting to be collected, plus ten care timers that track each kind of
 * care. Daily and minute ticks are passed on to every timer, and saving or loading runs the base
 * data first and then each timer against the same SaveFileData. Care arrives through the player,
 * employees, specialists or outside time, and every route ends in do_CareForHorse, which checks
 * the profile and timer, takes any stock the care needs and marks the timer satisfied. The day's
 * paddock and ride schedules last only until On_EndOfDay.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace SELTAVEL
{
    public class HorseData_Stabled : HorseData
    {
        /// <summary>
        /// Key this type returns from Get_DataKey, used to tell stabled horse data apart from other
        /// HorseData records.
        /// </summary>
        public const string dataKey = "horse_stabled";

        /// <summary>
        /// Day number the horse arrived; Get_RideProductivity measures time in the stable from it.
        /// </summary>
        protected SavableInt stabledSince                                   = new SavableInt("joined_since");
        /// <summary>
        /// One int per HorseCareType; Get_BoolValue on it decides whether a care type applies to
        /// this horse at all.
        /// </summary>
        protected SavableArray_Int careProfile                              = new SavableArray_Int("careprofile", typeof(HorseCareType));
        protected SavablePercentage health                                  = new SavablePercentage("health");
        protected SavablePercentage happiness                               = new SavablePercentage("happiness");
        /// <summary>
        /// Rent added by Do_PayRent piles up here until Do_ClaimRent pays it out and sets it back
        /// to zero.
        /// </summary>
        protected SavableInt        unclaimedRent                           = new SavableInt("unclaimed_money");

        private bool                isInstantiated                          = false;
        /// <summary>
        /// Set by Do_PlayerCareForHorse and cleared at the start of each day, so it only covers the
        /// current day.
        /// </summary>
        private bool                caredForByPlayer                        = false;
        /// <summary>
        /// Empty until do_CreateCareTimers runs; all three constructors call it, so per-timer loops
        /// never see this empty array in practice.
        /// </summary>
        private HorseCareTimer[]    careTimers                              = new HorseCareTimer[] { };

        /// <summary>
        /// Both schedules are cleared in On_EndOfDay, so they only hold the current day's plans.
        /// </summary>
        private GameTime            scheduledPaddockTime                    = GameTime.Null;
        private List<GameTime>      scheduledRideTimes                      = new List<GameTime>();

        public bool                 IsInstantiated                          { get { return isInstantiated; } }
        public int                  StabledSinceDay                         { get { return stabledSince.value; } }
        public int                  UnclaimedRent                           { get { return unclaimedRent.value; } }

        /// <summary>
        /// Creates the timers but, unlike the other constructors, neither calls Do_SetDefaultState
        /// nor rolls health and happiness. The timers must exist before Do_ReadData, because
        /// loading only fills the timers already in the array.
        /// </summary>
        public HorseData_Stabled() : base()
        {
            do_CreateCareTimers();
        }

        /// <summary>
        /// Builds a new boarder of the given type; health is rolled between 0.7 and 0.9 and
        /// happiness between 0.6 and 0.9, then timers are created and reset to their default state.
        /// </summary>
        public HorseData_Stabled(HorseType type, int stabledSince, HorseCareProfile careProfile) : base(type, new Vector2Int(1, HorseManager.horseVariants))
        {
            this.stabledSince.value = stabledSince;
            careProfile.Do_Save(this.careProfile);
            health.PercentageValue                          = UnityEngine.Random.Range(.7f, .9f);
            happiness.PercentageValue                       = UnityEngine.Random.Range(.6f, .9f);

            do_CreateCareTimers();
            do_SetDefaultCareState();
        }
        /// <summary>
        /// Turns an existing HorseData into a stabled one, keeping its ID, variant, gender, name,
        /// type and base productivity, while health and happiness are rolled again as in the other
        /// constructor.
        /// </summary>
        public HorseData_Stabled(HorseData horseData, int stabledSince, HorseCareProfile careProfile) : base(horseData.Get_ID(), horseData.Variant, horseData.Gender, horseData.Name, horseData.Type, horseData.BaseProductivity)
        {
            this.stabledSince.value = stabledSince;
            careProfile.Do_Save(this.careProfile);

            health.PercentageValue                          = UnityEngine.Random.Range(.7f, .9f);
            happiness.PercentageValue                       = UnityEngine.Random.Range(.6f, .9f);

            do_CreateCareTimers();
            do_SetDefaultCareState();
        }
        public override bool Do_ReadData(SaveFileData saveData)
        {
            // The base result is ignored and true is always returned; the timers read their own
            // entries from the same save data after the base.
            base.Do_ReadData(saveData);
            foreach (HorseCareTimer timer in careTimers) timer.Do_ReadData(saveData);
            return true;
        }
        public override bool Do_WriteData(out SaveFileData saveData)
        {
            // The base call must come first because it assigns the out saveData that each timer
            // then writes into.
            base.Do_WriteData(out saveData);
            foreach (HorseCareTimer timer in careTimers) timer.Do_SaveData(saveData);
            return true;
        }
        public override string Get_DataKey()
        {
            return dataKey;
        }
        /// <summary>
        /// Adds 50 points for each health unlock the QuestManager reports, so owning both gives
        /// +100 on top of the stored health. The boost is applied when read and is never written
        /// back to the field.
        /// </summary>
        public Percentage Get_Health()
        {
            Percentage healthValue = health.Percentage;
            if (MHUtils.Singleton<QuestManager>.Instance.Get_HasUnlock(UnlockType.Boost_Horse_Health1)) healthValue.PointsValue += 50;
            if (MHUtils.Singleton<QuestManager>.Instance.Get_HasUnlock(UnlockType.Boost_Horse_Health2)) healthValue.PointsValue += 50;
            return healthValue;
        }
        public Percentage Get_Happiness()
        {
            // Works like Get_Health, adding 50 points for each of the two happiness unlocks.
            Percentage happinessValue = happiness.Percentage;
            if (MHUtils.Singleton<QuestManager>.Instance.Get_HasUnlock(UnlockType.Boost_Horse_Happiness1)) happinessValue.PointsValue += 50;
            if (MHUtils.Singleton<QuestManager>.Instance.Get_HasUnlock(UnlockType.Boost_Horse_Happiness2)) happinessValue.PointsValue += 50;
            return happinessValue;
        }
        public int Get_CaregiverBurden()
        {
            // Builds a HorseCareProfile from the stored ints on every call and asks it for the
            // total burden.
            HorseCareProfile profile = new HorseCareProfile(careProfile);
            return profile.Get_CaregiverBurden();
        }
        public int Get_RideProductivity()
        {
            // Blend grows from 0 on the arrival day to 1 after 112 days and is clamped outside
            // that range. For example, with BaseProductivity 2 after 56 days the blend is 0.5, the
            // lerp between 2 and 4 gives 3, and the result is 3. With BaseProductivity 3 after 112
            // days the lerp gives 6, which the cap cuts to 4.
            float blend = Mathf.Clamp01((MHUtils.Singleton<TimeManager>.Instance.CurrentDay - StabledSinceDay) / 112f);
            return Mathf.Min(Mathf.RoundToInt(Mathf.Lerp(BaseProductivity, BaseProductivity*2, blend)), 4);
        }
        public int Get_CareProfileValue(HorseCareType careType)
        {
            return careProfile.Get_Value(careType);
        }
        public bool Get_HasBeenCaredFor()
        {
            // Starts as true, so an empty timer array counts as cared for. NeedsAttention still
            // counts as cared for; any other phase besides Null and Satisfied makes the result
            // false.
            bool allCared = true;
            foreach (HorseCareTimer timer in careTimers)
            {
                if (timer.carePhase != HorseCarePhase.Null && timer.carePhase != HorseCarePhase.Satisfied && timer.carePhase != HorseCarePhase.NeedsAttention)
                {
                    allCared = false;
                    break;
                }
            }
            return allCared;
        }
        public bool Get_HasBeenCaredForByPlayer()
        {
            return caredForByPlayer;
        }
        public bool Get_TimerState(HorseCareType careType, out HorseCarePhase carePhase, out GameTime timeSpan)
        {
            // Uses the first timer whose type matches. If none matches, it returns false with
            // phase NONE and a zero timespan.
            foreach (HorseCareTimer timer in careTimers) if (timer.CareType == careType)
            {
                carePhase                               = timer.carePhase;
                timeSpan                                = timer.Get_Timespan();
                return true;
            }
            carePhase                                   = HorseCarePhase.NONE;
            timeSpan                                    = new GameTime(0);
            return false;
        }
        public ExclemationState Get_ExclemationState()
        {
            // Collects every timer's icon state and lets ExclemationIcon choose the most urgent
            // one.
            ExclemationState[] states                   = new ExclemationState[careTimers.Length];
            for (int i = 0; i < states.Length; i++)
            {
                states[i]                               = careTimers[i].Get_ExclemationState();
            }
            return ExclemationIcon.Get_HighestState(states);
        }
        public GameTime Get_ScheduledPaddockTime()
        {
            return scheduledPaddockTime;
        }
        public GameTime Get_NextScheduledRideTime()
        {
            // Ignores rides the current time is already past and keeps the earliest of the rest.
            // If none remain, the result is built from GameTime.Null.
            GameTime currentTime = MHUtils.Singleton<TimeManager>.Instance.CurrentTime;
            GameTime nextRideTime = GameTime.Null;
            foreach (GameTime rideTime in scheduledRideTimes)
            {
                if (currentTime.Get_IsAfter(rideTime)) continue;
                if (nextRideTime.Get_IsNull()) nextRideTime = rideTime;
                else if (rideTime.Get_IsBefore(nextRideTime)) nextRideTime = rideTime;
            }
            return new GameTime(nextRideTime);
        }
        public void Do_MarkAsInstantiated()
        {
            isInstantiated                              = true;
        }
        public void Do_ModifyHealth(int value)
        {
            // Adds a signed point change to the stored health; the unlock boosts from Get_Health
            // are not part of this value.
            health.PointsValue                          += value;
        }
        public void Do_ModifyHappiness(int value)
        {
            happiness.PointsValue                       += value;
        }
        public bool Do_EmployeeCare(List<Instance_Paddock> paddocks, int careCapacity, out int careBurden)
        {
            // For Employee caring, we follow the states each timer is at and start caring for them top down
            // As soon as we don't have the capacity for a care type we skip it and return the care burden
            int _careBurden = 0;
            // The helpers capture careCapacity and _careBurden and change them, so each care type
            // sees the capacity left by the ones before it. Every helper returns true when its
            // type needs nothing or was handled, and false only when the capacity or a paddock
            // spot ran out.
            bool do_fill_capacity_with_food()
            {
                // Self explanatory, we care in order of Primarity
                HorseCareTimer primaryFoodTimer = get_CareTimer(HorseCareType.PrimaryFood);

                // If it's not filled, we ignore it
                if (primaryFoodTimer.carePhase == HorseCarePhase.Null || primaryFoodTimer.carePhase == HorseCarePhase.Satisfied)
                    return true;

                // If it's filled we check if we have the capacity
                int primaryFoodCareBurden = HorseCareProfile.Get_CareBurdenInfo(HorseCareType.PrimaryFood);
                // A burden equal to the remaining capacity still fits; only a larger burden stops
                // this type.
                if (primaryFoodCareBurden > careCapacity) return false;
                // if we do, we care for it
                if (!do_CareForHorse(HorseCareType.PrimaryFood, false, out primaryFoodCareBurden))
                    return true;                                        // This should never happen, but just incase we skip it
                                                                        // After caring we lower the care capacity amount based on the care burden cost
                careCapacity -= primaryFoodCareBurden;
                // Adds the burden reported by do_CareForHorse, which is the same table value read
                // just above.
                _careBurden += primaryFoodCareBurden;
                return true;
            }
            bool do_fill_capacity_with_powerfood()
            {
                HorseCareTimer powerFoodTimer = get_CareTimer(HorseCareType.PowerFood);
                // Same pattern as the food step: a Null or Satisfied timer is skipped and still
                // counts as success.
                if (powerFoodTimer.carePhase == HorseCarePhase.Null || powerFoodTimer.carePhase == HorseCarePhase.Satisfied)
                    return true;

                int powerfoodCareBurden = HorseCareProfile.Get_CareBurdenInfo(HorseCareType.PowerFood);
                if (powerfoodCareBurden > careCapacity) return false;
                if (!do_CareForHorse(HorseCareType.PowerFood, false, out powerfoodCareBurden))
                    return true;                                        // This should never happen, but just incase we skip it
                                                                        // After caring we lower the care capacity amount based on the care burden cost
                careCapacity -= powerfoodCareBurden;
                _careBurden += powerfoodCareBurden;
                return true;
            }
            bool do_fill_capcity_with_water()
            {
                HorseCareTimer waterCareTimer = get_CareTimer(HorseCareType.Water);
                // Water uses no stored resource in do_CareForHorse, so here only capacity can stop
                // it.
                if (waterCareTimer.carePhase == HorseCarePhase.Null || waterCareTimer.carePhase == HorseCarePhase.Satisfied)
                    return true;
                int waterCareBurden = HorseCareProfile.Get_CareBurdenInfo(HorseCareType.Water);
                if (waterCareBurden > careCapacity) return false;
                if (!do_CareForHorse(HorseCareType.Water, false, out waterCareBurden))
                    return true;                                        // This should never happen, but just incase we skip it
                                                                        // After caring we lower the care capacity amount based on the care burden cost
                careCapacity -= waterCareBurden;
                _careBurden += waterCareBurden;
                return true;
            }
            bool do_fill_capsity_with_manure()
            {
                HorseCareTimer removeManureTimer = get_CareTimer(HorseCareType.RemoveManure);
                // When handled, this step adds manure to storage in do_CareForHorse and can fail
                // there if the manure cannot be stored.
                if (removeManureTimer.carePhase == HorseCarePhase.Null || removeManureTimer.carePhase == HorseCarePhase.Satisfied)
                    return true;
                int removeManureCareBurden = HorseCareProfile.Get_CareBurdenInfo(HorseCareType.RemoveManure);
                if (removeManureCareBurden > careCapacity) return false;
                if (!do_CareForHorse(HorseCareType.RemoveManure, false, out removeManureCareBurden))
                    return true;                                        // This should never happen, but just incase we skip it
                                                                        // After caring we lower the care capacity amount based on the care burden cost
                careCapacity -= removeManureCareBurden;
                _careBurden += removeManureCareBurden;
                return true;
            }
            bool do_fill_capacity_with_bedding()
            {
                HorseCareTimer placeStrawTimer = get_CareTimer(HorseCareType.PlaceStraw);
                // Handling this step takes straw from storage; if there is not enough straw,
                // do_CareForHorse fails and the helper still returns true.
                if (placeStrawTimer.carePhase == HorseCarePhase.Null || placeStrawTimer.carePhase == HorseCarePhase.Satisfied)
                    return true;
                int placeStrawCareBurden = HorseCareProfile.Get_CareBurdenInfo(HorseCareType.PlaceStraw);
                if (placeStrawCareBurden > careCapacity) return false;
                if (!do_CareForHorse(HorseCareType.PlaceStraw, false, out placeStrawCareBurden))
                    return true;                                        // This should never happen, but just incase we skip it
                                                                        // After caring we lower the care capacity amount based on the care burden cost
                careCapacity -= placeStrawCareBurden;
                _careBurden += placeStrawCareBurden;
                return true;
            }
            bool do_fill_capacity_with_brushing()
            {
                HorseCareTimer brushTimer = get_CareTimer(HorseCareType.Brush);
                // Brushing takes no resources, so only capacity and the care profile decide
                // whether it happens.
                if (brushTimer.carePhase == HorseCarePhase.Null || brushTimer.carePhase == HorseCarePhase.Satisfied)
                    return true;
                int brushCareBurden = HorseCareProfile.Get_CareBurdenInfo(HorseCareType.Brush);
                if (brushCareBurden > careCapacity) return false;
                if (!do_CareForHorse(HorseCareType.Brush, false, out brushCareBurden))
                    return true;                                        // This should never happen, but just incase we skip it
                                                                        // After caring we lower the care capacity amount based on the care burden cost
                careCapacity -= brushCareBurden;
                _careBurden += brushCareBurden;
                return true;
            }
            bool do_fill_capacity_with_paddocktime()
            {
                // Any ride time on today's list, even one already past, means the horse gets no
                // paddock time from the employee.
                if (scheduledRideTimes.Count > 0)
                    return true;
                // For simplicity, we just schedule it for the paddock when there's free capacity and it's not new 
                HorseCareTimer paddockTimer = get_CareTimer(HorseCareType.OutsideTime);
                Debug.Log(paddockTimer.carePhase);
                // Unlike the other steps, this one acts only when the timer is NeedsAttention,
                // Overdue or Neglected.
                if (paddockTimer.carePhase != HorseCarePhase.NeedsAttention && paddockTimer.carePhase != HorseCarePhase.Overdue && paddockTimer.carePhase != HorseCarePhase.Neglected)
                    return true;
                int paddockCareBurden = HorseCareProfile.Get_CareBurdenInfo(HorseCareType.OutsideTime);
                if (paddockCareBurden > careCapacity) return false;


                // A reservation needs the live Instance_Horse; without one the step is skipped as
                // a success.
                if (!MHUtils.Singleton<HorseManager>.Instance.Get_Instance(Get_ID(), out Instance_Horse instance))
                    return true;

                // Paddocks are tried in random order, and the first one that reserves a spot ends
                // the search. The timer is not changed here; only the capacity and burden are
                // charged.
                MHUtils.FrankRandom.Do_ShuffleList(ref paddocks);
                foreach (Instance_Paddock paddock in paddocks) if (paddock.Do_ReserveSpot(instance))
                {
                    careCapacity -= paddockCareBurden;
                    _careBurden += paddockCareBurden;
                    return true;
                }

                // Returns false when no paddock had a free spot, even though capacity was
                // available.
                return false;
            }

            // The single & evaluates every helper even after one returns false. A type that
            // doesn't fit therefore doesn't stop cheaper types later in the order. For example,
            // with capacity 6, if water cost 4 and manure 5, water would leave 2, manure would
            // return false, and bedding would still be tried. Success is true only if all seven
            // helpers returned true.
            bool success = do_fill_capacity_with_food() & do_fill_capacity_with_powerfood() & do_fill_capcity_with_water() & do_fill_capsity_with_manure() & do_fill_capacity_with_bedding() & do_fill_capacity_with_brushing() & do_fill_capacity_with_paddocktime();

            // Total burden charged in this pass, from the local captured by the helpers.
            careBurden  = _careBurden;
            return success;
        }
        public bool Do_SpecialistCare(HorseCareType careType)
        {
            // Only dentist, hoof smith and deworming are accepted; any other type is logged and
            // refused.
            if (careType != HorseCareType.Dentist && careType != HorseCareType.HoofSmith && careType != HorseCareType.Deworming)
            {
                Debug.LogError(careType);
                return false;
            }
            // Once the type is accepted this returns true whatever do_CareForHorse gives back; a
            // failure only shows up as its popup.
            do_CareForHorse(careType, true, out _);
            return true;
        }
        public bool Do_PlayerCareForHorse(HorseCareType careType)
        {
            // The flag is set before the attempt, so it stays true for the day even if the care
            // fails.
            caredForByPlayer                            = true;
            return do_CareForHorse(careType, true, out _);
        }
        public bool Do_OutsideCare()
        {
            // The timer is marked satisfied before the checks in do_CareForHorse, so it ends up
            // satisfied even if those checks fail.
            get_CareTimer(HorseCareType.OutsideTime).Do_SetSatisfied(false);
            return do_CareForHorse(HorseCareType.OutsideTime, true, out _);
        }
        public bool Do_ClaimRent()
        {
            // Returns false when nothing is owed; otherwise the full amount goes to the finance
            // manager as pension income and the store is reset.
            if (unclaimedRent.value == 0) return false;
            MHUtils.Singleton<FinanceManager>.Instance.Do_AddMoney(unclaimedRent.value, FinancialHistoryType.Inc_Rec_Pension);
            unclaimedRent.value                         = 0;
            return true;
        }
        public bool Do_PayRent(int rent)
        {
            // Adds to any rent not yet claimed; the result is always true.
            unclaimedRent.value                         += rent;
            return true;
        }
        public void Do_SchedulePaddockTime(GameTime time)
        {
            // Only one paddock time is kept; a new call replaces the previous one.
            scheduledPaddockTime                        = new GameTime(time);
        }
        public void Do_ScheduleRideTime(GameTime time)
        {
            // Ride times pile up through the day and are only removed in On_EndOfDay.
            scheduledRideTimes.Add(new GameTime(time));
        }
        public void On_StartOfDay(int day)
        {
            // Resets the daily player-care flag before the timers start the new day.
            caredForByPlayer                            = false;
            foreach (HorseCareTimer timer in careTimers)
            {
                timer.On_StartOfDay(day);
            }
        }
        public void On_EndOfDay(int day)
        {
            // The schedules are cleared before the timers close the day, so plans never carry
            // over.
            scheduledPaddockTime                        = GameTime.Null;
            scheduledRideTimes.Clear();
            foreach (HorseCareTimer timer in careTimers)
            {
                timer.On_EndOfDay(day);
            }
        }
        /// <summary>
        /// Forwards the game-minute tick to each timer in the same order as the array.
        /// </summary>
        public void On_MinuteStep()
        {
            foreach (HorseCareTimer timer in careTimers)
            {
                timer.On_MinuteStep();
            }
        }
        private void do_CreateCareTimers()
        {
            // Ten timers, one for each care type used in this class: six daily and four long.
            // get_CareTimer depends on every requested type being present here.
            careTimers = new HorseCareTimer[]
            {
                new HorseCareTimer_Daily(this, HorseCareType.PrimaryFood, 5, 5),
                new HorseCareTimer_Daily(this, HorseCareType.PowerFood, 3, 3),

                new HorseCareTimer_Daily(this, HorseCareType.Water, 5, 5),
                new HorseCareTimer_Daily(this, HorseCareType.RemoveManure, 5, 5),
                new HorseCareTimer_Daily(this, HorseCareType.PlaceStraw, 5, 5),
                new HorseCareTimer_Daily(this, HorseCareType.Brush, 0, 10),

                new HorseCareTimer_Long(this, HorseCareType.Dentist, 56, 3, 20, 20),
                new HorseCareTimer_Long(this, HorseCareType.HoofSmith, 56, 3, 20, 20),
                new HorseCareTimer_Long(this, HorseCareType.Deworming, 56, 3, 20, 20),
                new HorseCareTimer_Long(this, HorseCareType.OutsideTime, 1, 2, 0, 10),
            };
        }
        private void do_SetDefaultCareState()
        {
            // Each timer is reset to its own default state; only the two constructors that take a
            // care profile call this.
            foreach (HorseCareTimer timer in careTimers) timer.Do_SetDefaultState();
        }
        /// <summary>
        /// Returns the first matching timer, or null. The callers in this class use the result
        /// without a null check, so every type they ask for must be in the array.
        /// </summary>
        private HorseCareTimer get_CareTimer(HorseCareType careType)
        {
            foreach (HorseCareTimer timer in careTimers) if (timer.CareType == careType)
                    return timer;
            return null;
        }
        /// <summary>
        /// Shared path for all care. It returns false with a zero burden if the profile excludes
        /// the type, if the timer is Null, or if the stock step fails. Stock is taken before the
        /// timer is marked satisfied, so a failure leaves the timer unchanged.
        /// </summary>
        private bool do_CareForHorse(HorseCareType type, bool logErrors, out int careBurden)
        {
            bool on_Fail(string message)
            {
                // Employee care passes false here, so its failures stay silent; player, specialist
                // and outside care show a localized popup.
                if (logErrors) Window_Popup.Show(new LocString("Localization_Employees", message), false);
                return false;
            }

            careBurden = 0;
            // We can't care if we don't have that carecase
            if (!careProfile.Get_BoolValue(type)) return false;

            HorseCareTimer careTimer = get_CareTimer(type);

            // A Null phase means the timer is not running, so there is nothing to satisfy.
            if (careTimer.carePhase == HorseCarePhase.Null) return false;

            // Some care codes also take global resources
            if (type == HorseCareType.PrimaryFood)
            {
                // Not enough stored food to feed us, this happens when the feed supplier breaks down or the stock level gets to to 0
                if (!MHUtils.Singleton<BuildingManager>.Instance.Do_SubtractResources(10, StorageType.Hay))
                    return on_Fail("[EMPLOYEE_HORSECARE_ERROR_FOOD]");
            }
            else if (type == HorseCareType.PowerFood)
            {
                // PowerFood always ends here, so it never reaches the satisfied step below.
                return on_Fail("[EMPLOYEE_HORSECARE_ERROR_POWERFOOD]");
            }
            else if (type == HorseCareType.RemoveManure)
            {
                // Manure removal adds 8 units to storage; hay feeding takes 10 and straw bedding
                // takes 12.
                if (!MHUtils.Singleton<BuildingManager>.Instance.Do_AddManure(8))
                    return on_Fail("[EMPLOYEE_HORSECARE_ERROR_MANURE]");
            }
            else if (type == HorseCareType.PlaceStraw)
            {
                // Not enough bedding available
                if (!MHUtils.Singleton<BuildingManager>.Instance.Do_SubtractResources(12, StorageType.Straw))
                    return on_Fail("[EMPLOYEE_HORSECARE_ERROR_STRAW]");
            }

            // Finalize the care, set the care phase to satisfied and return succes
            careTimer.Do_SetSatisfied(false);
            // The burden is reported only on success and is the fixed table value for the type.
            careBurden = HorseCareProfile.Get_CareBurdenInfo(type);
            return true;
        }
    }
}
