/*
 * Array-backed binary heap whose root is the item that compares greatest under CompareTo. Each
 * item stores its own slot in heapIndex. Get_Contains, do_Swap and the sift steps read that index
 * and keep it in step with the array. Capacity is fixed at construction.
 */
using System;

namespace MHUtils
{
public partial class Heap<T> where T: IHeapItem<T>
{
	T[] items;
	int currentItemCount;

	public Heap(int maxHeapSize)
	{
		items = new T[maxHeapSize];
	}

	public bool Get_Contains(T item)
	{
		return Equals(items[item.heapIndex], item);
	}

	public int Get_Count()
	{
		return currentItemCount;
	}

	public void Do_Add(T item)
	{
		// heapIndex is set first because do_SortUp reads it to find the parent.
		item.heapIndex = currentItemCount;
		items[currentItemCount] = item;
		do_SortUp(item);
		currentItemCount++;
	}

	public T Do_RemoveFirst()
	{
		T firstItem = items[0];
		currentItemCount--;
		items[0] = items[currentItemCount];
		items[0].heapIndex = 0;
		do_SortDown(items[0]);
		return firstItem;
	}

	public T Do_PeekFirst()
	{
		return items[0];
	}

	public void Do_UpdateItem(T item)
	{
		do_SortUp(item);
	}

	public void Do_Iterate(Action<T> onIterate)
	{
		for(int i = 0; i < currentItemCount; i++)
			onIterate(items[i]);
	}

	private void do_SortUp(T item)
	{
		while(true)
		{
			// At slot 0 this gives (0-1)/2 = 0, so the root is compared with itself and the loop
			// ends once CompareTo returns 0.
			int parentIndex = (item.heapIndex - 1) / 2;
			T parentItem = items[parentIndex];

			if(item.CompareTo(parentItem) <= 0)
				break;

			do_Swap(item, parentItem);
		}
	}

	private void do_Swap(T itemA, T itemB)
	{
		items[itemA.heapIndex] = itemB;
		items[itemB.heapIndex] = itemA;
		int tempIndex = itemA.heapIndex;
		itemA.heapIndex = itemB.heapIndex;
		itemB.heapIndex = tempIndex;
	}
}
}
