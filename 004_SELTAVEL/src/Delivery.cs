/*
 * A resource type and amount, convertible to and from a Vector2Int with the type's integer value
 * in x and the amount in y.
 */
using UnityEngine;
using System;

namespace SELTAVEL {
public class Delivery {
	public StorageType type;
	public int amount;
	
	public Delivery (StorageType type, int amount) {
		this.type = type;
		this.amount = amount;
	}

	public Delivery (Vector2Int v2) {
		this.type = (StorageType)v2.x;
		this.amount = v2.y;
	}

	public Vector2Int vector2Int {
		get {return new Vector2Int (Convert.ToInt32 (type), amount);}
	}
}
}
