/*
 * Pools inactive GameObjects in a static list of RecyclerData entries, each keyed either by a
 * component type or by a string, so type pools and key pools never share objects. Entries are
 * created on first use with a limit of 20 unless CreateRecyclerData set another. The whole list is
 * dropped on every scene load, additive ones included. Store hides, unparents and queues objects,
 * or destroys them once the pool is full. Retrieve reuses a queued object when there is one and
 * instantiates the prefab otherwise, and MatchCount grows or trims a list through both.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace MHUtils
{
public static class Recycler
{
	private const int defaultMaxPoolSize = 20;
	private static List<RecyclerData> recyclerData;

	static Recycler()
	{
		recyclerData = new List<RecyclerData>();

		SceneManager.sceneLoaded += SceneLoaded;
	}

	private static void SceneLoaded(Scene scene, LoadSceneMode mode)
	{
		recyclerData.Clear();
	}

	public static void CreateRecyclerData(System.Type type, int maxPoolSize)
	{
		// RecyclerData is a struct, so the entry is copied out, changed and written back; an
		// existing entry only gets its limit replaced.
		int dataIndex = GetRecyclerData(type, maxPoolSize);
		RecyclerData data = recyclerData[dataIndex];
		data.UpdatePoolSize(maxPoolSize);
		recyclerData[dataIndex] = data;
	}

	public static void CreateRecyclerData(string key, int maxPoolSize)
	{
		int dataIndex = GetRecyclerData(key, maxPoolSize);
		RecyclerData data = recyclerData[dataIndex];
		data.UpdatePoolSize(maxPoolSize);
		recyclerData[dataIndex] = data;
	}

	#region index getter

	private static int GetRecyclerData(System.Type type, int maxPoolSize)
	{
		// Linear scan; a miss appends a new entry and returns its index.
		for(int i = 0; i < recyclerData.Count; i++)
		{
			if(recyclerData[i].IsMatch(type))
				return i;
		}

		recyclerData.Add(new RecyclerData(type, maxPoolSize));
		return recyclerData.Count - 1;
	}

	private static int GetRecyclerData(string key, int maxPoolSize)
	{
		for(int i = 0; i < recyclerData.Count; i++)
		{
			if(recyclerData[i].IsMatch(key))
				return i;
		}

		recyclerData.Add(new RecyclerData(key, maxPoolSize));
		return recyclerData.Count - 1;
	}

	#endregion

	#region store

	public static void Store<T>(T o) where T : MonoBehaviour
	{
		Private_Store<T>(GetRecyclerData(typeof(T), defaultMaxPoolSize), o);
	}

	public static void Store<T>(string key, T o) where T : MonoBehaviour
	{
		Private_Store<T>(GetRecyclerData(key, defaultMaxPoolSize), o);
	}

	public static void Store(string key, GameObject go)
	{
		Private_Store(GetRecyclerData(key, defaultMaxPoolSize), go);
	}

	private static void Private_Store<T>(int dataIndex, T o) where T : MonoBehaviour
	{
		// The Unity null check also skips destroyed components; IRecyclable implementers get
		// Recycle called before pooling, which the GameObject overload below does not do.
		if(o == null)
			return;

		(o as IRecyclable)?.Recycle();

		// The indexer returns a copy of the struct, but the queue is a shared reference, so the
		// enqueue persists.
		recyclerData[dataIndex].Store(o.gameObject);
	}

	private static void Private_Store(int dataIndex, GameObject go)
	{
		if(go == null)
			return;

		recyclerData[dataIndex].Store(go);
	}

	public static void Store<T>(ref List<T> list) where T : MonoBehaviour
	{
		Private_Store(GetRecyclerData(typeof(T), defaultMaxPoolSize), ref list);
	}

	public static void Store<T>(string key, ref List<T> list) where T : MonoBehaviour
	{
		Private_Store(GetRecyclerData(key, defaultMaxPoolSize), ref list);
	}

	private static void Private_Store<T>(int dataIndex, ref List<T> list) where T : MonoBehaviour
	{
		if(list == null)
			return;

		for(int i = 0; i < list.Count; i++)
			Private_Store(dataIndex, list[i]);
		list.Clear();
	}

	public static void Store<T>(ref T[] array) where T : MonoBehaviour
	{
		Private_Store(GetRecyclerData(typeof(T), defaultMaxPoolSize), ref array);
	}

	public static void Store<T>(string key, ref T[] array) where T : MonoBehaviour
	{
		Private_Store(GetRecyclerData(key, defaultMaxPoolSize), ref array);
	}

	private static void Private_Store<T>(int dataIndex, ref T[] array) where T : MonoBehaviour
	{
		if(array == null)
			return;

		for(int i = 0; i < array.Length; i++)
			Private_Store(dataIndex, array[i]);
		// Arrays cannot shrink, so the caller's variable is replaced with an empty array, while a
		// list is cleared in place.
		array = new T[0];
	}
	#endregion

	#region retrieve

	public static T Retrieve<T>(MonoBehaviour prefab, Transform parent = null) where T : MonoBehaviour
	{
		int dataIndex = GetRecyclerData(typeof(T), defaultMaxPoolSize);
		// The pool is chosen by T, not by the prefab, so any queued object in that pool is reused
		// even if it came from a different prefab.
		return Private_Retrieve(dataIndex, prefab.gameObject, parent).GetComponent<T>();
	}

	public static T Retrieve<T>(T prefab, Transform parent = null) where T : MonoBehaviour
	{
		int dataIndex = GetRecyclerData(typeof(T), defaultMaxPoolSize);
		return Private_Retrieve(dataIndex, prefab.gameObject, parent).GetComponent<T>();
	}

	public static GameObject Retrieve(string key, GameObject prefab, Transform parent = null)
	{
		int dataIndex = GetRecyclerData(key, defaultMaxPoolSize);
		return Private_Retrieve(dataIndex, prefab.gameObject, parent);
	}

	public static T Retrieve<T>(string key, T prefab, Transform parent = null) where T : MonoBehaviour
	{
		int dataIndex = GetRecyclerData(key, defaultMaxPoolSize);
		return Private_Retrieve(dataIndex, prefab.gameObject, parent).GetComponent<T>();
	}

	private static GameObject Private_Retrieve(int dataIndex, GameObject prefab, Transform parent)
	{
		return recyclerData[dataIndex].Retrieve(prefab, parent);
	}
	#endregion

	#region MatchCount

	public static void MatchCount<T>(int count, ref List<T> list, T prefab, Transform parent = null) where T : MonoBehaviour
	{
		Private_MatchCount(GetRecyclerData(typeof(T), defaultMaxPoolSize), count, ref list, prefab, parent);
	}

	public static void MatchCount<T>(int count, ref List<T> list, string key, T prefab, Transform parent = null) where T : MonoBehaviour
	{
		Private_MatchCount(GetRecyclerData(key, defaultMaxPoolSize), count, ref list, prefab, parent);
	}

	private static void Private_MatchCount<T>(int dataIndex, int count, ref List<T> list, T prefab, Transform parent) where T : MonoBehaviour
	{
		if(list == null)
			list = new List<T>();

		// Negative counts become 0; extras are stored from the end, and a null prefab means the
		// list is only trimmed. For example, 5 items with count 3 stores the last two, while count
		// 7 retrieves two more.
		count = Mathf.Max(count, 0);
		while(list.Count > count)
		{
			Private_Store(dataIndex, list[list.Count - 1]);
			list.RemoveAt(list.Count - 1);
		}

		if(prefab != null)
		{
			while(list.Count < count)
				list.Add(recyclerData[dataIndex].Retrieve(prefab.gameObject, parent).GetComponent<T>());
		}
	}
	#endregion

	#region RecyclerData struct

	/// <summary>
	/// maxPoolSize 0 means no limit in Store.
	/// </summary>
	private struct RecyclerData
	{
		private bool useType;
		private System.Type type;
		private string key;

		private int maxPoolSize;

		private Queue<GameObject> queue;

		public RecyclerData(System.Type type, int maxPoolSize)
		{
			useType = true;
			this.type = type;
			key = string.Empty;
			this.maxPoolSize = maxPoolSize;
			queue = new Queue<GameObject>();
		}

		public RecyclerData(string key, int maxPoolSize)
		{
			useType = false;
			type = null;
			this.key = key;
			this.maxPoolSize = maxPoolSize;
			queue = new Queue<GameObject>();
		}

		public void UpdatePoolSize(int size)
		{
			maxPoolSize = size;
		}

		public bool IsMatch(System.Type type)
		{
			return useType && this.type == type;
		}

		public bool IsMatch(string key)
		{
			return !useType && this.key == key;
		}

		public void Store(GameObject go)
		{
			// With a limit of 20, the 21st stored object is destroyed instead of queued.
			if(maxPoolSize == 0 || queue.Count < maxPoolSize)
			{
				go.SetActive(false);
				go.transform.SetParent(null);
				queue.Enqueue(go);
			}
			else
				GameObject.Destroy(go);
		}

		/// <summary>
		/// Reused objects keep their old position but get scale one and the new parent; with an
		/// empty queue and no prefab it returns null.
		/// </summary>
		public GameObject Retrieve(GameObject prefab, Transform parent)
		{
			if(queue.Count > 0)
			{
				GameObject go = queue.Dequeue();
				go.transform.SetParent(parent);
				go.transform.localScale = Vector3.one;
				go.SetActive(true);
				return go;
			}
			else if(prefab != null)
				return GameObject.Instantiate(prefab, parent);
			else
				return null;
		}
	}

	#endregion
}
}
