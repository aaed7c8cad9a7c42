/*
 * Sorts a list in place by bubble sort, using each element's IComparable. An element that does not
 * implement IComparable causes an InvalidCastException.
 */
using System;
using System.Collections.Generic;

namespace Component.BibleManager.Data
{
    public static class ListExtension
    {
        public static void BubbleSort<T>(this IList<T> o)
        {
            for (int i = o.Count - 1; i >= 0; i--)
            {
                for (int j = 1; j <= i; j++)
                {
                    T o1 = o[j - 1];
                    T o2 = o[j];

                    if (((IComparable)o1).CompareTo(o2) > 0)
                    {
                        // Removing o1 from j-1 shifts o2 down into that slot, and inserting o1 at
                        // j completes the swap. For example, [3,1] becomes [1] and then [1,3].
                        o.Remove(o1);
                        o.Insert(j, o1);
                    }
                }
            }
        }
    }
}
