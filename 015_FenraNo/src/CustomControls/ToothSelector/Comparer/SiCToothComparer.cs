/*
 * Orders two-digit tooth codes by quadrant 1, 2, 4, 3. Within a quadrant, positions descend in 1
 * and 4 and ascend in 2 and 3, giving 18→11, 21→28, 48→41, 31→38; equal tens and units compare
 * equal.
 */
using System;
using System.Collections.Generic;

namespace FenraNo.CustomControls.ToothSelector.Comparer
{
    public class SiCToothComparer : IComparer<Int32>
    {
        public int Compare(int x, int y)
        {
            if ((x / 10) > (y / 10))
            {
                // Only the 4-versus-3 pair reverses the numeric quadrant order.
                if (((x / 10) == 4) && ((y / 10) == 3))
                    return -1;
                else
                    return 1;
            }
            if ((x / 10) < (y / 10))
            {
                if (((x / 10) == 3) && ((y / 10) == 4))
                    return 1;
                else
                    return -1;
            }
            if ((x / 10) == (y / 10))
            {
                if ((x % 10) > (y % 10))
                {
                    if ((x / 10 == 1) || (x / 10 == 4))
                        return -1;
                    else
                        return 1;
                }
                if ((x % 10) < (y % 10))
                {
                    if ((x / 10 == 1) || (x / 10 == 4))
                        return 1;
                    else
                        return -1;
                }
            }

            return 0;
        }
    }
}
