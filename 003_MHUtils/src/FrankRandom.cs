using System.Collections.Generic;
using UnityEngine;

namespace MHUtils
{
/// <summary>
/// Random helpers on the engine's Random, so a seeded run repeats.
/// </summary>
public static class FrankRandom
{
	/// <summary>
	/// Shuffles the array in place (Fisher-Yates).
	/// </summary>
	public static void Do_ShuffleArray<T>(ref T[] array)
	{
		for (int i = array.Length - 1; i > 0; i--)
		{
			int j = Random.Range(0, i + 1);
			(array[i], array[j]) = (array[j], array[i]);
		}
	}

	/// <summary>
	/// Shuffles the list in place, so every holder of the list sees the new order.
	/// </summary>
	public static void Do_ShuffleList<T>(ref List<T> list)
	{
		for (int i = list.Count - 1; i > 0; i--)
		{
			int j = Random.Range(0, i + 1);
			(list[i], list[j]) = (list[j], list[i]);
		}
	}

	public static bool Get_CoinFlip()
	{
		return Random.Range(0, 2) == 0;
	}

	public static T Get_RandomEntry<T>(T[] array)
	{
		return array[Random.Range(0, array.Length)];
	}
}
}
