/*
 * Keeps an ordered collection of UIElements in step with a layer source. Each element becomes a
 * logical child of the source and is placed in the list the source's GetLayerOf returns for it, at
 * a position that follows its order in this collection. The change handler updates logical
 * children and layer lists before the base class raises the event, so listeners see layers that
 * are already updated. GroupItems and GroupItem place all elements again, or one element, for when
 * the layer an element belongs to may have changed.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;

namespace FenraNo.Collections
{
    public class SiCLayerItemsCollection : ObservableCollection<UIElement>
    {
        private SiILayerSource layerSource;
        public SiCLayerItemsCollection(SiILayerSource layerSource)
        {
            this.layerSource = layerSource;
        }

        protected override void ClearItems()
        {
            foreach (var oldItem in this)
            {
                this.layerSource.RemoveLogicalChild(oldItem);
            }
            base.ClearItems();
        }

        protected override void OnCollectionChanged(System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            NotifyCollectionChangedAction action = e.Action;
            switch (action)
            {
                case NotifyCollectionChangedAction.Add:
                    foreach (var newItem in e.NewItems)
                    {
                        this.layerSource.AddLogicalChild(newItem);
                    }
                    AddList(e.NewItems, e.NewStartingIndex);
                    break;
                case NotifyCollectionChangedAction.Replace:
                    // Old items leave their layers before the new ones are placed at the same
                    // index, so each insert position is computed against the updated layers.
                    RemoveList(e.OldItems, e.OldStartingIndex);
                    AddList(e.NewItems, e.NewStartingIndex);
                    foreach (var oldItem in e.OldItems)
                    {
                        this.layerSource.RemoveLogicalChild(oldItem);
                    }
                    foreach (var newItem in e.NewItems)
                    {
                        this.layerSource.AddLogicalChild(newItem);
                    }
                    break;
                // A move keeps logical parentage and only changes layer positions.
                case NotifyCollectionChangedAction.Move:
                    RemoveList(e.OldItems, e.OldStartingIndex);
                    AddList(e.NewItems, e.NewStartingIndex);
                    break;
                case NotifyCollectionChangedAction.Remove:
                    foreach (var oldItem in e.OldItems)
                    {
                        this.layerSource.RemoveLogicalChild(oldItem);
                    }
                    RemoveList(e.OldItems, e.OldStartingIndex);
                    break;
                case NotifyCollectionChangedAction.Reset:
                    // A Reset can arrive without old items, hence the null check; every layer is
                    // emptied in either case.
                    if (e.OldItems != null)
                    {
                        foreach (var oldItem in e.OldItems)
                        {
                            this.layerSource.RemoveLogicalChild(oldItem);
                        }
                    }
                    ClearLayers();
                    break;
            }

            base.OnCollectionChanged(e);
        }

        /// <summary>
        /// Empties every non-null layer of the source, whatever it contains.
        /// </summary>
        private void ClearLayers()
        {
            IList<System.Collections.IList> layers = this.layerSource.Layers;
            if (layers != null)
            {
                foreach (System.Collections.IList layer in layers)
                {
                    if (layer != null)
                    {
                        layer.Clear();
                    }
                }
            }
        }

        /// <summary>
        /// Empties all layers, then places every element again from index 0.
        /// </summary>
        public void GroupItems()
        {
            ClearLayers();
            AddList(this, 0);
        }
        /// <summary>
        /// Throws for null or for an element not in this collection; otherwise takes the element
        /// out of whichever layer holds it and adds it to the layer GetLayerOf returns now.
        /// </summary>
        public void GroupItem(UIElement uie)
        {
            if (uie == null)
                throw new ArgumentNullException("uie");
            int index = this.IndexOf(uie);
            if (index < 0)
                throw new ArgumentOutOfRangeException("The UIElement is not in this list");

            UIElement[] tempList = new UIElement[] { uie };
            RemoveList(tempList, index);
            AddList(tempList, index);
        }

        /// <summary>
        /// i + startIndex is the item's index in this collection; items that are not UIElements, or
        /// for which GetLayerOf returns null, are skipped.
        /// </summary>
        private void AddList(System.Collections.IList items, int startIndex)
        {
            for (int i = 0, n = items.Count; i < n; i++)
            {
                UIElement item = items[i] as UIElement;
                if (item != null)
                {
                    System.Collections.IList layer = this.layerSource.GetLayerOf(item);
                    if (layer != null)
                    {
                        AddToLayer(layer, i + startIndex, item);
                    }
                }
            }
        }

        /// <summary>
        /// Scans this collection from the end, and each element found in the layer sets index to
        /// its layer position. The scan stops at the first such element that comes before itemIndex
        /// and inserts just after it. If only later elements are in the layer, the item goes before
        /// the earliest one; if none are, it is appended. For example, with collection [A, B, C]
        /// and a layer holding A at 0 and C at 1, adding B (itemIndex 1) finds C at 1, skips B,
        /// then finds A at 0 and inserts B at 1.
        /// </summary>
        protected virtual void AddToLayer(System.Collections.IList layer, int itemIndex, UIElement item)
        {
            if (layer.Count == 0)
            {
                layer.Add(item);
            }
            else
            {
                int index = -1;
                for (int i = this.Count - 1; i >= 0; i--)
                {
                    int subIndex = layer.IndexOf(this[i]);
                    /// 可以放置的位置在元素的子元素后面
                    if (subIndex >= 0)
                    {
                        index = subIndex;
                        /// 如果控件得到的顺序应该比元素的子元素更靠后，那么就放置到子元素后面
                        if (i < itemIndex)
                        {
                            index++;
                            break;
                        }
                    }
                }
                if (index >= 0)
                {
                    layer.Insert(index, item);
                }
                else
                {
                    layer.Add(item);
                }
            }
        }

        /// <summary>
        /// Walks the items backwards, with i as each item's index in this collection; each item is
        /// removed from the first layer that contains it.
        /// </summary>
        private void RemoveList(System.Collections.IList items, int startIndex)
        {
            for (int i = startIndex + items.Count - 1; i >= startIndex; i--)
            {
                object item = items[i - startIndex];
                foreach (System.Collections.IList layer in this.layerSource.Layers)
                {
                    int layerIndex = layer.IndexOf(item);
                    if (layerIndex >= 0)
                    {
                        layer.RemoveAt(layerIndex);
                        break;
                    }
                }
            }
        }
    }
}
