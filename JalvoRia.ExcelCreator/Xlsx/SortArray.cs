/*
 * Keeps a List<T> in ascending order, using the comparison a subclass gives by overriding
 * ChildCompare. BinarySearch finds a position under one of three SearchMode rules, and
 * SortedAddChild uses the FindOfNext rule to insert an item after any items equal to it. The list
 * is passed in on each call, so the class holds no items itself. The results hold only if the list
 * is already sorted by ChildCompare.
 */
using System.Collections.Generic;

namespace JalvoRia.Xlsx
{
    /// <summary>
    /// 並べて保持するリストの二分探索と挿入
    /// </summary>
    internal class SortArray<T> : XlsxDisposable
    {
        protected override void Dispose(bool disposing)
        {
            // There are no resources to release, so Dispose only sets the flag.
            this.disposed = true;
        }

        /// <summary>
        /// 比較（item1 が小さいとき負、等しいとき 0、大きいとき正）
        /// </summary>
        internal virtual int ChildCompare(T item1, T item2)
        {
            // The base comparison calls every pair equal. FindOfNext then finds no place and
            // SortedAddChild only appends, so ordering needs an override.
            return 0;
        }

        /// <summary>
        /// FindOnly: 一致した位置（無ければ -1）
        /// FindOfStartPos: item 以上の最初の位置（無ければ -1）
        /// FindOfNext: item より大きい最初の位置（無ければ -1）
        /// </summary>
        internal int BinarySearch(T item, SearchMode mode, List<T> list)
        {
            int low = 0;
            int high = list.Count;

            // Upper bound: the search moves past items equal to item. For compared values
            // [1,3,3,5] and item 3, low goes 0 to 3 and the result is 3. Item 6 runs off the end
            // and gives -1.
            if (mode == SearchMode.FindOfNext)
            {
                while (low < high)
                {
                    int mid = (low + high) / 2;
                    if (ChildCompare(list[mid], item) <= 0)
                    {
                        low = mid + 1;
                    }
                    else
                    {
                        high = mid;
                    }
                }
                return low < list.Count ? low : -1;
            }

            // Lower bound, shared by the other two modes. With [1,3,3,5] and item 3 it stops at 1;
            // with item 4 it stops at 3, which FindOnly then rejects as not equal.
            while (low < high)
            {
                int mid = (low + high) / 2;
                if (ChildCompare(list[mid], item) < 0)
                {
                    low = mid + 1;
                }
                else
                {
                    high = mid;
                }
            }

            // Every item is less than item, so there is no position to return; an empty list also
            // lands here.
            if (low >= list.Count)
            {
                return -1;
            }

            if (mode == SearchMode.FindOnly && ChildCompare(list[low], item) != 0)
            {
                return -1;
            }

            return low;
        }

        /// <summary>
        /// 並びを崩さない位置に追加し、その位置を返す
        /// </summary>
        internal int SortedAddChild(T item, List<T> list)
        {
            // A result of -1 means every item compares less than or equal, so the item goes at the
            // end. Otherwise it goes before the first greater item, which keeps equal items in
            // insertion order.
            int no = BinarySearch(item, SearchMode.FindOfNext, list);
            if (no < 0)
            {
                list.Add(item);
                return list.Count - 1;
            }
            list.Insert(no, item);
            return no;
        }
    }
}
