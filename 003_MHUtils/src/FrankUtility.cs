using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Small collection, delegate and clipboard helpers. In the global namespace: game files call it
/// (and Get_IsEmptyCollection as an extension) with and without importing MHUtils.
/// </summary>
public static class FrankUtility
{
	/// <summary>
	/// True for a null or empty sequence.
	/// </summary>
	public static bool Get_IsEmptyCollection<T>(this IEnumerable<T> collection)
	{
		return collection == null || !collection.Any();
	}

	public static void Do_AddToArray<T>(ref T[] array, T item)
	{
		Array.Resize(ref array, array == null ? 1 : array.Length + 1);
		array[array.Length - 1] = item;
	}

	/// <summary>
	/// Destroys the GameObject of every entry and empties the list.
	/// </summary>
	public static void Do_KillObjects<T>(List<T> objects) where T : Component
	{
		foreach (T obj in objects)
		{
			if (obj != null) Object.Destroy(obj.gameObject);
		}
		objects.Clear();
	}

	/// <summary>
	/// One action that runs first, then second; either may be null.
	/// </summary>
	public static Action Get_CombineActions(Action first, Action second)
	{
		return first + second;
	}

	public static void Do_Copy(string text)
	{
		GUIUtility.systemCopyBuffer = text;
	}
}
