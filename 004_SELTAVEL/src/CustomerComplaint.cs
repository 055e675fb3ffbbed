/*
 * Holds a customer's current complaint and its strike count, and replaces the complaint only when
 * a worse complaint type arrives. Severity follows the numeric order of ComplaintType.
 */
using System;

namespace SELTAVEL
{
    public class CustomerComplaint
    {
        public CustomerData customer;
        public ComplaintType complaintType;
        public LocString complaint;
        public int strikes;

        /// <summary>
        /// Empty complaint: no customer, type NONE and zero strikes.
        /// </summary>
        public CustomerComplaint()
        {
            customer = null;
            complaintType = ComplaintType.NONE;
            complaint = new LocString();
            strikes = 0;
        }
        public CustomerComplaint(CustomerData customer, ComplaintType complaintType, LocString complaint, int strikes)
        {
            this.customer = customer;
            this.complaintType = complaintType;
            this.complaint = complaint;
            this.strikes = strikes;
        }


        /// <summary>
        /// Later enum members count as worse; an equal type is not worse.
        /// </summary>
        public bool Get_IsComplaintWorse(ComplaintType otherComplaintType)
        {
            return Convert.ToInt32(otherComplaintType) > Convert.ToInt32(complaintType);
        }
        /// <summary>
        /// With additiveStrikes, strikes are summed even when the complaint is not replaced, so 2
        /// strikes plus 1 gives 3 either way. Without it, strikes change only on replacement,
        /// taking the new value.
        /// </summary>
        public bool Do_CheckReplace(ComplaintType otherComplaintType, LocString otherComplaint, int otherStrikes, bool additiveStrikes = false)
        {
            if (additiveStrikes)
            {
                this.strikes += otherStrikes;
            }

            if (!Get_IsComplaintWorse(otherComplaintType))
            {
                return false;
            }

            complaintType = otherComplaintType;
            complaint = otherComplaint;
            if (!additiveStrikes)
            {
                strikes = otherStrikes;
            }

            return true;
        }
    }
}
