/*
 * A loading window whose only own action is closing itself on Do_StopLoading.
 */
using MHUtils;
using UnityEngine;

namespace SELTAVEL
{
    public class Window_Menu_Login_Loading : Window
    {
        public void Do_StopLoading()
        {
            do_Close();
        }
    }
}
