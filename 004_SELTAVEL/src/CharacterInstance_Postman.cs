/*
 * Drives a postman visit through phases: spawn, walk to a mailbox, deliver and pause, walk to the
 * exit and despawn. Mail from Do_AddMailToDeliver is handed over at the mailbox and again on
 * leaving, so letters added while delivering still arrive. If the walk to a mailbox fails, the
 * postman waits with a red mark and gives up two hours later with a warning notification. Pressing
 * the postman shows a dialogue that depends on the phase, and on_DialogueFinished resumes the step
 * that matches the phase.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace SELTAVEL
{
    public class CharacterInstance_Postman : CharacterInstance_Human
    {
        /// <summary>
        /// The phase decides which dialogue a press shows, whether new mail is accepted and what
        /// on_DialogueFinished resumes.
        /// </summary>
        private enum Phase
        {
            NONE = 0,
            Spawning = 1,
            WalkingToMailbox = 2,
            Delivering = 3,
            WalkingToExit = 4,
            Despawning = 5,
            CantFindMailbox = 6,
        }

        /// <summary>
        /// Name of the saved flag that marks the first-meeting dialogue as shown.
        /// </summary>
        private const string hetMetPostmanFlag = "hasmetpostman";

        private Phase currentPhase;
        private TimedActionToken timedAction;
        private List<Letter> mailToDeliver = new List<Letter>();

        public bool Get_IsLeaving()
        {
            // These three phases count as leaving, so Do_AddMailToDeliver rejects mail from then
            // on.
            return currentPhase == Phase.WalkingToExit || currentPhase == Phase.Despawning || currentPhase == Phase.CantFindMailbox;
        }

        public bool Do_AddMailToDeliver(IEnumerable<Letter> mailToDeliver)
        {
            if (Get_IsLeaving())
            {
                return false;
            }

            this.mailToDeliver.AddRange(mailToDeliver);
            return true;
        }

        public override void Do_StartBehaviour()
        {
            currentPhase = Phase.Spawning;
            Do_Spawn(false, do_WalkToMailbox);
        }

        private Dialogue get_Dialogue()
        {
            Dialogue dialogueToShow;
            if(currentPhase == Phase.CantFindMailbox)
            {
                dialogueToShow = new Dialogue(new LocString("Localization_Events", "[MAIL_ERROR]"));
                return dialogueToShow;
            }

            // The first-meeting dialogue replaces the phase dialogue once and sets the flag, but
            // the missing-mailbox message takes priority over it.
            if (!MHUtils.Singleton<LogicManager>.Instance.Get_SavedFlag(hetMetPostmanFlag))
            {
                // show first meeting dialogue
                dialogueToShow = new Dialogue(new LocString("Localization_Events", "[MAIL_MEET]", CharacterIdentity.CharacterName));
                MHUtils.Singleton<LogicManager>.Instance.Do_SaveFlag(hetMetPostmanFlag);
                return dialogueToShow;
            }

            switch (currentPhase)
            {
                case Phase.WalkingToMailbox:
                case Phase.Delivering:
                    dialogueToShow = new Dialogue(new LocString("Localization_Events", "[MAIL_TODELIVER]"));
                    break;
                case Phase.WalkingToExit:
                    dialogueToShow = new Dialogue(new LocString("Localization_Events", "[MAIL_DELIVERED]"));
                    break;
                default:
                    dialogueToShow = new Dialogue(new LocString("Localization", "[ERROR]"));
                    Debug.LogError(currentPhase);
                    break;
            }

            return dialogueToShow;
        }

        private void do_WalkToMailbox()
        {
            currentPhase = Phase.WalkingToMailbox;
            IEnumerable<Instance_Mailbox> mailboxes = MHUtils.Singleton<BuildingManager>.Instance.Get_Buildings<Instance_Mailbox>();


            // Any of the mailboxes is a valid target; if the walk fails, on_CantFindMailbox runs.
            do_WalkToBuilding(do_DeliverMail, on_CantFindMailbox, mailboxes.ToArray());
        }

        private void do_DeliverMail(Instance_Building building)
        {
            // Mail is delivered on arrival. The phase then becomes Delivering, and a pause of 2
            // run as a behaviour routine leads to do_WalkToExit.
            do_Deliver();

            currentPhase = Phase.Delivering;
            CharacterModel.Do_Turn(building.Movement.Get_MiddlePoint().position);
            IEnumerator action = MHUtils.Singleton<TimeManager>.Instance.Routine_InvokeAction(2, do_WalkToExit);

            CharacterModel.Do_PlayRoutine(CharacterModel.RoutineType.Behaviour, action);
        }

        private void do_WalkToExit()
        {
            // Delivers mail added after arrival; with an empty list, do_Deliver returns at once.
            do_Deliver();
            do_Leave();
        }

        private void on_CantFindMailbox()
        {
            currentPhase = Phase.CantFindMailbox;

            CharacterModel.Do_SetExclemationState(ExclemationState.Red);

            // The deadline is two hours ahead at the same minute step, so hour 14 step 3 gives
            // hour 16 step 3.
            GameTime time = new GameTime(MHUtils.Singleton<TimeManager>.Instance.CurrentTime.Hour + 2, MHUtils.Singleton<TimeManager>.Instance.CurrentTime.MinuteStep);
            timedAction = MHUtils.Singleton<TimeManager>.Instance.timedActionKeeper.Get_TimedAction(time, () =>
            {
                CharacterModel.Do_SetExclemationState(ExclemationState.NONE);
                currentPhase = Phase.WalkingToExit;
                Do_Despawn(() => currentPhase = Phase.Despawning);
                MHUtils.Singleton<NotificationManager>.Instance.Do_AddNotification(new Notification(MHUtils.Singleton<TimeManager>.Instance.CurrentDay, NotificationType.Warning, new LocString("Localization_Events", "[MAIL_ERROR_NOTIFICATION]")));
            });
        }

        private void do_Leave()
        {
            CharacterModel.Do_SetExclemationState(ExclemationState.NONE);
            currentPhase = Phase.WalkingToExit;
            Do_Despawn(() => currentPhase = Phase.Despawning);
        }

        private void do_Deliver()
        {
            if(mailToDeliver.Count == 0)
            {
                return;
            }

            // Hands over the whole list and clears it so no letter is delivered twice, then
            // refreshes the buildings' unread-mail state.
            MHUtils.Singleton<ScheduleManager_Mail>.Instance.Do_DeliverMail(mailToDeliver);
            mailToDeliver.Clear();
            MHUtils.Singleton<BuildingManager>.Instance.Do_CheckUnreadMail();
        }

        public override void On_Pressed()
        {
            // A press during spawning or despawning does nothing.
            if (currentPhase == Phase.Spawning || currentPhase == Phase.Despawning)
            {
                return;
            }

            if(currentPhase == Phase.CantFindMailbox)
            {
                // Pressing a stranded postman cancels the timed give-up; after the dialogue it
                // delivers and leaves without the notification.
                timedAction.Do_Cancel();
            }

            dialogue = get_Dialogue();
            base.On_Pressed();
        }

        protected override void on_DialogueFinished()
        {
            switch(currentPhase)
            {
                // WalkingToMailbox restarts the walk, while Delivering and WalkingToExit both
                // continue with do_WalkToExit.
                case Phase.WalkingToMailbox:
                    do_WalkToMailbox();
                    break;
                case Phase.Delivering:
                case Phase.WalkingToExit:
                    do_WalkToExit();
                    break;
                case Phase.CantFindMailbox:
                    do_Deliver();
                    do_Leave();
                    break;
                default:
                    Debug.LogError(currentPhase);
                    break;
            }
        }
    }
}
