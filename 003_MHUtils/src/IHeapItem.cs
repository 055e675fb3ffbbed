/*
 * Comparable item contract that also exposes a settable integer heap index.
 */
using System;

namespace MHUtils
{
	public interface IHeapItem<T> : IComparable<T>
	{
		int heapIndex { get; set; }
	}
}
