/*
 * Carries both sides of a current-item change, the previous and new item with their position
 * indexes, as read-only data for event handlers; the constructor takes the old values before the
 * new ones.
 */
using System;

namespace FenraNo.Collections
{
    public class SiCCurrentItemChangedEventArgs<TCurrentType> : EventArgs
    {
        #region Properties
        public TCurrentType OldCurrentItem { get; private set; }
        public TCurrentType CurrentItem { get; private set; }
        public int OldCurrentPositionIndex { get; private set; }
        public int CurrentPositionIndex { get; private set; }
        #endregion

        #region Constructors
        public SiCCurrentItemChangedEventArgs(TCurrentType oldItem, TCurrentType newItem, int oldIndex, int newIndex)
            : base()
        {
            OldCurrentItem = oldItem;
            CurrentItem = newItem;
            OldCurrentPositionIndex = oldIndex;
            CurrentPositionIndex = newIndex;
        }
        #endregion
    }
}
