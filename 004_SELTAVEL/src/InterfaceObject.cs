/*
 * Lets the inspector hold a Unity object in place of an interface. The field stores the object,
 * the implicit operators convert to either type, and value finds the interface on it.
 */
using UnityEngine;

namespace SELTAVEL
{
	[System.Serializable]
	public class InterfaceObject<TInterface, TUnityObject> where TInterface : class where TUnityObject : Object
	{
		[SerializeField] private TUnityObject unityObject;

		public static implicit operator TUnityObject(InterfaceObject<TInterface, TUnityObject> obj) => obj.unityObject;
		public static implicit operator TInterface(InterfaceObject<TInterface, TUnityObject> obj) => obj.value;
		public static implicit operator InterfaceObject<TInterface, TUnityObject> (TUnityObject obj) => new InterfaceObject<TInterface, TUnityObject>() { unityObject = obj };

		public TInterface value
		{
			get
			{
				// Catch game objects
				GameObject gameObject = unityObject as GameObject;
				// A GameObject never implements the interface itself, so one of its components is
				// looked up by the interface type.
				if (gameObject != null && gameObject.TryGetComponent(typeof(TInterface), out Component foundComponent))
					return foundComponent as TInterface;

				// Otherwise we just attempt to convert the component
				return unityObject as TInterface;
			}
		}
	}
}
