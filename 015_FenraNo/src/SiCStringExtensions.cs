/*
 * Adds string checks as extension methods. ContainsPlaceholders looks for composite-format
 * placeholders with a regular expression that is built on first use and kept in a static field.
 * IsNullOrEmpty and IsNullOrWhiteSpace forward to the String methods of the same names so that
 * they can be called on a string instance, including a null one.
 */
using System;
using System.Text.RegularExpressions;
using System.Text;

namespace FenraNo
{
  /// <summary>
  /// Statische Klasse, welche einige Erweiterungen für den Typ <see cref="string"/> liefert.
  /// </summary>
  public static class SiCStringExtensions
  {
    // Platzhalter auf der Form {\d} oder {\d:FormatString}, wobei \d eine oder mehrere Ziffern steht
    private static Regex _placeholderRegex;

    /// <summary>
    /// Definiert ob <paramref name="format"/> dadrin auch Platzhalter (auf der Form {n}) enthält.
    /// </summary>
    /// <returns><c>true</c> wenn <paramref name="format"/> einen Platzhalter enthält; ansonsten <c>false</c>.</returns>
    public static bool ContainsPlaceholders(this string format)
    {
      bool ret = false;

      // Null, empty or whitespace-only input returns false without building the regex.
      if (!String.IsNullOrWhiteSpace(format))
      {
        // Built lazily with no locking; if two threads race, each builds and assigns an equivalent
        // pattern, and the last assignment is the one kept.
        if (_placeholderRegex == null)
        {
          StringBuilder builder = new StringBuilder();
          builder.Append("\\{");
          builder.Append("[0-9]+");
          builder.Append("(\\:[^\\}]+)?");
          // The finished pattern needs a brace, one or more digits, an optional colon followed by
          // at least one non-brace character, and a closing brace. Example: "{0}" and "{12:N2}"
          // match, but "{name}" and "{0:}" do not. Doubled braces are not treated as escapes, so
          // "{{0}}" also matches.
          builder.Append("\\}");

          _placeholderRegex = new Regex(builder.ToString());
        }

        ret = _placeholderRegex.IsMatch(format);
      }

      return ret;
    }

    /// <summary>
    /// Zeigt an, ob es sich bei der angegebenen Zeichenfolge um einen Nullverweis oder eine leere Zeichenkette handelt.
    /// </summary>
    /// <param name="value">Eine zu testende Zeichenfolge</param>
    /// <returns><c>true</c> wenn der <paramref name="value"/> Nullverweis ist oder eine leeren Zeichenfolge darstellt; ansonsten <c>false</c>.</returns>
    public static bool IsNullOrEmpty(this string value)
    {
      return String.IsNullOrEmpty(value);
    }

    /// <summary>
    /// Zeigt an, ob die angegebene Zeichenfolge NULL, leer, oder nur Leerzeichen ist.
    /// </summary>
    /// <param name="value">Eine Zeichenfolge.</param>
    /// <returns><c>true</c> wenn der <paramref name="value"/> NULL ist oder <see cref="String.Empty"/> bzw. eine nur aus Leerzeichen bestehende Zeichenfolgen darstellt; ansonsten <c>false</c>.</returns>
    public static bool IsNullOrWhiteSpace(this string value)
    {
      return String.IsNullOrWhiteSpace(value);
    }
  }
}
