/*
 * Popup that hides itself in Start and rewires its buttons on each Show: close always hides it,
 * while ok and no run actions supplied by the caller.
 */
using MHUtils;
using UnityEngine;
using UnityEngine.Events;

namespace SELTAVEL
{
    public class PortfolioPopup : MonoBehaviour
    {
        [SerializeField] private MH_Button closeButton;
        [SerializeField] private MH_Button okButton;
        [SerializeField] private MH_Button noButton;

        private void Start()
        {
            gameObject.SetActive(false);
        }

        public void Show(UnityAction ok)
        {
            // Clearing first stops repeated Show calls from stacking handlers; the ok button hides
            // the popup only if the given action does so.
            closeButton.onButtonPressed.RemoveAllListeners();
            closeButton.onButtonPressed.AddListener( () => {Hide();} );
            
            okButton.onButtonPressed.RemoveAllListeners();
            okButton.onButtonPressed.AddListener(ok);
            
            gameObject.SetActive(true);
        }

        public void Show(UnityAction ok, UnityAction no)
        {
            Show(ok);
            
            noButton.onButtonPressed.RemoveAllListeners();
            noButton.onButtonPressed.AddListener(no);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }
    }
}
