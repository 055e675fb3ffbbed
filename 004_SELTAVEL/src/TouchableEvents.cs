/*
 * Fans touch input out to registered ITouchable listeners. Each of the four On methods first
 * notifies the optional visual-feedback Touchable. If the hijack keeper then reports a hijack, the
 * event goes only to the hijacking object and the method stops. Otherwise every listener in the
 * list receives the event in registration order.
 */
using System.Collections.Generic;
using MHUtils;
using UnityEngine;

namespace SELTAVEL
{
    public class TouchableEvents : MonoBehaviour
    {
        /// <summary>
        /// Created in Awake, so the On methods must not run before Awake, or this is still null.
        /// </summary>
        public HijackTokenKeeper<ITouchable> hijackTokenKeeper { get; private set; }
        [SerializeField] private Touchable visualFeedback;
        [SerializeField] private Touchable[] listeningFor;
        /// <summary>
        /// Initialized at its declaration so listeners can be added before Awake runs; Awake then
        /// appends the listeningFor entries assigned in the Inspector.
        /// </summary>
        private List<ITouchable> listeningList = new List<ITouchable>();

        private void Awake()
        {
            hijackTokenKeeper = new HijackTokenKeeper<ITouchable>();
            for (int i = 0; i < listeningFor.Length; i++)
            {
                Do_AddListeningForInterface(listeningFor[i]);
            }
        }

        public void Do_AddListeningForInterface(ITouchable touchable)
        {
            // The Contains check keeps each listener in the list at most once, so repeated adds
            // never make it receive an event twice.
            if (!listeningList.Contains(touchable))
            {
                listeningList.Add(touchable);
            }
        }

        public void Do_RemoveListeningForInterface(ITouchable touchable)
        {
            if (listeningList.Contains(touchable))
            {
                listeningList.Remove(touchable);
            }
        }
        
        public void OnStartTouch(Vector3 worldPosition)
        {
            // Feedback runs before the hijack check, so the pressed visual still shows while input
            // is hijacked.
            visualFeedback?.Input_OnStartTouch(worldPosition);
            if (hijackTokenKeeper.Get_IsHijacked())
            {
                hijackTokenKeeper.Get_Hijack()?.Input_OnStartTouch(worldPosition);
                return;
            }
            for (int i = 0; i < listeningList.Count; i++)
            {
                listeningList[i].Input_OnStartTouch(worldPosition);
            }
        }

        public void OnHolding()
        {
            visualFeedback?.Input_OnHolding();
            if (hijackTokenKeeper.Get_IsHijacked())
            {
                hijackTokenKeeper.Get_Hijack()?.Input_OnHolding();
                return; 
            }
            for (int i = 0; i < listeningList.Count; i++)
            {
                listeningList[i].Input_OnHolding();
            }
        }
        
        public void OnEndTouch()
        {
            visualFeedback?.Input_OnEndTouch();
            if (hijackTokenKeeper.Get_IsHijacked())
            {
                hijackTokenKeeper.Get_Hijack()?.Input_OnEndTouch();
                return;
            }
            for (int i = 0; i < listeningList.Count; i++)
            {
                listeningList[i].Input_OnEndTouch();
            }
        }

        public void OnPressed()
        {
            visualFeedback?.Input_OnPressed();
            if (hijackTokenKeeper.Get_IsHijacked())
            {
                hijackTokenKeeper.Get_Hijack()?.Input_OnPressed();
                return; 
            }
            for (int i = 0; i < listeningList.Count; i++)
            {
                listeningList[i].Input_OnPressed();
            }
        }
    }
}
