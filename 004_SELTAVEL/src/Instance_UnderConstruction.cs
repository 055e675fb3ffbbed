/*
 * A construction-site building, sized from the database entry of the building it will become once
 * its data is read. Pressing it shows a popup with the time left.
 */
using UnityEngine;

namespace SELTAVEL {
public class Instance_UnderConstruction : Instance_Building {
	public const string underConstructionKey = "underconstruction";
	[Header ("Instance_UnderConstruction")]
	[SerializeField] private RectTransform canvasRectT;
	[SerializeField] private BoxCollider collider;

	private void do_FixSize () {
		BuildingDataEntry dataEntry = BuildingDatabase.Get_Entry (buildTypeID.value);
		if (dataEntry == null)
			return;
		Vector2Int size = dataEntry.size;
		canvasRectT.sizeDelta = size;
		collider.size = new Vector3 (size.x, collider.size.y, size.y);
		// Rotation
		int gridRotation = Movement.Get_GridArea ().gridRotation;
		// Rotations 1 and 3 swap the grid footprint, e.g. 2 by 3 becomes 3 by 2; the canvas and
		// collider keep the unrotated size.
		if (gridRotation == 1 || gridRotation == 3) {
			size = new Vector2Int (dataEntry.size.y, dataEntry.size.x);
		}
		Movement.Do_SetSize (size);
	}

	protected override void on_ReadFinished () {
		base.on_ReadFinished ();
		do_FixSize ();
	}

	protected override void on_ObjectPressed () {
		// Zero time left reads as tomorrow; otherwise the shown number is one more, e.g. 2 shows
		// 3.
		LocString message = (buildTimeLeft.value == 0) ? new LocString ("Localization_Buildings", "[CONSTRUCTION_DURATION_TOMORROW]") : new LocString ("Localization_Buildings", "[CONSTRUCTION_DURATION_LONGER]", new string[] { (buildTimeLeft.value+1).ToString() });
		Window_Popup.Show (message, false);
	}
}
}
