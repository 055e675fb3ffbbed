/*
 * Binary heap of fixed capacity stored in an array, where items that compare greater move toward
 * index 0. Each item stores its own slot in heapIndex, so Get_Contains and Do_UpdateItem find it
 * without searching. Do_Swap must keep both the array and heapIndex in step.
 */
using System;
using MHUtils;
using UnityEngine;

namespace SELTAVEL
{
    public partial class Heap<T> where T : IHeapItem<T>
    {
        private T[] items;
        private int currentItemCount;

        public Heap(int maxHeapSize)
        {
            items = new T[maxHeapSize];
        }

        //checks if item contained by heap
        public bool Get_Contains(T item)
        {
            // Checks only the slot the item claims, so an item from another heap with the same
            // index can be reported.
            return Equals(items[item.heapIndex], item);
        }

        //return current heap count
        public int Get_Count()
        {
            return currentItemCount;
        }

        //adding item
        public void Do_Add(T item)
        {
            // With three items, a new one starts at index 3 and compares with parent (3 - 1) / 2 =
            // 1. The count grows after sorting, and adding beyond maxHeapSize throws.
            item.heapIndex = currentItemCount;
            items[currentItemCount] = item;
            do_SortUp(item);
            currentItemCount++;
        }

        public T Do_RemoveFirst()
        {
            T firstitem = items[0];
            // On an empty heap the count becomes -1 and items[-1] throws.
            currentItemCount--;

            items[0] = items[currentItemCount];
            items[0].heapIndex = 0;
            do_SortDown(items[0]);

            return firstitem;
        }

        //peek first item
        public T Do_PeekFirst()
        {
            return items[0];
        }

        //update item position
        public void Do_UpdateItem(T item)
        {
            // Only moves the item upward, so it suits items whose priority has increased.
            do_SortUp(item);
        }

        public void Do_Iterate(Action<T> onIterate)
        {
            // Visits items in array order, not in priority order.
            for (int i = 0; i < currentItemCount; i++)
            {
                onIterate.Invoke(items[i]);
            }
        }

        private void do_SortUp(T item)
        {
            while (true)
            {
                // At the root, (0 - 1) / 2 truncates to 0, so the root is compared with itself.
                int parentIndex = (item.heapIndex - 1) / 2;
                T parentItem = items[parentIndex];
                if (item.CompareTo(parentItem) > 0)
                {
                    do_Swap(item, parentItem);
                }
                else
                {
                    break;
                }
            }
        }

        private void do_Swap(T itemA, T itemB)
        {
            items[itemA.heapIndex] = itemB;
            items[itemB.heapIndex] = itemA;

            int itemAIndex = itemA.heapIndex;
            itemA.heapIndex = itemB.heapIndex;
            itemB.heapIndex = itemAIndex;
        }
    }
}
