/*
 * Orders items first by their default comparison and then by their position in a reference list.
 * Items that compare equal, cannot be compared, or whose comparison throws ArgumentException still
 * get a definite order. Once the list is set in the constructor it is never replaced, but it is
 * read on every tie, so the order only stays stable while the list's contents stay the same. The
 * non-generic Compare lets a ListCollectionView use the class as its CustomSort.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace FenraNo
{
  /// <summary>
  /// Comparer, der erst die Standard-Vergleichsoperation verwendet und nur im Fehler- oder Gleichheitsfalls aus dem <see cref="_sourceCollection"/> die jeweiligen Indizes vergleicht.
  /// </summary>
  /// <typeparam name="TItem">Der Typ der Elemente der Collection</typeparam>
  /// <remarks>
  /// Verwendungszweck ist z.B., dass man in Dialogen Elemente kombinieren kann, dabei aber flexibel (trotzdem stabil) bleibt, solange die Quellcollection konstant bleibt
  /// </remarks>
  /// <example>
  /// Anwendung z.B.:
  /// <code>
  /// // init e.g. from within OnInitialized() of the dialog
  /// this.FilteredCollection = System.Windows.Data.CollectionViewSource.GetDefaultView(this.FilterProperties) as System.Windows.Data.ListCollectionView;
  /// this.FilteredCollection.CustomSort = new SiCDefaultThenSourceIndexComparer<ItemType>(this.VisitFilterSetProperties);
  /// this.FilteredCollection.SortDescriptions.Add(new System.ComponentModel.SortDescription("Identifier", System.ComponentModel.ListSortDirection.Ascending));
  ///
  /// // where ItemType has a comparable property "Identifier"
  /// </code>
  /// </example>
  public class SiCDefaultThenSourceIndexComparer<TItem> : IComparer<TItem>, IComparer where TItem : class
  {
    /// <summary>
    /// Held by reference, not copied, so adding, removing or reordering items in the list changes
    /// how later ties are broken.
    /// </summary>
    private IList<TItem> _sourceCollection = null;

    /// <summary>
    /// Initialisiert die Instanz von <see cref="SiCDefaultThenSourceIndexComparer{TItem}"/>.
    /// </summary>
    /// <param name="sourceCollection">Zu zu benutzende Referenzliste, falls die Standard-Vergleichsoperationen fehlschlägt oder Gleichheit ermittelt wird</param>
    /// <exception cref="System.ArgumentNullException"><paramref name="sourceCollection"/> ist <c>null</c>.</exception>
    public SiCDefaultThenSourceIndexComparer(IList<TItem> sourceCollection)
    {
      if (sourceCollection == null)
      {
        throw new ArgumentNullException("sourceCollection");
      }

      _sourceCollection = sourceCollection;
    }

    /// <summary>
    /// Führt einen Vergleich des Standard-Vergleichsoperators durch bzw. des Referenziellen Vergleichs in <see cref="_sourceCollection"/>, falls Fehler im Standard-Vergleichsoperator oder Gleichheit ermittelt wird.
    /// </summary>
    /// <param name="x">Das erste zu vergleichende Objekt.</param>
    /// <param name="y">Das zweite zu vergleichende Objekt.</param>
    /// <returns>
    /// Kleiner 0, wenn <paramref name="x"/> kleiner als <paramref name="y"/> ist.
    /// Zero, wenn <paramref name="x"/> gleich <paramref name="y"/> ist.
    /// Größer als 0, wenn <paramref name="x"/> größer als <paramref name="y"/> ist.
    /// </returns>
    public int Compare(TItem x, TItem y)
    {
      int retValue = 0;

      try
      {
        // Both items must implement the same interface; if only one is comparable, or either is
        // null, retValue stays 0 and the list position decides.
        if ((((x as IComparable) != null) && ((y as IComparable) != null)) ||
            (((x as IComparable<TItem>) != null) && ((y as IComparable<TItem>) != null)))
        {
          retValue = Comparer<TItem>.Default.Compare(x, y);
        }
      }
      catch (ArgumentException)
      {
        // Um einen möglichen Vergleichsfehler abzufangen
      }

      // Zero here covers a real tie, a skipped comparison and a caught ArgumentException alike,
      // and all three are resolved by position.
      if (retValue == 0)
      {
        // IndexOf returns -1 for items not in the list, so such items sort before every listed
        // item, and two unlisted items stay equal.
        int xIndex = _sourceCollection.IndexOf(x);
        int yIndex = _sourceCollection.IndexOf(y);

        // Example: with the list [a, b, c] and a and c equal by default, the indexes 0 and 2 give
        // -1, so a comes first.
        retValue = xIndex.CompareTo(yIndex);
      }

      return retValue;
    }

    int IComparer.Compare(object x, object y)
    {
      // An object that is not a TItem becomes null; it skips the default comparison and is placed
      // by IndexOf(null), at the first null entry or at -1.
      return Compare(x as TItem, y as TItem);
    }
  }
}
