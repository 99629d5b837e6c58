/*
 * Provides double comparisons that treat values as equal when they differ by less than a tolerance
 * scaled to their size. AreClose holds the tolerance rule. GreaterThanOrClose and LessThanOrClose
 * each try the strict comparison first and fall back to AreClose.
 */
using System;

namespace FenraNo
{
  /// <summary>
  /// Statische Klasse, welche einige Erweiterungen für den Typ <see cref="double"/> liefert.
  /// </summary>
  public static class SiCDoubleExtensions
  {
    /// <summary>
    /// Epsilon value for be used in double comparisons.
    /// 2.2204460492503131e-016 is the machine epsilon of double.
    /// </summary>
    internal const double EPSILON = 2.220446049250313E-16;
    
    /// <summary>
    /// Definiert ob <paramref name="value1"/> größer oder nahe (Nahe ± <see cref="EPSILON"/>) an <paramref name="value2"/> ist.
    /// </summary>
    /// <returns><c>true</c> wenn <paramref name="value1"/> größer oder nahe (Nahe ± <see cref="EPSILON"/>) an <paramref name="value2"/> ist; ansonsten <c>false</c>.</returns>
    public static bool GreaterThanOrClose(this double value1, double value2)
    {
      // The strict comparison runs first, so clearly larger values return without computing the
      // tolerance.
      return value1 > value2 || AreClose(value1, value2);
    }

    /// <summary>
    /// Definiert ob <paramref name="value1"/> nahe (Nahe ± <see cref="EPSILON"/>) an <paramref name="value2"/> ist.
    /// </summary>
    /// <returns><c>true</c> wenn <paramref name="value1"/> nahe (Nahe ± <see cref="EPSILON"/>) an <paramref name="value2"/> ist; ansonsten <c>false</c>.</returns>
    public static bool AreClose(this double value1, double value2)
    {
      bool ret = false;

      // in case they are Infinity. You need to compare in a case both are PositiveInfinity or both are NegativeInfinity.
      if (value1 == value2)
      {
        ret = true;
      }
      else
      {
        // The tolerance grows with the size of the values, and the 10.0 keeps it above zero near
        // the origin. Example: 1.0 against 1.0 + 1e-15 gives eps of about 12 × 2.22e-16 ≈ 2.7e-15,
        // and the delta of about 1e-15 lies inside it. For 1e6 against 1e6 + 1e-9, eps ≈ 4.4e-10,
        // and the delta of 1e-9 lies outside it.
        double eps = ((Math.Abs(value1) + Math.Abs(value2)) + 10.0) * SiCDoubleExtensions.EPSILON;
        double delta = value1 - value2;
        // Both bounds are strict, so a delta exactly equal to eps counts as not close.
        ret = (-eps < delta) && (eps > delta);
      }

      return ret;
    }

    /// <summary>
    /// Definiert ob <paramref name="value1"/> kleiner oder nahe (Nahe ± <see cref="EPSILON"/>) an <paramref name="value2"/> ist.
    /// </summary>
    /// <returns><c>true</c> wenn <paramref name="value1"/> kleiner oder nahe (Nahe ± <see cref="EPSILON"/>) an <paramref name="value2"/> ist; ansonsten <c>false</c>.</returns>
    public static bool LessThanOrClose(this double value1, double value2)
    {
      return value1 < value2 || AreClose(value1, value2);
    }
  }
}
