/*
 * Keeps a dependency object's position anchors attached to it: an insert attaches the anchor, a
 * removal detaches it, and a replacement detaches the old one before attaching the new. Anchors
 * marked Fixed cannot be removed or replaced, and Clear skips them instead of throwing. An insert
 * whose key pattern exactly matches an existing anchor is rejected, using the same FindAnchor
 * lookup the assembly uses elsewhere.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;

namespace FenraNo.Position
{
    public class SiCPositionAnchorCollection : Collection<SiCPositionAnchor>
    {
        /// <summary>
        /// Element every anchor is attached to; CheckItem treats null here as a disposed
        /// collection.
        /// </summary>
        private DependencyObject associatedElement;

        internal SiCPositionAnchorCollection(DependencyObject associatedElement)
        {
            this.associatedElement = associatedElement;
        }

        /// <summary>
        /// Walks from the end so removing index i never shifts indices still to visit; RemoveAt
        /// goes through RemoveItem, so each removed anchor is detached, e.g. [A, Fixed B, C] leaves
        /// [B].
        /// </summary>
        protected override void ClearItems()
        {
            // Fixed; Readonly items could not be deleted
            for (int i = Count - 1; i >= 0; i--)
            {
                SiCPositionAnchor item = (SiCPositionAnchor)base[i];
                if (!item.Fixed)
                {
                    RemoveAt(i);
                }
            }
        }

        protected override void RemoveItem(int index)
        {
            SiCPositionAnchor item = base[index];
            if (item.Fixed)
                throw new ArgumentException(string.Format("SiCPositionAnchor {0} is readonly", item));
            item.Detach(associatedElement);
            base.RemoveItem(index);
        }

        protected override void InsertItem(int index, SiCPositionAnchor item)
        {
            CheckItem(item);

            // The exact-match duplicate check runs before anything is inserted or attached, so a
            // rejected item leaves the collection unchanged.
            if (FindAnchor(item.KeyPattern, true) != null)
            {
                throw new ArgumentException(string.Format("item '{0}' is always in SiCPositionAnchorCollection of '{1}'", item.KeyPattern, SiCWpfTools.GetName(associatedElement, true)));
            }

            base.InsertItem(index, item);
            item.Attach(associatedElement);
        }

        protected override void SetItem(int index, SiCPositionAnchor item)
        {
            CheckItem(item);
            SiCPositionAnchor oldItem = base[index];

            // Reassigning the same anchor skips the detach and re-attach entirely.
            if (oldItem == item)
                return; // nichts machen

            // vorher entfernen
            if (oldItem.Fixed)
                throw new ArgumentException(string.Format("SiCPositionAnchor {0} is readonly", oldItem));
            oldItem.Detach(associatedElement);

            // Neuzuweisung
            base.SetItem(index, item);
            item.Attach(associatedElement);
        }

        private void CheckItem(SiCPositionAnchor item)
        {
            if (associatedElement == null)
            {
                throw new ObjectDisposedException("SiCPositionAnchorCollection");
            }

            if (item == null)
            {
                throw new ArgumentNullException("item", string.Format("'item' is null by Set/Insert in  of '{0}'", SiCWpfTools.GetName(associatedElement, true)));
            }
        }

        internal SiCPositionAnchor FindAnchor(SiIPositionKey key, bool compareExact)
        {
            // Scans backwards, so when several patterns match, the anchor latest in the list is
            // returned.
            for (int i = Count - 1; i >= 0; i--)
            {
                SiCPositionAnchor anchor = (SiCPositionAnchor)base[i];
                if (key.IsMatchTo(anchor.KeyPattern, compareExact))
                {
                    return anchor;
                }
            }
            return null;
        }
    }
}
