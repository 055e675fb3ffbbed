using System.Linq;
using MHUtils;
using UnityEngine;

namespace SELTAVEL
{
	/// <summary>
	/// Scene representation of one stabled horse; its data, stable box and optional outdoor area
	/// are assigned after spawning, so most members assume Do_SetData and Do_SetStableArea have
	/// run.
	/// </summary>
	public class Instance_Horse : TrackInstances<Instance_Horse>, IScreenshotable, ITouchable, IAddressable, IIdentifiable, IDestructable
	{
		// Constants
		public const int hayPerDay = 10;
		public const int strawPerDay = 12;
		public const int manurePerDay = 8;

		// Horse
		[Header("Horse")]

		// Horse identification
		[SerializeField] private string prefabKey;

		// References
		[SerializeField] private ColliderObject colliderObject;
		[SerializeField] private TouchableEvents touchableEvents;

		// Components
		[SerializeField] private HorseAnimator animator;
		[SerializeField] private HorseEmoji emoji;
		[SerializeField] private HorseParticles particles;
		[SerializeField] private HorseCare care;

		// Icon
		[SerializeField] private ExclemationIcon exclemationIcon;

		// Riding
		[SerializeField] private GameObject[] ridingGear;
		[SerializeField] private Transform riderAnchor;

		// Animators
		public HorseAnimator Animator { get => animator; }
		public HorseEmoji Emoji { get => emoji; }
		public HorseParticles Particles { get => particles; }
		public HorseCare Care { get => care; }

		// Data
		private HorseData_Stabled horseData;

		// References
		private HorseArea_Stable stableArea;
		private HorseArea_Outside currentOutsideArea;

		/// <summary>
		/// Throws if called before Do_SetData, since horseData is only set there.
		/// </summary>
		public ID Get_ID() => horseData.Get_ID();
		public string Get_PrefabKey() => prefabKey;
		public HorseData_Stabled Get_HorseData() => horseData;

		/// <summary>
		/// Registers for touch input and screenshots once per object; OnDestroy undoes the
		/// screenshot registration.
		/// </summary>
		private void Awake()
		{
			touchableEvents.Do_AddListeningForInterface(this);
			ScreenshotOption.Do_AddScreenshotable(this);
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			ScreenshotOption.Do_RemoveScreenshotable(this);
		}

		/// <summary>
		/// Disabling the object hides any emoji so it does not reappear stale when re-enabled.
		/// </summary>
		protected override void OnDisable()
		{
			base.OnDisable();
			emoji.Do_HideEmoji();
		}

		/// <summary>
		/// Resets animation, emoji and warning icon so a reused instance shows nothing from its
		/// previous data.
		/// </summary>
		public void Do_SetData(HorseData_Stabled data)
		{
			// Set data
			horseData = data;

			// Do animator
			animator.Do_SetIdle();

			// Hide emoji if needed
			emoji.Do_HideEmoji();

			// Check for exclemation status
			Do_CheckExclemationStatus();
		}

		// Go outside
		public bool Get_IsOutside(out HorseArea_Outside area)
		{
			area = currentOutsideArea;
			return currentOutsideArea != null;
		}

		// Stable
		public bool Get_IsInside(out HorseArea_Stable area)
		{
			area = stableArea;
			return currentOutsideArea == null;
		}
		/// <summary>
		/// Always reports true; throws if no stable area has been set.
		/// </summary>
		public bool Get_Stable(out Instance_Stable stable)
		{
			stable = stableArea.Stable;
			return true;
		}

		// Jockey
		public bool Get_Owner(out CustomerData owner)
		{
			// No jockey
			if (horseData.Type == HorseType.EQ)
			{
				owner = null;
				return false;
			}

			// Fetch jockey
			return Singleton<CustomerManager>.Instance.Get_HorseOwner(horseData.Get_ID(), out owner);
		}

		// Self destruct
		public void Do_SelfDestruct()
		{
			// Remove from area
			if (stableArea != null)
			{
				// As in Do_SetStableArea, the stable frees the box (found by the area's horse,
				// so before the area lets go of it).
				if (stableArea.Stable != null)
					stableArea.Stable.On_HorseWasRemoved(Get_ID());
				stableArea.Do_RemoveHorse(this);

				// Remove from stable swarning
				if (stableArea.Stable != null)
					stableArea.Stable.ExcIcon.Do_RemoveSubIcon(exclemationIcon);
			}

			// Remove from outside
			currentOutsideArea?.Do_RemoveHorse(this);

			// Destroy view
			Destroy(gameObject);
		}

		// Set stable area only
		public void Do_SetStableArea(HorseArea_Stable stableArea, bool informArea)
		{
			// Remove from previous stable
			if (this.stableArea != null)
			{
				this.stableArea.Stable.On_HorseWasRemoved(Get_ID());
				this.stableArea.Do_RemoveHorse(this);
				this.stableArea.Stable.ExcIcon.Do_RemoveSubIcon(exclemationIcon);
			}

			// Set new reference
			this.stableArea = stableArea;

			// Add exclemation icon
			stableArea.Stable.ExcIcon.Do_AddSubIcon(exclemationIcon);

			// Return if we don't need to inform the area
			if (!informArea)
				return;

			// Snap horse to grid
			stableArea.Do_PlaceHorse(this, transform.position);
		}

		// Outside
		public void Do_MarkAsOutside()
		{
			horseData.Do_OutsideCare();
		}

		// Inside
		public void Do_BringInside()
		{
			// Remove from area
			currentOutsideArea?.Do_RemoveHorse(this);
			currentOutsideArea = null;

			// Snap to stable area
			stableArea.Do_SnapHorse();

			// Add exclemation icon
			stableArea.Stable.ExcIcon.Do_AddSubIcon(exclemationIcon);

			// Do animation
			animator.Do_SetIdle();
		}

		// Riding
		public void Do_BringToField(Transform anchor)
		{
			// Set transform
			transform.parent = anchor;
			transform.localPosition = Vector3.zero;
			transform.localEulerAngles = Vector3.zero;
		}
		public void Do_StartRiding()
		{
			// Setup gear
			foreach (GameObject gearObject in ridingGear)
				gearObject.SetActive(true);

			// Start walking
			animator.Do_StartWalking();
		}
		public void Do_StopRiding()
		{
			// Setup gear
			foreach (GameObject gearObject in ridingGear)
				gearObject.SetActive(false);

			// Set idle
			animator.Do_SetIdle();
		}
		public Transform Get_RiderAnchor() => riderAnchor;

		// Adding/removing
		public void Do_RemoveOutside()
		{
			// Do nothing because the horse isn't outside
			if (Get_IsInside(out HorseArea_Stable area))
				return;

			// Remove from area
			currentOutsideArea?.Do_RemoveHorse(this);
			currentOutsideArea = null;

			// Add exclemation icon
			stableArea.Stable.ExcIcon.Do_AddSubIcon(exclemationIcon);
		}
		/// <summary>
		/// A null area is ignored, leaving the horse marked inside.
		/// </summary>
		public void Do_PlaceOutside(HorseArea_Outside area)
		{
			if (area == null)
				return;

			// Set area
			currentOutsideArea = area;

			// Remove exclemation icon
			stableArea.Stable.ExcIcon.Do_RemoveSubIcon(exclemationIcon);
		}

		// Colliders
		public void Do_SetInteractable(bool isInteractable)
		{
			colliderObject.Do_SetEnabled(isInteractable);
		}
		public ScreenshotOption Get_ScreenshotOption()
		{
			// Get building within area
			GridBuilding building = null;
			// The building is only looked up while inside; outside shots pass null.
			if (Get_IsInside(out HorseArea_Stable stableArea))
				building = stableArea.GetComponentInParent<Instance_Stable>().GetComponentInChildren<GridBuilding>();

			// Return
			return new ScreenshotOption(ScreenshotOption.Type.Spacious, building, transform.position, Random.Range(0, 4), 0.9f);
		}

		/// <summary>
		/// Adds this collider's token to the shared group; colliders stay disabled while that token
		/// is held.
		/// </summary>
		public void Do_DisableCollider(ref ActionTokenGroup tokenGroup)
		{
			if (colliderObject == null)
				return;

			colliderObject.disableTokenKeeper.Do_AddToken(ref tokenGroup);
		}

		// Care
		public void Do_CheckExclemationStatus()
		{
			// Check status and send to icon
			ExclemationState exclemationState = horseData.Get_ExclemationState();
			exclemationIcon.Do_SetExclemationState(exclemationState);
		}
		/// <summary>
		/// Rent is read from the stable at payment time, so price changes apply from the next day;
		/// the stable's money bag then shows it.
		/// </summary>
		public void Do_PayDailyRent()
		{
			int rent = stableArea.Stable.BoxDailyRent;
			horseData.Do_PayRent(rent);
			stableArea.Stable.Do_ShowUnclaimedMoney();
		}

		// Input
		public void Input_OnPressed()
		{
			Singleton<HorseFocus>.Instance.On_HorsePressed(this);
		}

		public void Input_OnStartTouch(Vector3 worldPosition) { } // Nothing
		public void Input_OnHolding() { } // Nothing
		public void Input_OnEndTouch() { } // Nothing

		// Static
		public static void Do_DisableColliders(ref ActionTokenGroup tokenGroup)
		{
			// Instantiate new token
			if (tokenGroup == null)
				tokenGroup = new ActionTokenGroup();

			// Block all colliders
			foreach (Instance_Horse horse in _instanceList)
				horse.Do_DisableCollider(ref tokenGroup);
		}
	}
}
