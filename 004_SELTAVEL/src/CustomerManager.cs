using System;
using System.Collections.Generic;
using System.Linq;
using MHUtils;
using UnityEngine;

namespace SELTAVEL
{
    /// <summary>
    /// Keeps the customers. Each morning boarders pay rent for their horses and now and then come
    /// to see them, riders are put into ride blocks on the fields, complaints are collected, and
    /// depending on popularity a newcomer comes to ask for a place.
    /// </summary>
    public class CustomerManager : Singleton<CustomerManager>, IStartOfDay, IEndOfDay
    {
        public const string dataKey = "customermanager";

        /// <summary>
        /// Prices a customer of difficulty 1 accepts without a word; a customer of difficulty 0
        /// accepts 30% less.
        /// </summary>
        public const int fairRidePrice = 45;
        public const int fairDailyRent = 25;
        /// <summary>
        /// A customer with this many strikes ends the contract.
        /// </summary>
        public const int strikesToLeave = 3;
        /// <summary>
        /// Boarders come to see their horses once every this many days.
        /// </summary>
        public const int pensionVisitInterval = 7;

        private List<CustomerData> customers = new List<CustomerData>();

        private SavableBool isAcceptingPension = new SavableBool("accepting_pension");
        private SavableBool isAcceptingRiders = new SavableBool("accepting_riders");
        private SavableInt popularity = new SavableInt("popularity", 20);
        private SavableInt totalSocialMediaPosts = new SavableInt("stats_socialmedia_posts");


        #region Save/Load
        public void Do_ReadData(SaveFile saveFile)
        {
            customers = ReadWriteUtility.Do_ReadData<CustomerData>(CustomerData.dataKey, saveFile).ToList();
            ReadWriteUtility.Do_ReadData(dataKey, this, saveFile);
        }
        public void Do_WriteData(SaveFile saveFile)
        {
            ReadWriteUtility.Do_WriteData(customers, saveFile);
            ReadWriteUtility.Do_WriteData(dataKey, this, saveFile);
        }
        #endregion


        #region Getters
        public IEnumerable<CustomerData> Get_Customers() => customers.ToArray();
        public IEnumerable<CustomerData> Get_Customers(CustomerType customerType) => customers.Where(c => c.CustomerType == customerType).ToArray();
        public int Get_CustomerCount(CustomerType customerType) => customers.Count(c => c.CustomerType == customerType);
        public bool Get_IsAcceptingCustomers(CustomerType customerType)
        {
            return customerType == CustomerType.Rider ? isAcceptingRiders.BoolValue : isAcceptingPension.BoolValue;
        }
        public int Get_TotalSocialMediaPosts() => totalSocialMediaPosts.value;
        /// <summary>
        /// Popularity from 0 to 100, with 10 more for each popularity boost.
        /// </summary>
        private int get_Popularity()
        {
            int value = popularity.value;
            if (Singleton<QuestManager>.Instance.Get_HasUnlock(UnlockType.Boost_Popularity1)) value += 10;
            if (Singleton<QuestManager>.Instance.Get_HasUnlock(UnlockType.Boost_Popularity2)) value += 10;
            return Mathf.Clamp(value, 0, 100);
        }
        public bool Get_HorseOwner(ID horseID, out CustomerData owner)
        {
            owner = customers.FirstOrDefault(c => c.Get_OwnsHorse(horseID));
            return owner != null;
        }
        #endregion


        #region Commands
        public void Do_SetIsAcceptingCustomers(CustomerType customerType, bool isAccepting)
        {
            if (customerType == CustomerType.Rider)
                isAcceptingRiders.BoolValue = isAccepting;
            else
                isAcceptingPension.BoolValue = isAccepting;
        }
        public void Do_ModifyPopularity(int amount)
        {
            popularity.value = Mathf.Clamp(popularity.value + amount, 0, 100);
        }
        public void Do_AddNewSocialMediaPost()
        {
            totalSocialMediaPosts.value++;
        }

        /// <summary>
        /// A rider joins at once. A boarder joins once the player has placed all of the horses;
        /// cancelling a placement sends the horses already placed back and the customer away.
        /// With forceToPlace the placement cannot be cancelled. onComplete gets whether the
        /// customer joined.
        /// </summary>
        public void Do_AcceptNewCustomer(CustomerData customer, Action<bool, CustomerData> onComplete, bool forceToPlace = false)
        {
            if (customer.CustomerType != CustomerType.Pension)
            {
                do_AddCustomer(customer);
                onComplete?.Invoke(true, customer);
                return;
            }

            List<Instance_Horse> placed = new List<Instance_Horse>();
            void place_next()
            {
                if (placed.Count >= customer.HorseCount)
                {
                    foreach (Instance_Horse horse in placed)
                        customer.Do_AddHorse(horse.Get_HorseData().Get_ID());
                    do_AddCustomer(customer);
                    onComplete?.Invoke(true, customer);
                    return;
                }

                Singleton<HorseManager>.Instance.Do_AddPensionHorse(customer, horse =>
                {
                    placed.Add(horse);
                    place_next();
                }, () =>
                {
                    foreach (Instance_Horse horse in placed)
                        Singleton<HorseManager>.Instance.Do_RemovePensionHorse(horse, true);
                    onComplete?.Invoke(false, customer);
                }, forceToPlace);
            }
            place_next();
        }
        public void Do_DeclineNewCustomer(CustomerData customer)
        {
            Do_ModifyPopularity(-1);
        }
        /// <summary>
        /// Leaving a newcomer waiting until they give up costs more popularity than saying no.
        /// </summary>
        public void Do_IgnoreNewCustomer(CustomerData customer)
        {
            Do_ModifyPopularity(-3);
        }
        /// <summary>
        /// Ends the contract: a boarder's horses leave with the customer.
        /// </summary>
        public bool Do_RemoveCustomer(CustomerData customer)
        {
            if (customer == null || !customers.Remove(customer))
                return false;

            HorseManager horseManager = Singleton<HorseManager>.Instance;
            for (int i = 0; i < customer.HorseCount; i++)
            {
                ID horseID = customer.Get_HorseID(i);
                if (horseID.Get_IsNull())
                    continue;
                if (horseManager.Get_Instance(horseID, out Instance_Horse horse))
                    horseManager.Do_RemovePensionHorse(horse, true);
                else
                    horseManager.Do_DestroyHorseCompletely(horseID);
            }
            return true;
        }
        #endregion


        #region Day Routines
        public void On_StartOfDay(int day)
        {
            Dictionary<CustomerData, CustomerComplaint> complaints = new Dictionary<CustomerData, CustomerComplaint>();

            do_BoardersPayAndVisit(day, complaints);
            do_PlanRides(complaints);
            do_HandleComplaints(day, complaints);
            do_SendNewcomers();
        }
        public void On_EndOfDay(int day) { }
        #endregion


        #region Utilities
        private void do_AddCustomer(CustomerData customer)
        {
            if (customers.Contains(customer))
                return;
            customer.Do_SetJoinedDay(Singleton<TimeManager>.Instance.CurrentDay);
            customers.Add(customer);
            Do_ModifyPopularity(1);
        }

        /// <summary>
        /// Every boarder's horse pays its box rent; rent above what the customer accepts and horses
        /// not cared for give complaints. On their visiting day boarders come to see the horses.
        /// </summary>
        private void do_BoardersPayAndVisit(int day, Dictionary<CustomerData, CustomerComplaint> complaints)
        {
            foreach (CustomerData customer in Get_Customers(CustomerType.Pension))
            {
                for (int i = 0; i < customer.HorseCount; i++)
                {
                    ID horseID = customer.Get_HorseID(i);
                    if (horseID.Get_IsNull() || !Singleton<HorseManager>.Instance.Get_Instance(horseID, out Instance_Horse horse))
                        continue;

                    if (horse.Get_Stable(out Instance_Stable stable))
                        do_CheckPrice(customer, stable.BoxDailyRent, fairDailyRent, complaints);
                    horse.Do_PayDailyRent();

                    if (!horse.Get_HorseData().Get_HasBeenCaredFor())
                        do_AddComplaint(complaints, customer, ComplaintType.HorseNotCaredFor, "[CUSTOMER_COMPLAINT_NOTCAREDFOR]", 1);
                }

                if (customer.HorseCount > 0 && (day - customer.JoinedDay) % pensionVisitInterval == pensionVisitInterval - 1)
                {
                    // The visit stays two hours a horse inside the stable, after a walk from the map's
                    // edge of about three hours: it comes early enough to leave, with an hour to spare,
                    // before the day's end.
                    int untilHour = TimeManager.dayEndHour - 4 - 2 * customer.HorseCount;
                    Singleton<CharacterManager>.Instance.Get_Character<CharacterInstance_Customer_Pension>(customer, GameTime.Random(9, untilHour), character =>
                    {
                        character.Do_SetCustomerData(customer);
                        character.Do_StartBehaviour();
                    });
                }
            }
        }

        /// <summary>
        /// Fills the ride blocks of every field in order: a block needs a free trainer, cared-for
        /// personal horses that still have rides left today, and riders, one horse each. Riders who
        /// find no place, or refuse the price, complain.
        /// </summary>
        private void do_PlanRides(Dictionary<CustomerData, CustomerComplaint> complaints)
        {
            Queue<CustomerData> riders = new Queue<CustomerData>(Get_Customers(CustomerType.Rider));
            if (riders.Count == 0)
                return;

            List<RideBlockEntry<EmployeeData_Hired>> trainers = Singleton<EmployeeManager>.Instance.Get_EmployeesHired(EmployeeType.Trainer)
                .Select(t => new RideBlockEntry<EmployeeData_Hired>(t, t.Get_Productivity())).ToList();
            List<RideBlockEntry<HorseData_Stabled>> horses = Singleton<HorseManager>.Instance.Get_StabledHorseData(HorseType.Personal)
                .Where(h => h.Get_HasBeenCaredFor())
                .Select(h => new RideBlockEntry<HorseData_Stabled>(h, h.Get_RideProductivity())).ToList();

            foreach (Instance_Field field in Singleton<BuildingManager>.Instance.Get_Buildings<Instance_Field>())
            {
                int horsesPerBlock = Mathf.Min(field.Get_MaxHorseCount(), RideBlock.ridersPerBlock);
                for (int block = 0; block < RideBlock.blocksPerDay && riders.Count > 0; block++)
                {
                    RideBlockEntry<EmployeeData_Hired> trainer = trainers.FirstOrDefault(t => t.blocks.Count < t.blockCapacity && !t.blocks.Contains(block));
                    if (trainer == null)
                        break;

                    List<RideBlockEntry<HorseData_Stabled>> blockHorses = horses
                        .Where(h => h.blocks.Count < h.blockCapacity && !h.blocks.Contains(block))
                        .Take(horsesPerBlock).ToList();
                    List<CustomerData> blockRiders = new List<CustomerData>();
                    while (blockRiders.Count < blockHorses.Count && riders.Count > 0)
                    {
                        CustomerData rider = riders.Dequeue();
                        if (do_CheckPrice(rider, field.RideCosts, fairRidePrice, complaints) != ComplaintType.Unaffordable)
                            blockRiders.Add(rider);
                    }
                    if (blockRiders.Count == 0)
                        continue;

                    blockHorses = blockHorses.Take(blockRiders.Count).ToList();
                    trainer.blocks.Add(block);
                    foreach (RideBlockEntry<HorseData_Stabled> horse in blockHorses)
                        horse.blocks.Add(block);

                    field.Do_AddRideBlock(new RideBlock(field.RideCosts, block, trainer.entry, blockRiders, blockHorses.Select(h => h.entry)));
                }
            }

            foreach (CustomerData rider in riders)
                do_AddComplaint(complaints, rider, ComplaintType.NoRideAvailable, "[CUSTOMER_COMPLAINT_NORIDE]", 1);
        }

        /// <summary>
        /// The accepted price rises with the customer's difficulty value, read as the request reads
        /// it (a higher value is more patient), from 70% of the fair price to the fair price, and each
        /// satisfaction boost raises it by 10%. Up to 20% above is a bit expensive, up to 50% very
        /// expensive, more is unaffordable.
        /// </summary>
        private ComplaintType do_CheckPrice(CustomerData customer, int price, int fairPrice, Dictionary<CustomerData, CustomerComplaint> complaints)
        {
            float accepted = fairPrice * Mathf.Lerp(0.7f, 1f, customer.CustomerDifficulty.PercentageValue);
            if (Singleton<QuestManager>.Instance.Get_HasUnlock(UnlockType.Boost_CustomerSatisfaction1)) accepted *= 1.1f;
            if (Singleton<QuestManager>.Instance.Get_HasUnlock(UnlockType.Boost_CustomerSatisfaction2)) accepted *= 1.1f;

            if (price <= accepted)
                return ComplaintType.NONE;
            if (price <= accepted * 1.2f)
                return do_AddComplaint(complaints, customer, ComplaintType.BitExpensive, "[CUSTOMER_COMPLAINT_BITEXPENSIVE]", 0);
            if (price <= accepted * 1.5f)
                return do_AddComplaint(complaints, customer, ComplaintType.VeryExpensive, "[CUSTOMER_COMPLAINT_VERYEXPENSIVE]", 1);
            return do_AddComplaint(complaints, customer, ComplaintType.Unaffordable, "[CUSTOMER_COMPLAINT_UNAFFORDABLE]", 2);
        }

        /// <summary>
        /// One complaint per customer per day: the worst one is kept and the strikes add up.
        /// </summary>
        private ComplaintType do_AddComplaint(Dictionary<CustomerData, CustomerComplaint> complaints, CustomerData customer, ComplaintType complaintType, string locKey, int strikes)
        {
            LocString text = new LocString("Localization_Customers", locKey, customer.CharacterName);
            if (complaints.TryGetValue(customer, out CustomerComplaint complaint))
                complaint.Do_CheckReplace(complaintType, text, strikes, true);
            else
                complaints.Add(customer, new CustomerComplaint(customer, complaintType, text, strikes));
            return complaintType;
        }

        /// <summary>
        /// Each complaint is shown as a warning and costs a point of popularity; a customer who
        /// reaches the strike limit leaves. A day without complaints clears a customer's strikes.
        /// </summary>
        private void do_HandleComplaints(int day, Dictionary<CustomerData, CustomerComplaint> complaints)
        {
            foreach (CustomerData customer in Get_Customers())
            {
                if (!complaints.TryGetValue(customer, out CustomerComplaint complaint))
                {
                    customer.Do_ClearStrikes();
                    continue;
                }

                Singleton<NotificationManager>.Instance.Do_AddNotification(new Notification(day, NotificationType.Warning, complaint.complaint));
                Do_ModifyPopularity(-1);
                customer.Do_AddStrikes(complaint.strikes);

                if (customer.Strikes >= strikesToLeave)
                {
                    Singleton<NotificationManager>.Instance.Do_AddNotification(new Notification(day, NotificationType.Warning,
                        new LocString("Localization_Customers", "[CUSTOMER_LEFT]", customer.CharacterName)));
                    Do_RemoveCustomer(customer);
                }
            }
        }

        /// <summary>
        /// For each kind of customer the player takes on, a newcomer comes with a chance equal to
        /// the popularity, at a random time between 9 and 16, to ask for a place.
        /// </summary>
        private void do_SendNewcomers()
        {
            do_SendNewcomer(CustomerType.Pension, UnlockType.Customers_Pension);
            do_SendNewcomer(CustomerType.Rider, UnlockType.Customers_Riders);
        }
        private void do_SendNewcomer(CustomerType customerType, UnlockType unlock)
        {
            if (!Get_IsAcceptingCustomers(customerType) || !Singleton<QuestManager>.Instance.Get_HasUnlock(unlock))
                return;
            if (UnityEngine.Random.Range(0, 100) >= get_Popularity())
                return;

            int horseCount = customerType == CustomerType.Pension ? UnityEngine.Random.Range(1, 4) : 0;
            CustomerData newcomer = new CustomerData(customerType, horseCount);
            Singleton<CharacterManager>.Instance.Get_Character<CharacterInstance_Customer_Request>(newcomer, GameTime.Random(9, 16), character =>
            {
                character.Do_SetCustomerData(newcomer);
                character.Do_StartBehaviour();
            });
        }
        #endregion
    }
}
