/*
 * Orders the restoration elements of a bridge by tooth position, reusing the integer tooth
 * ordering inherited from SiCToothSorter. Before comparing, each element's tooth number is
 * resolved. A value that is not a two-digit quadrant/position code is replaced by the earliest
 * code found in the RestorationElementID text, and the result is written back onto the element.
 * Elements at the same tooth are then separated by connector flag and SortPriority, and connector
 * placement depends on the odontogram mode.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;

using FenraNo.CustomControls.ToothSelector.Model;

namespace FenraNo.CustomControls.ToothSelector.Comparer
{
    public class SiCBridgeSorter : SiCToothSorter, IComparer<SiCToothSelectorController.SiCRestorationElementInfo>
    {
        private int GetToothNumber(SiCToothSelectorController.SiCRestorationElementInfo x)
        {
            int toothNumber = x.ToothNumber;
            // Valid codes have a first digit 1–4 and a second digit 1–8; e.g. 0, 10 or 49 fail and
            // trigger the search.
            if (!Regex.IsMatch(toothNumber.ToString(), @"^[1-4][1-8]$"))
            {
                MatchCollection mc = Regex.Matches(x.RestorationElementID, @"[1-4][1-8] ");

                if (mc.Count > 0)
                {
                    int min = 99;
                    foreach (var m in mc)
                    {
                        // int.Parse accepts the trailing space captured by the pattern. The
                        // starting 99 orders after any code, so the first match is always taken;
                        // 32 replaces min only as that first candidate.
                        int cmp = int.Parse(m.ToString());
                        if (Compare(min, cmp) > 0)
                        {
                            if ((cmp != 32) || (min == 99))
                                min = cmp;
                        }
                    }

                    if (Regex.IsMatch(min.ToString(), @"^[1-4][1-8]$"))
                        toothNumber = min;
                }
            }

            return toothNumber;
        }

        public int Compare(SiCToothSelectorController.SiCRestorationElementInfo x, SiCToothSelectorController.SiCRestorationElementInfo y)
        {
            // Both elements get their resolved numbers written back, so sorting changes
            // ToothNumber on the elements.
            x.ToothNumber = GetToothNumber(x);
            y.ToothNumber = GetToothNumber(y);

            // Non-positive tooth numbers sort before all others and tie with each other.
            if (x.ToothNumber <= 0)
                return (y.ToothNumber <= 0) ? 0 : -1;
            if (y.ToothNumber <= 0)
                return 1;

            int odcmp = Compare(x.ToothNumber, y.ToothNumber);
            if (odcmp == 0)
            {
                if (IsMultiQuadrant)
                {
                    if (x.IsConnector != y.IsConnector)
                        return x.IsConnector ? 1 : -1;
                    if (x.SortPriority != y.SortPriority)
                        return (x.SortPriority > y.SortPriority) ? 1 : -1;
                }
                else if (SiCToothSorter.IsInternational())
                {
                    // In international single-quadrant mode, connectors go before the tooth in
                    // quadrants 1 and 3 and after it in 2 and 4; other quadrants fall through to
                    // the tie from odcmp.
                    if (x.IsConnector != y.IsConnector)
                    {
                        int quadrant = x.ToothNumber / 10;
                        if (quadrant == 1 || quadrant == 3)
                            return x.IsConnector ? -1 : 1;
                        if (quadrant == 2 || quadrant == 4)
                            return x.IsConnector ? 1 : -1;
                    }
                    else if (x.SortPriority != y.SortPriority)
                        return (x.SortPriority > y.SortPriority) ? 1 : -1;
                }
                else
                {
                    // Otherwise, connectors follow non-connectors, and a lower SortPriority comes
                    // first.
                    if (x.IsConnector != y.IsConnector)
                        return x.IsConnector ? 1 : -1;
                    if (x.SortPriority != y.SortPriority)
                        return (x.SortPriority > y.SortPriority) ? 1 : -1;
                }
            }

            return odcmp;
        }
    }
}
