/*
 * Queues analytics events in a saved file and uploads them in batches as JSON. Every added event
 * is saved immediately. Each active scene change restarts a loop that posts the pending queue
 * every 60 seconds when it is not empty. A successful post removes just the events it sent, saves
 * again, and stops the loop once the queue is empty, so the loop resumes at the next scene change.
 */
using MHUtils;
using MHUtils.MHE;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

namespace CustomNamespace
{
    public static class EventStack
    {
        // Settings

        private const string fileName = "eventstack";

        // Variables

        private static SavedEvents events = new SavedEvents();
        private static Coroutine behaviourRoutine;

        private static string HeaderApiKeyValue = "YOUR_API_KEY";

        // Setups

        static EventStack()
        {
            // Restores events left from earlier runs, so unsent ones are posted once the loop
            // starts.
            MHUtils.SaveManager.Do_Load(fileName, ref events);
            SceneManager.activeSceneChanged += on_SceneChange;
        }

        // Commands

        public static void Set_APIKeyValue(string value) => HeaderApiKeyValue = value;
        
        /// <summary>
        /// Saving on each add keeps the queue persisted if the app exits before the next upload.
        /// </summary>
        public static void Do_AddEvent(MHEvent mhEvent)
        {
            events.savedEvents.Add(mhEvent);
            do_Save();
        }
            

        public static void Do_AddEvent(string type, string description, IEnumerable<EventValue> values) => Do_AddEvent(new MHEvent()
        {
            Type = type,
            Description = description,
            Values = values
        });
        

        // Helpers

        private static void do_Save() => MHUtils.SaveManager.Do_Save(fileName, events);
        private static void do_SendEvents() => Coroutines.PlayCoroutine(routine_Post());

        // Event Methods

        private static void on_SceneChange(Scene arg0, Scene arg1)
        {
            // Stopping the previous loop first keeps only one loop running.
            Coroutines.StopCoroutine(behaviourRoutine);
            behaviourRoutine = Coroutines.PlayCoroutine(routine_Behaviour());
        }

        // Coroutines

        private static IEnumerator routine_Behaviour()
        {
            WaitForSeconds waitGap = new WaitForSeconds(60);

            while (true)
            {
                // The 60 second wait is only to give enough of a delay to allow for more events to pile up from
                // the player not quitting out of a scene.
                yield return waitGap;

                if (events.savedEvents.Count == 0)
                    continue;

                do_SendEvents();
            }
        }

        private static IEnumerator routine_Post()
        { 
            // Sends a snapshot, so events added during the request stay queued and are not removed
            // below.
            MHEvent[] eventsToSend = events.savedEvents.ToArray();

            WWWForm form = new WWWForm();
            form.AddField("events", Newtonsoft.Json.JsonConvert.SerializeObject(eventsToSend));

            using (UnityWebRequest request = UnityWebRequest.Post("https://events.analytics.example/event", form))
            {
                request.SetRequestHeader("Accept", "application/json");
                request.SetRequestHeader("X-API-KEY", HeaderApiKeyValue);
                yield return request.SendWebRequest();

                // Connection has problems or the server sent a bad response
                if (request.result == UnityWebRequest.Result.ConnectionError || 
                    request.result == UnityWebRequest.Result.ProtocolError || 
                    request.result == UnityWebRequest.Result.DataProcessingError ||
                    request.result != UnityWebRequest.Result.Success)
                {
                    // On any result other than Success the queue is left as it is and posted again
                    // on the next cycle.
                    yield break;
                }
                else
                {
                    // At this point we have received the server's data and we can check for every event 

                    for (int i = 0; i < eventsToSend.Length; i++)
                    {
                        // Removes only the events that were sent, so any queued in the meantime
                        // remain for the next batch.
                        if (events.savedEvents.Contains(eventsToSend[i]))
                            events.savedEvents.Remove(eventsToSend[i]);
                    }

                    // Save the events again. 
                    do_Save();
                    if (events.savedEvents.Count == 0)
                    {
                        // With nothing left, the loop ends, and later events wait for the next
                        // scene change.
                        Coroutines.StopCoroutine(behaviourRoutine);
                    }
                }
            }
        }

    }
}
