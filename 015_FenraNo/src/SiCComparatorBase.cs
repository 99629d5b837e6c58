using System.Collections;
using System.ComponentModel;
using System;

namespace FenraNo
{
  /// <summary>
  /// Basisklasse für einen Sortier Comparer für den Controls Grid
  /// </summary>
  public abstract class SiCComparatorBase : IComparer
  {
    /// <summary>
    /// Sortier Richtung
    /// </summary>
    public ListSortDirection SortDirection { get; set; }

    /// <summary>
    /// Wert des Feldes in dem sortiert wird.
    /// </summary>
    public string PropertyName { get; set; }

    /// <summary>
    /// Ermittelt aus den Objekten x und y die Objekte, die zum Vergleichen genutzt werden sollen.
    /// </summary>
    /// <param name="x">Das erste zu vergleichende Datenobjekt (Entweder das Binding Objekt oder, falls <see cref="PropertyName"/> gesetzt ist, das Property-Content-Object)</param>
    /// <param name="y">Das zweite zu vergleichende Datenobjekt (Entweder das Binding Objekt oder, falls <see cref="PropertyName"/> gesetzt ist, das Property-Content-Object)</param>
    /// <returns>Die gefunden Objekte, die nun anstelle der übergebenen Objekte genutzt werden sollen.</returns>
    protected abstract object[] GetSourceObjects(object x, object y);

    /// <summary>
    /// Vergleichsmethode. Kann von vererbenden Klassen überschrieben werden, wenn die Klasse <see cref="SiCComparatorBase"/> bereits vom Framework ein anderes Objekt erbt.
    /// </summary>
    /// <param name="x">Das linke Vergleichsobjekt</param>
    /// <param name="y">Das rechte Vergleichsobjekt</param>
    /// <returns>0, falls x und y gleich sind, -1 falls x kleiner als y ist, 1 falls x größer als y ist.</returns>
    public abstract int Compare(object x, object y);

  }
}
