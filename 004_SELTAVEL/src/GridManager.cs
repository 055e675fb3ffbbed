/*
 * Owns the buildable grid: a main area centered on the origin plus sub-grid planes that can be
 * bought and unlocked. Awake builds Grid from the main area alone. Do_ReadData restores the saved
 * unlocked indices, applies them to the planes and rebuilds Grid and the fence from every unlocked
 * area. Buying a sub-grid does the same and also reinitializes path finding. The class also
 * converts between world and grid coordinates through gridSquareParent, answers forbidden-area and
 * in-grid queries, and shows the grid overlay with pooled squares and a pulsing color.
 */
using MHUtils;
using NaughtyAttributes;
using System.Collections.Generic;
using UnityEngine;

namespace SELTAVEL
{
	public class GridManager : Singleton<GridManager>
	{
		private const string dataKey = "gridmanager";

		public const float tileSize = 1f;
		public const float halfTile = 0.5f;

		private readonly Color colorA = new Color(1f, 1f, 1f, 0.05f);
		private readonly Color colorB = new Color(1f, 1f, 1f, 0.20f);
		
		[SerializeField] private Vector2Int gridSize;
		[SerializeField] private Renderer gridRenderer;
		[SerializeField] private GridSquare gridSquarePrefab;
		[SerializeField] private Transform gridSquareParent;
		[SerializeField] private GridObjectMovement[] forbiddenAreas;
		
		[SerializeField] private GridSubPlane[] subGrids;
		[SerializeField] private Material subPlaneMaterial;

		public Grid Grid { get; private set; }
		public int UnlockedSubGrids => unlockedSubGrids.length;
		
		private List<GridSquare> gridSquares = new List<GridSquare>();
		/// <summary>
		/// Holds indices into subGrids, so reordering that array changes which planes load as
		/// unlocked.
		/// </summary>
		private SavableList_Int unlockedSubGrids = new SavableList_Int("unlocked_subgrids");
		
		private GridArea mainGridArea;

		protected override void Awake()
		{
			base.Awake();
			// Centers the main area: gridSize (10,7) gives position (-5,-4), covering x -5..4 and
			// y -4..2.
			mainGridArea = new GridArea(new Vector2Int(Mathf.FloorToInt(gridSize.x * -0.5f), Mathf.FloorToInt(gridSize.y * -0.5f)), gridSize);
			Grid = new Grid(mainGridArea);
			
			Do_HideGrid();
		}

		public Transform Get_ZeroPoint()
		{
			return gridSquareParent;
		}

		/// <summary>
		/// Sums the costs of unlocked sub-grids only; the main area adds nothing.
		/// </summary>
		public int Get_TotalValue()
		{
			int totalValue = 0;
			
			foreach (GridSubPlane subGrid in subGrids)
			{
				if(subGrid.isUnlocked) totalValue += subGrid.Cost;
			}
			
			return totalValue;
		}

		/// <summary>
		/// A point counts if it lies in the main area or in any unlocked sub-grid; locked planes
		/// are outside.
		/// </summary>
		public bool Get_IsPointWithinGrid(Vector2Int gridPoint)
		{
			if(mainGridArea.Get_IsPointWithinThisArea(gridPoint))
			{
				return true;
			}
			
			foreach (GridSubPlane subGrid in subGrids)
			{
				if(subGrid.isUnlocked)
				{
					if(subGrid.Get_GridArea().Get_IsPointWithinThisArea(gridPoint))
					{
						return true;
					}
				}
			}
			
			return false;
		}
		
		/// <summary>
		/// Uses the inclusive overlap test, so sharing even one cell with a forbidden area counts.
		/// </summary>
		public bool Get_IsAreaWithinForbiddenArea(GridArea gridArea)
		{
			for (int i = 0; i < forbiddenAreas.Length; i++)
			{
				if (forbiddenAreas[i].Get_GridArea().Get_DoesAreaOverlap(gridArea)) return true;
			}

			return false;
		}

		public Vector2Int Get_WorldPositionToGridPosition(Vector3 worldPosition)
		{
			return Get_LocalPositionToGridPosition(gridSquareParent.InverseTransformPoint(worldPosition));
		}

		/// <summary>
		/// Local z becomes grid y, floored per tile: local (-0.2, 0, 3.7) gives (-1, 3).
		/// </summary>
		public Vector2Int Get_LocalPositionToGridPosition(Vector3 localPosition)
		{
			return new Vector2Int(Mathf.FloorToInt(localPosition.x / tileSize),
				Mathf.FloorToInt(localPosition.z / tileSize));
		}

		/// <summary>
		/// Reverses the conversion above, giving the tile's lower corner, or its center when half a
		/// tile is added on x and z.
		/// </summary>
		public Vector3 Get_GridPositionToWorldPosition(Vector2Int gridPosition, bool middleOfTile)
		{
			Vector3 localCenter = new Vector3(gridPosition.x * tileSize, 0f, gridPosition.y * tileSize);
			if (middleOfTile)
			{
				localCenter.x += halfTile;
				localCenter.z += halfTile;
			}

			return gridSquareParent.TransformPoint(localCenter);
		}

		/// <summary>
		/// Creates a blocker when none is given. A reused blocker gets the forbidden areas appended
		/// to its area list again. Always returns true.
		/// </summary>
		public bool Get_ForbiddenAreas(ref GridAreaBlocker blocker)
		{
			if (blocker == null)
			{
				blocker = new GridAreaBlocker(Grid);
			}

			for (int i = 0; i < forbiddenAreas.Length; i++)
			{
				blocker.Do_BlockAreas(forbiddenAreas[i].Get_GridArea());
			}

			return true;
		}

		public void Do_ReadData(SaveFile saveFile)
		{
			// The saved indices must be read before do_SetSubGrids applies them and Grid is
			// rebuilt from the unlocked areas.
			ReadWriteUtility.Do_ReadData(dataKey, this, saveFile);
			do_SetSubGrids();
			
			IEnumerable<GridArea> gridAreasUnlocked = get_UnlockedGridAreas();
			
			Grid = new Grid(gridAreasUnlocked);
			Singleton<EnvironmentManager>.Instance.Do_RebuildFence(gridAreasUnlocked);
			Singleton<EnvironmentManager>.Instance.Do_CheckAreTreesInsideGrid();
		}

		public void Do_WriteData(SaveFile saveFile)
		{
			ReadWriteUtility.Do_WriteData(dataKey, this, saveFile);
		}

		[Button("Show", EButtonEnableMode.Always)]
		public void Do_ShowGrid()
		{
			gameObject.SetActive(true);
			// The animation runs until the object is deactivated, which Do_HideGrid does and which
			// stops its coroutines.
			StartCoroutine(routine_Animation());
		}

		[Button("Hide", EButtonEnableMode.Always)]
		public void Do_HideGrid()
		{
			Do_HideGridSquares();
			Recycler.Store(ref gridSquares);
			
			gameObject.SetActive(false);
		}

		/// <summary>
		/// Each area gets one pooled square, tracked in gridSquares so Do_HideGridSquares can hand
		/// it back to the Recycler.
		/// </summary>
		public void Do_ShowGridSquares(GridSquare.SquareState areaState, params GridArea[] gridAreas)
		{
			for (int i = 0; i < gridAreas.Length; i++)
			{
				GridSquare gridSquare = Recycler.Retrieve(gridSquarePrefab, gridSquareParent);
				gridSquares.Add(gridSquare);
				gridSquare.Do_SetGridArea(gridAreas[i]);
				gridSquare.Do_SetState(areaState);
			}
		}
		
		public void Do_ShowGridSquares(GridSquare.SquareState areaState, params GridObject[] gridObjects)
		{
			GridArea[] gridAreas = new GridArea[gridObjects.Length];
			for (int i = 0; i < gridObjects.Length; i++)
			{
				gridAreas[i] = gridObjects[i].Movement.Get_GridArea();
			}
			Do_ShowGridSquares(areaState, gridAreas);
		}
		
		public GridSquare Do_AddGridSquare()
		{
			GridSquare gridSquare = Recycler.Retrieve(gridSquarePrefab, gridSquareParent);
			gridSquares.Add(gridSquare);
			return gridSquare;
		}
		
		public void Do_HideGridSquares()
		{
			Recycler.Store(ref gridSquares);
		}

		/// <summary>
		/// Planes already unlocked or not unlockable are hidden; the others become selectable and
		/// open a mortgage slider for their cost.
		/// </summary>
		public void Do_StartSubGridSelector()
		{
			Do_ShowGrid();

			foreach (GridSubPlane subGrid in subGrids)
			{
				if (subGrid.isUnlocked || !subGrid.Get_CanBeUnlocked())
				{
					subGrid.Do_HideSelectable();
					continue;
				}

				subGrid.Do_MakeSelectable(subGrid =>
				{
					int costs = subGrid.Cost;
					Singleton<WindowManager>.Instance.Do_AddWindow<Window_MortgageSlider>(false).Do_SetWindow(costs, (int mortgageAmount) =>
					{
						// The mortgaged part is paid by mortgage and the rest in cash: a cost of
						// 1000 with 300 mortgaged takes 700 in money. Restarting the selector
						// afterwards refreshes which planes are still offered.
						Singleton<FinanceManager>.Instance.Do_PayWithMortgage(mortgageAmount, FinancialHistoryType.Exp_Construction);
						Singleton<FinanceManager>.Instance.Do_SubtractMoney(costs - mortgageAmount, FinancialHistoryType.Exp_Construction);
						do_UnlockSubGrid(subGrid);
						Do_StartSubGridSelector();
					});
				});
			}
		}
		
		public void Do_HideSubGridSelector()
		{
			Do_HideGrid();
			foreach (GridSubPlane subGrid in subGrids)
			{
				subGrid.Do_HideSelectable();
			}
			// Reapplies unlock states from the saved index list.
			do_SetSubGrids();
		}

		/// <summary>
		/// Matches by reference and returns -1 when the plane is not in subGrids.
		/// </summary>
		private int get_SubGridIndex(GridSubPlane subGrid)
		{
			for (int i = 0; i < subGrids.Length; i++)
			{
				if (subGrids[i] == subGrid)
				{
					return i;
				}
			}

			return -1;
		}
		
		private IEnumerable<GridArea> get_UnlockedGridAreas()
		{
			// The set collapses identical areas and always includes the main area.
			HashSet<GridArea> gridAreasUnlocked = new HashSet<GridArea> { mainGridArea };
			
			foreach (GridSubPlane subGrid in subGrids)
			{
				if(subGrid.isUnlocked)
				{
					gridAreasUnlocked.Add(subGrid.Get_GridArea());
				}
			}
			
			return gridAreasUnlocked;
		}
		
		private void do_UnlockSubGrid(GridSubPlane subGrid)
		{
			int subGridIndex = get_SubGridIndex(subGrid);
			if (!unlockedSubGrids.Get_ContainsValue(subGridIndex))
			{
				unlockedSubGrids.Do_AddValue(subGridIndex);
			}
			
			subGrid.Do_SetUnlockedState(true);
			IEnumerable<GridArea> gridAreasUnlocked = get_UnlockedGridAreas();
			Singleton<EnvironmentManager>.Instance.Do_RebuildFence(gridAreasUnlocked);
			Singleton<EnvironmentManager>.Instance.Do_CheckAreTreesInsideGrid();
			Grid = new Grid(gridAreasUnlocked);
			Singleton<PathFinding>.Instance.Do_Initialize();
		}
		
		private void do_SetSubGrids()
		{
			for (int i = 0; i < subGrids.Length; i++)
			{
				subGrids[i].Do_SetUnlockedState(unlockedSubGrids.value.Contains(i));
			}
		}

		private System.Collections.IEnumerator routine_Animation()
		{
			while (true)
			{
				float bounce = RhythmManager.BounceCount;
				// BounceCount drives both the overlay color and the square animation each frame;
				// Color.Lerp clamps it to 0–1.
				Color color = Color.Lerp(colorA, colorB, bounce);
				
				// Renderer.material gives this renderer its own material instance, whereas
				// subPlaneMaterial is edited directly.
				gridRenderer.material.color = color;
				subPlaneMaterial.color = color;
				
				GridSquare.Do_AnimateSquares(bounce);
				
				yield return null;
			}
		}

		private void OnDrawGizmos()
		{
			Gizmos.color = Color.blue;
			Gizmos.matrix = transform.localToWorldMatrix;
			// Draws a thin box the size of gridSize centered on this object's origin, matching the
			// centered main area.
			Gizmos.DrawWireCube(new Vector3(0.0f, 0.05f, 0.0f),
				new Vector3(gridSize.x, 0.1f, gridSize.y));
		}
	}
}
