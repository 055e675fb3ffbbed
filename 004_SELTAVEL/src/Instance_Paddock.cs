/*
 * A building with a fence and an outside horse area. Colour queries and changes go to the fence,
 * horse capacity and reservations go to the area, and pressing it opens the paddock window.
 */
using UnityEngine;

namespace SELTAVEL {
public class Instance_Paddock : Instance_Building {
	[Header ("Paddock")]
	[SerializeField] private Fence fence;
	[SerializeField] private HorseArea_Outside horseArea;

	protected override void OnEnable () {
		base.OnEnable ();
		// The area receives minute steps only while the paddock is enabled; the listener is
		// removed again on disable.
		TimeManager.onNewMinuteStep.AddListener (horseArea.On_MinuteStep);
	}

	protected override void OnDisable () {
		base.OnDisable ();
		TimeManager.onNewMinuteStep.RemoveListener (horseArea.On_MinuteStep);
	}

	public override bool Do_ReadData (SaveFileData saveData) {
		// The fence is set up before the base reads the saved data.
		fence.Do_SetFence ();
		return base.Do_ReadData (saveData);
	}

	public override bool Get_Color (out Color color) {
		color = fence.Get_MaterialColor ();
		return true;
	}

	public override bool Get_DefaultColor (out Color color) {
		color = fence.Get_DefaultColor ();
		return true;
	}

	public override bool Get_CanBeColored () {
		return fence.Get_CanBeColored ();
	}

	public bool Get_HasRoom () {
		return horseArea.Get_HasRoom ();
	}
	public int Get_MaxHorseCount () {
		return horseArea.Get_MaxHorseCount ();
	}
	public int Get_HorseCount () {
		return horseArea.Get_HorseCount ();
	}
	public bool Get_CanReserveSpot () {
		return horseArea.Get_CanReserveSpot ();
	}

	public override void Do_SetColor (Color color) {
		// The base colour handling runs first, then the fence material takes the same colour.
		base.Do_SetColor (color);
		fence.Do_SetMaterialColor (color);
	}

	public bool Do_ReserveSpot (Instance_Horse horse) {
		return horseArea.Do_ReserveSlot (horse);
	}

	public override void On_StartOfDay (int day) {
		base.On_StartOfDay (day);
		horseArea.On_StartOfDay (day);
	}

	protected override void on_ObjectPressed () {
		WindowManager.Instance.Do_AddWindow<Window_Paddock> (false).Do_SetWindow (this);
	}
}
}
