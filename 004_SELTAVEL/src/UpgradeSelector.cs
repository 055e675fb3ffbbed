/*
 * Runs a mode for picking one building. Starting it pauses time, turns off character colliders and
 * sends the input of every tracked grid object to this selector, while the grid marks allowed
 * buildings green and other buildings red. A click is checked, and a valid building goes to the
 * select callback; cancelling calls the cancel callback instead. Either way out returns every
 * token taken at the start and hides the grid.
 */
using NaughtyAttributes;
using System;
using System.Collections.Generic;
using UnityEngine;
using MHUtils;


namespace SELTAVEL
{
	public class UpgradeSelector : SpecialUI<UpgradeSelector>
	{
		[SerializeField]
		private MH_Button		cancelButton;

		/// <summary>
		/// Holds one entry per hijacked grid object, so each token group can be returned when the
		/// selector stops.
		/// </summary>
		private List<HijackObject>			hijackObjects = new List<HijackObject>();
		private Action<Instance_Building>	onSelect;
		private Action						onCancel;
		private string[]					selectableTypeIDs;

		private ActionTokenGroup	disableCharacterCollidersToken = new ActionTokenGroup();
		private ActionToken			stopTimeToken;


		/// <summary>
		// UNITY METHODS
		/// </summary>
		protected override void		Awake()
		{
			base.Awake();

			cancelButton.onButtonPressed.AddListener(on_CancelButton);

			// Starts hidden; do_StartSelector activates it.
			gameObject.SetActive(false);
		}

		public void		Do_StartSelector(Action<Instance_Building> onSelect, Action onCancel, params string[] selectableTypeIDs)
		{
			this.onSelect = onSelect;
			this.onCancel = onCancel;
			this.selectableTypeIDs = selectableTypeIDs;

			// do start selector
			do_StartSelector();
		}

		public override void	Do_CloseUI()
		{
			// Closing from outside counts as a cancel, so the cancel callback runs and all tokens
			// are returned.
			on_CancelButton();
		}
		private bool			get_IsSelectable(string typeID)
		{
			// Uses an exact string match against the allowed IDs; an empty list makes every type
			// unselectable.
			foreach (var item in selectableTypeIDs)
			{
				if (typeID == item)
				{
					return true;
				}
			}

			return false;
		}

		private void do_StartSelector()
		{
			gameObject.SetActive(true);

			// disable character collider
			CharacterModel.Do_DisableColliders(ref disableCharacterCollidersToken);

			// stop time
			Singleton<TimeManager>.Instance.pauseTokenKeeper.Do_RefreshToken(ref stopTimeToken);

			// go through grid objects
			var	selectableAreas = new List<GridArea>();
			var unselectableAreas = new List<GridArea>();

			int goCount = TrackInstances<GridObject>.Get_InstanceCount();
			for (int i = 0; i < goCount; i++)
			{
				// gridObject is declared inside the loop, so each hijack callback below captures
				// its own object and reports the one clicked.
				GridObject	gridObject = TrackInstances<GridObject>.Get_Instance(i);
				GridArea	gridArea = gridObject.Movement.Get_GridArea();

				// hijack input
				var hijackObject = new HijackObject(() => on_GridObjectSelected(gridObject));
				hijackObjects.Add(hijackObject);

				gridObject.Do_HijackInput(hijackObject.tokenGroup);

				// add to list
				var inst_building = gridObject as Instance_Building;
				if (inst_building != null)
				{
					// Only a building whose BuildTimeLeft is exactly -1 and whose type is allowed
					// gets a green square. Grid objects that are not buildings are still hijacked
					// but get no square.
					if (inst_building.BuildTimeLeft == -1 && get_IsSelectable(inst_building.TypeID))
					{
						selectableAreas.Add(gridArea);
					}
					else
					{
						unselectableAreas.Add(gridArea);
					}
				}
			}

			// update grids
			Singleton<GridManager>.Instance.Do_ShowGrid();

			// update squares
			Singleton<GridManager>.Instance.Do_ShowGridSquares(GridSquare.SquareState.Green, selectableAreas.ToArray());
			Singleton<GridManager>.Instance.Do_ShowGridSquares(GridSquare.SquareState.Red, unselectableAreas.ToArray());
		}
		private void do_StopSelector()
		{
			gameObject.SetActive(false);

			// return tokens
			disableCharacterCollidersToken.Do_Return();
			ActionToken.Do_Return(ref stopTimeToken);

			// hide grid
			Singleton<GridManager>.Instance.Do_HideGrid();

			// go through and clear hijack objects
			for (int i = 0; i < hijackObjects.Count; i++)
			{
				hijackObjects[i].tokenGroup.Do_Return();
			}
			// The list is cleared so a later start does not return the same token groups a second
			// time.
			hijackObjects.Clear();
		}

		private void	on_CancelButton()
		{
			this.onCancel?.Invoke();

			do_StopSelector();
		}

		/// <summary>
		/// This checks both the type and BuildTimeLeft. A red, unfinished building of an allowed
		/// type cannot be picked.
		/// </summary>
		private void on_GridObjectSelected(GridObject gridObject)
		{
			// check if valid
			var inst_building = gridObject as Instance_Building;
			if (inst_building == null)
			{
				if (gridObject is OvergrownGrass)
				{
					Window_Popup.Show(new LocString("Localization_SpecialUI", "[SUI_UPGRADE_ERROR_GRASS]"), false);
				}
				else
				{
					Window_Popup.Show(new LocString("Localization_SpecialUI", "[SUI_UPGRADE_ERROR_TYPE]"), false);
				}
				// An invalid pick shows a popup and leaves the selector open for another try.
				return;
			}
			
			if (inst_building.BuildTimeLeft != -1 || !get_IsSelectable(inst_building.TypeID))
			{
				Window_Popup.Show(new LocString("Localization_SpecialUI", "[SUI_UPGRADE_ERROR_TYPE]"), false);
				return;
			}

			// The callback runs before the selector stops, so time is still paused and input still
			// hijacked while it runs.
			this.onSelect?.Invoke(inst_building);

			do_StopSelector();
		}
	}
}
