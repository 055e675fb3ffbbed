/*
 * Opens the cheat window through WindowManager whenever the attached grid object input reports a
 * hold, a single press or a double press.
 */
using UnityEngine;
using MHUtils;

namespace SELTAVEL
{
    public class Env_CheatTree : MonoBehaviour
    {
        [SerializeField]
        private GridObjectInput input;

        private void Start()
        {
            input.onHold.AddListener(do_OpenWindow);
            input.onPressed.AddListener(do_OpenWindow);
            input.onDoublePressed.AddListener(do_OpenWindow);
        }

        private void do_OpenWindow()
        {
            WindowManager.Instance.Do_AddWindow<Window_Cheat>();
        }
    }
}
