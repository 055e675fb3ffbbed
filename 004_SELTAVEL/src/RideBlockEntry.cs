/*
 * Pairs an entry of any type with a block capacity and an initially empty int list, blocks.
 */
using System.Collections.Generic;

namespace SELTAVEL
{
	public class RideBlockEntry<T>
	{
		public T entry;
		public int blockCapacity;
		public List<int> blocks;

		public RideBlockEntry(T entry, int blockCapacity)
		{
			this.entry = entry;
			this.blockCapacity = blockCapacity;
			blocks = new List<int>();
		}
	}
}
