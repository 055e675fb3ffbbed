/*
 * A storage building holding one resource type, with a saved type and a saved amount. The amount
 * is kept between 0 and MaxCapacity, and each change updates the amount text, the fill image and
 * how many bale objects are visible. Bales are instantiated at every anchor of every layer and
 * shown in layer order. do_SetBales must run before any amount update, since that update iterates
 * the bale array. Showing the interior holds a resource UI token, which is returned when the
 * interior is hidden or the building is destroyed.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using MHUtils;

namespace SELTAVEL {
public class Instance_Storage : Instance_Building {
    [SerializeField] private int maxCapacity = 30; //30
    public const string storageTypeKey = "storagetype";
    protected SavableEnum<StorageType> storedType = new (storageTypeKey, StorageType.NONE);
    public const string storedAmountKey = "storedamount";
    protected SavableInt storedAmount = new (storedAmountKey);

    #region Properties
    public StorageType StoredType => storedType.EnumValue;
    public int StoredAmount => storedAmount.value;
    /// <summary>
    /// Capacity is read live; with the boost unlock, 30 becomes RoundToInt(37.5) = 38.
    /// </summary>
    public int MaxCapacity => QuestManager.Instance.Get_HasUnlock (UnlockType.Boost_Storage_Capacity) ? Mathf.RoundToInt (maxCapacity * 1.25f) : maxCapacity;
    public int CapacityLeft => MaxCapacity - StoredAmount;
	#endregion Properties

	[Header ("Storage")]
    [SerializeField] private StorageLayer[] storageLayers;
	[SerializeField] private GameObject hayBalePrefab;
	[SerializeField] private GameObject strawBalePrefab;
	[SerializeField] private float unitsPerFillObject;
	[SerializeField] private Image storedAmountFillImage;
	[SerializeField] private TextMeshProUGUI storedAmountText;
	private ActionToken showResourcesToken;
    private GameObject[][] storedBales;

	protected override void Start () {
        base.Start ();
        for (int i=0; i<storageLayers.Length; i++) {
          storageLayers[i].Do_ShuffleOrder ();
          storageLayers[i].Do_OffsetAnchors ();  
        }
        GridBuilding.onShowInterior.AddListener (on_ShowInterior);
	}

	public bool Do_AddResource (int amount) {
		// Refuses only when already full; otherwise the clamp discards any overflow, e.g. 28 of 30
		// plus 5 stores 30 and returns true.
		if (StoredAmount >= MaxCapacity)
			return false;
		do_UpdateStoredAmount (StoredAmount + amount);
		ResourceUI.Instance.Do_UpdateResources ();
		return true;
	}

	public bool Do_SubtractResource (int amount) {
		// All or nothing: a request larger than the stored amount changes nothing and returns
		// false.
		if (StoredAmount < amount)
			return false;
		do_UpdateStoredAmount (StoredAmount - amount);
		ResourceUI.Instance.Do_UpdateResources ();
		return true;
	}

	public void Do_ChangeStorageType (StorageType toType) {
		storedType.EnumValue = toType;
        // Rebuilds the bales for the new type and empties the storage.
        do_SetBales ();
        do_UpdateStoredAmount (0);
	}

    public override void Do_SelfDestruct () {
		ActionToken.Do_Return (ref showResourcesToken);
        base.Do_SelfDestruct ();
    }

	protected override void on_ReadFinished () {
		base.on_ReadFinished ();
		// The saved type decides the bale prefab, so the bales are rebuilt after reading.
		do_SetBales ();
		do_UpdateStoredAmount (StoredAmount);
	}

	private void do_SetBales () {
		if (storedBales != null) {
			for (int i=0; i<storedBales.Length; i++) {
				for (int j=0; j<storedBales[i].Length; j++) {
					Destroy (storedBales[i][j]);
				}
			}
		}
		// Hay uses the hay bale; every other type, NONE included, uses the straw bale.
		GameObject balePrefab = StoredType == StorageType.Hay ? hayBalePrefab : strawBalePrefab;
		storedBales = new GameObject[storageLayers.Length][];
		for (int i=0; i<storedBales.Length; i++) {
			storedBales[i] = new GameObject[storageLayers[i].anchors.Length];
			for (int j=0; j<storedBales[i].Length; j++) {
				storedBales[i][j] = Instantiate (balePrefab, storageLayers[i].anchors[j]);
				// Non-straw bales get a random rotation around their x axis.
				if (StoredType != StorageType.Straw) {
					storedBales[i][j].transform.localEulerAngles = new Vector3 (Random.Range (0f, 360f), 0, 0);
				}
			}
		}
	}

	private void do_UpdateStoredAmount (int amount) {
		storedAmount.value = Mathf.Clamp (amount, 0, MaxCapacity);
		storedAmountText.text = $"{StoredAmount} / {MaxCapacity}";
		storedAmountFillImage.fillAmount = (StoredAmount / ((float)MaxCapacity));
        // E.g. 7 stored with 2 units per bale gives CeilToInt(3.5) = 4 visible bales, at the first
        // four anchors in layer order.
        int visibleBales = Mathf.CeilToInt (StoredAmount / unitsPerFillObject);
        int visibleBalesCounter = 0;
        for (int i=0; i<storedBales.Length; i++) {
            for (int j=0; j<storedBales[i].Length;j ++) {
                  storedBales[i][j].SetActive (visibleBalesCounter < visibleBales);
                  visibleBalesCounter += 1;
            }
        }
	}

	protected override void on_ObjectPressed () {
		var window = WindowManager.Instance.Do_AddWindow<Window_Storage> (false);
		window.Do_SetWindow (this);
	}

	private void on_ShowInterior (bool show) {
		if (show == false) {
			ActionToken.Do_Return (ref showResourcesToken);
		}
		else {
			ResourceUI.Instance.showResourcesTokens.Do_RefreshToken (ref showResourcesToken);
		}
	}

	#region Nested Types
	[System.Serializable]
	private class StorageLayer {
		public Transform[] anchors;

		public void Do_ShuffleOrder () {
		}

		public void Do_OffsetAnchors () {
			// Each anchor is nudged up to 0.01 in x and z, turned up to 5 degrees about y, and
			// mirrored in x with a one-in-two chance.
			for (int i=0; i<anchors.Length; i++) {
				anchors[i].localPosition = new Vector3 (
					anchors[i].localPosition.x + Random.Range (-0.01f, 0.01f),
					anchors[i].localPosition.y,
					anchors[i].localPosition.z + Random.Range (-0.01f, 0.01f)
				);
				anchors[i].localEulerAngles = new Vector3 (
					anchors[i].localEulerAngles.x,
					anchors[i].localEulerAngles.y + Random.Range (-5f, 5f),
					anchors[i].localEulerAngles.z
				);
				anchors[i].localScale = new Vector3 (
					anchors[i].localScale.x * (Random.Range (0, 2) == 0f ? -1 : 1),
					anchors[i].localScale.y,
					anchors[i].localScale.z
				);
			}
		}
	}
	#endregion Nested Types
}
}
