/*
 * Switches a building between its exterior and interior look as the camera moves, zooms or rotates
 * and as the global wall state changes. It also applies and recolors the building's materials.
 * Camera and wall-state events feed do_CheckThreshold, which judges from distance and position
 * whether the camera is close over the building, then toggles roof, interior, walls, the exterior
 * collider and the wall-state button token. They also feed do_CheckRotation, which turns the
 * camera angle into a quarter relative to the building's rotation and hands it to the walls. Both
 * methods cache their last result and reapply only on change unless forced.
 */
using MHUtils;
using NaughtyAttributes;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

namespace SELTAVEL
{
	public class GridBuilding : TrackInstances<GridBuilding>, IRotatable
	{
		public UnityEvent<bool> onShowInterior { get; private set; } = new UnityEvent<bool>();

		[Header("GridBuilding")]
		[SerializeField] private GridObject gridObject;
		[SerializeField] private TouchableMesh touchableMesh;
		
		[Space]
		[SerializeField] private GameObject[] buildingRoof;
		[SerializeField] private GridWall[] buildingWalls;
		[SerializeField] private GameObject[] interior;
		[SerializeField] private ColliderObject exteriorCollider;
		[Space]
		[SerializeField] private bool disableColliderOnZoom = true;

		[Space]
		[SerializeField] private InstancedSharedMaterial[] baseMaterials;
		[SerializeField] private InstancedSharedMaterial[] colorMaterials;
		[SerializeField] private Color defaultColor;

		/// <summary>
		/// Holds the last zoom result, so unchanged updates can be skipped.
		/// </summary>
		private bool thresholdCheck;

		/// <summary>
		/// Holds the last camera quarter, 0–3, that was passed to the walls.
		/// </summary>
		private int rotationCheck;

		private ActionToken showWallStateToken;
		private ActionToken exteriorColliderToken;

		private GridArea gridArea;

		private const float cameraZoomThreshold = 35f;
		private const float cameraPositionLeeway = 2f;

		private void Start()
		{
			CameraControls.onRotationChange.AddListener(on_CameraRotate);
			CameraControls.onPositionChange.AddListener(on_CameraMove);
			CameraControls.onDistanceChange.AddListener(on_CameraZoom);
			WallState.onStateChange.AddListener(do_SetWallState);

			// Forced, so the initial visuals are applied even when the cached defaults already
			// match.
			Do_ForceStateCheck(true);
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();

			CameraControls.onRotationChange.RemoveListener(on_CameraRotate);
			CameraControls.onPositionChange.RemoveListener(on_CameraMove);
			CameraControls.onDistanceChange.RemoveListener(on_CameraZoom);
			WallState.onStateChange.RemoveListener(do_SetWallState);
			ActionToken.Do_Return(ref showWallStateToken);
		}

		public bool Get_CanBeColored()
		{
			return colorMaterials != null && colorMaterials.Length > 0;
		}

		/// <summary>
		/// Reads the first color material only; with none, it yields black and returns false.
		/// </summary>
		public bool Get_Color(out Color color)
		{
			if (!Get_CanBeColored())
			{
				color = Color.black;
				return false;
			}
			color = colorMaterials.First().Get_MaterialColor();
			return true;
		}

		public Color Get_DefaultColor()
		{
			return defaultColor;
		}

		public void Do_SetBuilding()
		{
			do_SetMaterials();
		}

		public void Do_SetColor(Color color)
		{
			// A null-color sentinel falls back to defaultColor.
			if (SavableColor.Get_IsNullColor(color)) color = defaultColor;

			foreach (InstancedSharedMaterial material in colorMaterials)
			{
				material.Do_SetMaterialColor(color);
			}

			touchableMesh.On_ColorUpdated();
		}

		/// <summary>
		/// Uses the area's middle cell as the camera position and does not force. Nothing changes
		/// when the cached results already match.
		/// </summary>
		public void Do_ForceState(float cameraDistance, float rotation)
		{
			gridArea = gridObject.Movement.Get_GridArea();
			do_CheckThreshold(cameraDistance, gridArea.Get_MiddlePointGrid, false);
			do_CheckRotation(gridArea.gridRotation, rotation);
		}

		public void Do_ForceStateCheck(bool skipStateChangeCheck = false)
		{
			float cameraDistance = 1000;
			Vector2 cameraPosition = Vector2.zero;
			float cameraEulerAngle = 0;

			if(Singleton<CameraControls>.Instance != null)
			{
				cameraDistance = Singleton<CameraControls>.Instance.Get_CameraDistance();
				cameraPosition = Singleton<CameraControls>.Instance.Get_CameraPosition();
				cameraEulerAngle = Singleton<CameraControls>.Instance.Get_CameraEulerAngle();
			}

			do_CheckThreshold(cameraDistance, cameraPosition, skipStateChangeCheck);
			do_CheckRotation(gridObject.Movement.Get_GridArea().gridRotation, cameraEulerAngle, skipStateChangeCheck);
		}

		private void do_SetWallState(WallState.Value wallState)
		{
			Do_ForceStateCheck(true);
		}

		private void do_CheckThreshold(float cameraDistance, Vector2 cameraPosition, bool skipStateChangeCheck = false)
		{
			gridArea = gridObject.Movement.Get_GridArea();
			// Distance is negated before comparing, so -30 passes (30 < 35) and -40 does not. The
			// camera must also lie strictly within the area widened by 2 on each side; for
			// position 0 and width 4, x must be between -2 and 6.
			bool isZoomedInEnough = -cameraDistance < cameraZoomThreshold &&
					cameraPosition.x + cameraPositionLeeway > gridArea.gridPosition.x &&
					cameraPosition.y + cameraPositionLeeway > gridArea.gridPosition.y &&
					cameraPosition.x - cameraPositionLeeway < gridArea.gridPosition.x + gridArea.areaSize.x &&
					cameraPosition.y - cameraPositionLeeway < gridArea.gridPosition.y + gridArea.areaSize.y;
			if (!skipStateChangeCheck && thresholdCheck == isZoomedInEnough) return;

			thresholdCheck = isZoomedInEnough;

			// The button token follows the unmodified result, so it stays while the state is
			// FullUp even though the interior is then hidden.
			if (isZoomedInEnough) Singleton<WallStateButton>.Instance.showButtonTokens.Do_RefreshToken(ref showWallStateToken);
			else ActionToken.Do_Return(ref showWallStateToken);

			WallState.Value wallState = WallState.state;

			// FullUp forces the exterior view: roof on, interior off, walls not showing their
			// interior, collider token returned, and listeners told false.
			if (wallState == WallState.Value.FullUp) isZoomedInEnough = false;

			for (int i = 0; i < buildingRoof.Length; i++)
			{
				buildingRoof[i].SetActive(!isZoomedInEnough || wallState == WallState.Value.FullUp);
			}

			for (int i = 0; i < interior.Length; i++)
			{
				interior[i].SetActive(isZoomedInEnough && wallState != WallState.Value.FullUp);
			}

			for (int i = 0; i < buildingWalls.Length; i++)
			{
				buildingWalls[i].Do_SetInteriorVisible(isZoomedInEnough);
			}

			if (disableColliderOnZoom)
			{
				if (isZoomedInEnough) exteriorCollider.disableTokenKeeper.Do_RefreshToken(ref exteriorColliderToken);
				else ActionToken.Do_Return(ref exteriorColliderToken);
			}

			onShowInterior?.Invoke(isZoomedInEnough);
		}
		
		public void On_Rotate(int rotation)
		{
			// Without camera controls there is no angle to compare, so the call does nothing.
			if (Singleton<CameraControls>.Instance == null) return;
			do_CheckRotation(rotation, Singleton<CameraControls>.Instance.Get_CameraEulerAngle());
		}
		
		private void on_CameraRotate(float cameraAngle)
		{
			do_CheckRotation(gridObject.Movement.Get_GridArea().gridRotation, cameraAngle);
		}

		private void on_CameraMove(Vector2 cameraPosition)
		{
			do_CheckThreshold(Singleton<CameraControls>.Instance.Get_CameraDistance(), cameraPosition);
		}

		private void on_CameraZoom(float cameraDistance)
		{
			do_CheckThreshold(cameraDistance, Singleton<CameraControls>.Instance.Get_CameraPosition());
		}

		private void do_CheckRotation(int gridRotation, float cameraAngle, bool skipStateChangeCheck = false)
		{
			// Makes the angle relative to the building and wraps it once into positive degrees.
			// Adding 45 and dividing by 90 then picks the nearest quarter. Camera 100° with
			// rotation 1 gives 10°, and 55/90 ≈ 0.61 rounds to 1. Camera 320° with rotation 0
			// gives 365/90 ≈ 4.06, which rounds to 4 and wraps to 0. RoundToInt rounds halves to
			// even, so exactly 0° gives 0.5, which rounds to 0.
			cameraAngle -= gridRotation * 90;
			if (cameraAngle < 0) cameraAngle += 360;
			int rotationValue = Mathf.RoundToInt((cameraAngle - -45) / 90f);
			if (rotationValue == 4) rotationValue = 0;
			if (!skipStateChangeCheck && rotationCheck == rotationValue) return;

			rotationCheck = rotationValue;

			foreach (GridWall wall in buildingWalls)
			{
				wall.On_Rotate(rotationValue);
			}
		}

		private void do_SetMaterials()
		{
			for (int i = 0; i < baseMaterials.Length; i++)
			{
				baseMaterials[i].Do_SetMaterial();
			}

			for (int i = 0; i < colorMaterials.Length; i++)
			{
				colorMaterials[i].Do_SetMaterial();
			}
		}
	}
}
