using MHUtils;

namespace SELTAVEL
{
    public partial class Heap<T> where T : IHeapItem<T>
    {
        /// <summary>
        /// Sifts the item down while a child compares higher, swapping with the higher child, so the
        /// greatest by CompareTo stays first after a removal.
        /// </summary>
        private void do_SortDown(T item)
        {
            while (true)
            {
                int childIndexLeft = item.heapIndex * 2 + 1;
                int childIndexRight = item.heapIndex * 2 + 2;

                if (childIndexLeft >= currentItemCount)
                {
                    return;
                }

                int swapIndex = childIndexLeft;
                if (childIndexRight < currentItemCount && items[childIndexLeft].CompareTo(items[childIndexRight]) < 0)
                {
                    swapIndex = childIndexRight;
                }

                if (item.CompareTo(items[swapIndex]) >= 0)
                {
                    return;
                }

                do_Swap(item, items[swapIndex]);
            }
        }
    }
}
