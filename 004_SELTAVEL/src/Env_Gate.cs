/*
 * Shows the company name on the gate's text labels; when the gate is pressed, it opens the gate
 * window for itself and points the camera at it.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;

namespace SELTAVEL
{
    public class Env_Gate : MonoBehaviour, ITouchable
    {
        [SerializeField]
        private ColliderObject colliderObject;
        [SerializeField]
        private TouchableEvents touchableEvents;
        [SerializeField]
        private TextMeshPro[] nameText;

        private void Awake()
        {
            // Registers this object with touchableEvents so its Input_ callbacks receive touch
            // input.
            touchableEvents.Do_AddListeningForInterface(this);
        }

        public void Do_SetGate()
        {
            Do_SetText(MHUtils.Singleton<GameManagerBase>.Instance.Get_CompanyName());
        }

        public void Do_SetText(string text)
        {
            // Every label in nameText gets the same text; with an empty array nothing changes.
            foreach (TextMeshPro nameText in nameText)
            {
                nameText.text = text;
            }
        }

        public void Input_OnPressed()
        {
            Window_Gate window = MHUtils.Singleton<WindowManager>.Instance.Do_AddWindow<Window_Gate>(false);
            window.Do_SetWindow(this);

            MHUtils.Singleton<CameraControls>.Instance.Do_TrackTransform(transform, 0.9f);
        }

        public void Input_OnHolding()
        {
            
        }

        public void Input_OnStartTouch(Vector3 worldPosition)
        {

        }

        public void Input_OnEndTouch()
        {

        }
    }
}
