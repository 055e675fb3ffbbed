/*
 * A stable whose boxes each hold at most one horse. A saved array keeps one horse ID per box
 * index, and on load the horses are instantiated into their boxes. A box counts as occupied when
 * Get_HasRoom is false. The money bag shows the summed unclaimed rent of the stabled horses;
 * claiming it clears each horse's rent and refreshes the bag.
 */
using System;
using UnityEngine;

namespace SELTAVEL {
public class Instance_Stable : Instance_Building {
	private SavableArray_Int stabledHorses = new ("stabled_horses");
	/// <summary>
	/// Saved daily rent per box, 25 until changed.
	/// </summary>
	private SavableInt boxDailyRent = new ("box_daily_rent", 25);
	public int BoxDailyRent => boxDailyRent.value;

	[Header ("Stable")]
	[SerializeField] private HorseArea_Stable[] horseAreas;
	[SerializeField] private Vector3Int rentColorRanges;
	public Vector3Int RentColorRanges => rentColorRanges;
	[SerializeField] private MoneyBag moneyBag;

	protected virtual void Awake () {
		// Claiming the bag calls on_ClaimRent.
		moneyBag.Do_Subscribe (null, on_ClaimRent);
	}

	public override bool Do_ReadData (SaveFileData saveData) {
        // Gives every box index an entry before the base read; horses are instantiated afterwards
        // from whatever IDs the array then holds.
        stabledHorses.value = new int[horseAreas.Length];
        base.Do_ReadData (saveData);
        do_InstantiateHorses ();
        Do_ShowUnclaimedMoney ();
        // Returns true whatever the base read returned.
        return true;
	}

	public override bool Do_WriteData (out SaveFileData saveData) {
		return base.Do_WriteData (out saveData);
	}

	public int Get_MaxHorseCount () {
		return horseAreas.Length;
	}

	/// <summary>
	/// Counts occupied boxes; Get_MaxHorseCount is simply the box count.
	/// </summary>
	public int Get_HorseCount () {
		int count = 0;
		for (int i=0; i<horseAreas.Length; i++) {
			if (horseAreas[i].Get_HasRoom () == false)
				count += 1;
		}
		return count;
	}

	public bool Get_Horse (ID id, out Instance_Horse horse) {
		// A null ID returns false at once; otherwise only occupied boxes are compared.
		if (id.Get_IsNull ()) {
			horse = null;
			return false;
		}
		for (int i=0; i<horseAreas.Length; i++) {
			if (horseAreas[i].Get_HasRoom () == false) {
				if (horseAreas[i].Get_Horse ().Get_ID ().Equals (id)) {
					horse = horseAreas[i].Get_Horse ();
					return true;
				}
			}
		}
		horse = null;
		return false;
	}

	public int Get_UnclaimedMoney () {
		int unclaimed = 0;
		HorseData_Stabled horseData;
		foreach (HorseArea_Stable stable in horseAreas) {
			if (stable.Get_HasRoom () == false) {
				// Occupied boxes are expected to hold stabled horse data; the cast fails
				// otherwise.
				horseData = (HorseData_Stabled)stable.Get_Horse ().Get_HorseData ();
				unclaimed += horseData.UnclaimedRent;
			}
		}
		return unclaimed;
	}

	/// <summary>
	/// The money bag shows the boarders' rent that waits to be claimed.
	/// </summary>
	public void Do_ShowUnclaimedMoney () {
		moneyBag.Do_SetMoneyBag (Get_UnclaimedMoney ());
	}

	public void Do_BringHorsesIn () {
		for (int i=0; i<horseAreas.Length; i++) {
			if (horseAreas[i].Get_HasRoom () == false) {
				horseAreas[i].Get_Horse ().Do_BringInside ();
			}
		}
	}

	public void Do_SetDailyRent (int dailyRent) {
		this.boxDailyRent.value = dailyRent;
	}

	public override void Do_SelfDestruct () {
		// Every saved horse ID is destroyed through the horse manager before the building itself
		// goes.
		stabledHorses.Do_IterateIDs (id => {
			HorseManager.Instance.Do_DestroyHorseInstance (id);
		});
		base.Do_SelfDestruct ();
	}

    public void On_HorseWasPlaced (ID horseID, HorseArea_Stable area) {
        // Boxes are matched by reference; a box that is not in this stable logs an error and
        // yields -1.
        int areaIndex = get_StableAreaIndex (area);
        stabledHorses.Do_SetIDValue (areaIndex, horseID);
    }

	public void On_HorseWasRemoved (ID horseID) {
        int areaIndex;
        if (get_StableAreaIndex (horseID, out areaIndex)) {
			stabledHorses.Do_SetIDValue (areaIndex, ID.Null);
			// The box still holds the horse here; its unclaimed rent leaves with it, so the bag
			// shows only what can be claimed.
			moneyBag.Do_SetMoneyBag (Get_UnclaimedMoney () - ((HorseData_Stabled)horseAreas[areaIndex].Get_Horse ().Get_HorseData ()).UnclaimedRent);
		}
    }

	public override void On_StartOfDay (int day) {
		base.On_StartOfDay (day);
		foreach (HorseArea_Stable stable in horseAreas) {
			stable.On_StartOfDay (day);
		}
	}

    private int get_StableAreaIndex (HorseArea_Stable area) {
        for (int i = 0; i < horseAreas.Length; i++) {
            if (horseAreas[i] == area)
                return i;
        }
        Debug.LogError (area);
        return -1;
    }

    private bool get_StableAreaIndex (ID horseID, out int areaIndex) {
        for (int i=0; i<horseAreas.Length; i++) {
            if (horseAreas[i].Get_HorseID ().Equals (horseID)) {
                areaIndex = i;
                return true;
            }
        }
        areaIndex = -1;
        return false;
    }

    private void do_InstantiateHorses () {
		int currentDay = TimeManager.Instance.CurrentDay;
        for (int i=0; i<horseAreas.Length; i++) {
            ID horseID = stabledHorses.Get_IDValue (i);
            // Empty boxes still get the start-of-day call with the current day, like filled ones.
            if (horseID.Get_IsNull ()) {
                horseAreas[i].On_StartOfDay (currentDay);
                continue;
            }
            // A horse that cannot be instantiated has its ID cleared, which leaves the box empty
            // in the saved data.
            if (HorseManager.Instance.Do_InstantiateHorse (horseID, horseAreas[i], out Instance_Horse horse) == false)
                stabledHorses.Do_SetIDValue (i, ID.Null);
			horseAreas[i].On_StartOfDay (currentDay);
        }
    }

	private void on_ClaimRent () {
		// Only occupied boxes have rent to claim; the bag is refreshed afterwards.
		foreach (HorseArea_Stable stable in horseAreas) {
			if (stable.Get_HasRoom () == false)
				stable.Get_Horse ().Get_HorseData ().Do_ClaimRent ();
		}
		Do_ShowUnclaimedMoney ();
	}

	protected override void on_ObjectPressed () {
		WindowManager.Instance.Do_AddWindow<Window_Stable> (false).Do_SetWindow (this);
	}
}
}
