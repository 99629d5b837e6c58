/*
 * Orders tooth codes according to the public IsMultiQuadrant flag and the odontogram type held
 * statically on SiCToothSelectorController; SiCBridgeSorter builds on this ordering.
 */
using System;
using System.Collections.Generic;

using FenraNo.CustomControls.ToothSelector.Model;

namespace FenraNo.CustomControls.ToothSelector.Comparer
{
    public class SiCToothSorter : IComparer<Int32>
    {
        public bool IsMultiQuadrant = false;
        
        /// <summary>
        /// Reads shared static state, so every sorter sees a change of ToothFormType at once.
        /// </summary>
        public static bool IsInternational()
        {
            if (SiCToothSelectorController.ToothFormType == SiEOdontogramType.eOT_International)
                return true;
            return false;
        }

        public int Compare(int x, int y)
        {
            // Chart order: quadrants 1 to 4 ascending, with positions descending in 1 and 3 and
            // ascending in 2 and 4, giving 18→11, 21→28, 38→31, 41→48.
            if (IsMultiQuadrant || !IsInternational())
            {
                if ((x / 10) > (y / 10))
                    return 1;
                if ((x / 10) < (y / 10))
                    return -1;
                if ((x / 10) == (y / 10))
                {
                    if ((x % 10) > (y % 10))
                    {
                        if ((x / 10 == 1) || (x / 10 == 3))
                            return -1;
                        else
                            return 1;
                    }
                    if ((x % 10) < (y % 10))
                    {
                        if ((x / 10 == 1) || (x / 10 == 3))
                            return 1;
                        else
                            return -1;
                    }

                    return 0;
                }
            }
            else
            {
                // International single-quadrant mode compares the raw numbers, so 11 precedes 18.
                if (x > y)
                    return 1;
                if (x < y)
                    return -1;
                return 0;
            }

            return 0;
        }
    }
}
