using MHUtils;
using System.Collections.Generic;
using System.Linq;

namespace SELTAVEL
{
    /// <summary>
    /// Schedules postman visits that carry letters, and keeps delivered letters in the save file.
    /// </summary>
    public class ScheduleManager_Mail : ScheduleManager<ScheduleManager_Mail, ScheduleData_Mail>, IStartOfDay, IEndOfDay
    {
        // -KeyPoint- Service data
        private List<Letter> deliveredMail = new List<Letter>();


        // -KeyPoint- Variables
        private CharacterInstance_Postman postman;



        // -KeyPoint- Implementation: ReadWriteSaveData
        public override void Do_ReadData(SaveFile saveFile)
        {
            base.Do_ReadData(saveFile);
            deliveredMail = ReadWriteUtility.Do_ReadData<Letter>(Letter.dataKey, saveFile).ToList();
        }

        public override void Do_WriteData(SaveFile saveFile)
        {
            base.Do_WriteData(saveFile);
            ReadWriteUtility.Do_WriteData(deliveredMail, saveFile);
        }

        public override string Get_DataKey()
        {
            return "service_mail";
        }



        // -KeyPoint- Methods
        public IEnumerable<Letter> Get_DeliveredMail()
        {
            // Copy to avoid modification during iteration
            return deliveredMail.ToArray();
        }

        public bool Get_HasUnreadMail()
        {
            foreach (Letter letter in deliveredMail)
            {
                if (letter.Status == LetterStatus.Delivered)
                {
                    return true;
                }
            }

            return false;
        }

        public void Do_ScheduleVisit(Letter letter)
        {
            // Create and add the service data
            ScheduleData_Mail scheduleData = new ScheduleData_Mail(letter);

            // Visit today
            if (letter.DeliveredDay == TimeManager.Instance.CurrentDay)
            {
                Do_VisitToday(scheduleData);
            }

            // Schedule for later
            else
            {
                Do_ScheduleVisit(scheduleData);
            }
        }

        public void Do_DeliverMail(IEnumerable<Letter> mail)
        {
            // Mark them as delivered
            foreach (Letter letter in mail)
            {
                letter.Do_Deliver();
            }

            // Add to delivered mail
            deliveredMail.AddRange(mail);
        }

        public void Do_DeleteLetter(Letter letter)
        {
            this.deliveredMail.Remove(letter);
        }

        public void Do_CleanUpMail()
        {
            int currentDay = TimeManager.Instance.CurrentDay;

            for (int i = 0; i < deliveredMail.Count; i++)
            {
                // Only Read letters are removed. The index steps back after each removal, so the
                // next element is not skipped.
                if (deliveredMail[i].Status != LetterStatus.NONE && deliveredMail[i].Status != LetterStatus.Delivered)
                {
                    deliveredMail.RemoveAt(i);
                    i -= 1;
                }
            }
        }



        // -KeyPoint- Implementation: ScheduleManager
        public override void On_EndOfDay(int day)
        {
            base.On_EndOfDay(day);

            // Forget about the postman
            postman = null;
        }

        /// <summary>
        /// Postman visits at a random time between 10 and 12
        /// </summary>
        protected override GameTime get_PreferredVisitTime()
        {
            return GameTime.Random(10, 12);
        }

        /// <summary>
        /// Postman visits no later than 12:00
        /// </summary>
        protected override GameTime get_LatestVisitTime()
        {
            return new GameTime(12, 0);
        }

        protected override void do_Visit(ScheduleData_Mail serviceData)
        {
            // If the postman is not inside, or is about to leave, create a new one
            if (postman == null || postman.Get_IsLeaving())
            {
                postman = CharacterManager.Instance.Get_Character<CharacterInstance_Postman>(CharacterIdentity.Postman, (postman) =>
                {
                    // Only when spawned, start the behaviour
                    postman.Do_StartBehaviour();
                });
            }

            // Deliver the mail to the postman
            postman.Do_AddMailToDeliver(serviceData.Get_Letters());
        }
    }
}
