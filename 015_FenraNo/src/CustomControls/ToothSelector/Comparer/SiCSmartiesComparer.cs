/*
 * Compares tooth codes where a value of 100 or more packs two codes, such as 1112 holding 11 and
 * 12. The chart order is quadrants 1, 2, 4, 3, running 18→11, 21→28, 48→41, 31→38.
 */
using System;
using System.Collections.Generic;

namespace FenraNo.CustomControls.ToothSelector.Comparer
{
    public class SiCSmartiesComparer : IComparer<Int32>
    {
        public int Compare(int x, int y)
        {
            // Two packed values compare by their first codes. Against a plain code, a packed value
            // uses its second code unless that equals the plain one: e.g. 1112 vs 12 compares 11
            // with 12, and 1112 vs 13 compares 12 with 13.
            if ((x / 100 > 0) && (y / 100 > 0))
                return ToothCompare((x / 100), (y / 100));
   
            else if ((x / 100 > 0) && (y / 100 == 0))
                return ToothCompare(((x % 100) == y) ? (x / 100) : (x % 100), y);

            else if ((x / 100 == 0) && (y / 100 > 0))
                return ToothCompare(x, ((y % 100) == x) ? (y / 100) : (y % 100));

            else
                return ToothCompare(x, y);
        }

        private int ToothCompare(int x, int y)
        {
            if ((x / 10) > (y / 10))
            {
                // Quadrant 4 sorts before quadrant 3; all other quadrant pairs compare by number.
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
                    // Positions descend in quadrants 1 and 4 and ascend in 2 and 3.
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
