/*
 * Pressing a shed runs the base handling, then opens the shed window.
 */
using UnityEngine;

namespace SELTAVEL {
public class Instance_Shed : Instance_Building {
	protected override void on_ObjectPressed () {
		base.on_ObjectPressed ();
		WindowManager.Instance.Do_AddWindow<Window_Shed> (false).Do_SetWindow (this);
	}
}
}
