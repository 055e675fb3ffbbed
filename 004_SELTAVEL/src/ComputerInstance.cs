using UnityEngine;

namespace SELTAVEL
{
    /// <summary>
    /// The computer in the player's house: pressing it opens the computer window on its desktop.
    /// </summary>
    public class ComputerInstance : MonoBehaviour, ITouchable
    {
        [SerializeField] private TouchableEvents[] touchableEvents;

        private void Start()
        {
            for (int i = 0; i < touchableEvents.Length; i++)
            {
                touchableEvents[i].Do_AddListeningForInterface(this);
            }
        }

        public void Input_OnStartTouch(Vector3 worldPosition) { }
        public void Input_OnHolding() { }
        public void Input_OnEndTouch() { }

        public void Input_OnPressed()
        {
            // NONE matches no program, so only the desktop shows.
            Window_Computer.Do_OpenComputer(ComputerProgram.NONE);
        }
    }
}
