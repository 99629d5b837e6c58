/*
 * Lets position anchors be built from strings, position keys or values whose converter yields a
 * position key, and groups the context nodes whose anchors carry a position key. The group stores
 * its nodes in an observable dictionary keyed by each anchor's trimmed key text, and raises an
 * "Item[]" property change whenever that dictionary changes so indexer bindings refresh. Each
 * attribution pass walks all anchors known to the context manager, registers nodes for matching
 * ones, and drops nodes whose anchors no longer match. A node's content is placed at its anchor's
 * SelectionPosition.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Globalization;
using System.Reflection;
using System.Windows;

namespace FenraNo.Position
{
    public class SiCPositionAnchorConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            // Strings and any position key type are accepted directly; other types qualify only if
            // their own converter can produce a position key.
            if ((sourceType == typeof(String)) || typeof(SiIPositionKey).IsAssignableFrom(sourceType))
                return true;
            TypeConverter converter = TypeDescriptor.GetConverter(sourceType);
            if ((converter != null) && converter.CanConvertTo(context, typeof(SiIPositionKey)))
                return true;
            return base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            // Checks run in order: an existing anchor is returned unchanged, an InstanceDescriptor
            // is invoked, a string is wrapped as a key and then as an anchor, and anything else is
            // first converted to a position key.
            if (value is SiCPositionAnchor)
                return value;
            if (value is InstanceDescriptor)
                return ((InstanceDescriptor)value).Invoke();
            if (value is string)
            {
                return new SiCPositionAnchor(new SiCPositionKey(value));
            }
            TypeConverter converter = TypeDescriptor.GetConverter(value);
            if ((converter != null) && converter.CanConvertTo(context, typeof(SiIPositionKey)))
                value = converter.ConvertTo(context, culture, value, typeof(SiIPositionKey));
            if (value is SiIPositionKey)
                return new SiCPositionAnchor((SiIPositionKey)value);

            // Reached only when no path produced an anchor; the base converter then reports the
            // value as unsupported.
            return base.ConvertFrom(context, culture, value);
        }
    }

    public class SiCPositionFollowerGroup : FenraNo.ContextFx.SiCContextGroupBase
    {
        /// <summary>
        /// Exposes the dictionary's values as a writable collection, deriving each node's
        /// dictionary key from its anchor when it is added.
        /// </summary>
        private class NodeCollection : Collections.SiCWritableDictionaryValuesCollection<string, FenraNo.ContextFx.SiCContextNode>
        {
            /// <summary>
            /// Only ever increases, so generated keys such as "_Key_0" and "_Key_1" are not reused
            /// after a removal.
            /// </summary>
            int _keyCount = 0;
            public NodeCollection(System.Collections.Generic.IDictionary<string, FenraNo.ContextFx.SiCContextNode> dictionary)
                : base(dictionary)
            { }

            public override void Add(FenraNo.ContextFx.SiCContextNode item)
            {
                SiCPositionAnchor posAnchor = item.Anchor as SiCPositionAnchor;
                string key = null;
                if (posAnchor != null)
                {
                    SiCPositionKey posKey = posAnchor.KeyPattern as SiCPositionKey;
                    if (posKey != null)
                        key = Convert.ToString(posKey.KeyObject).Trim();
                }
                // Covers a non-position anchor, a non-position key pattern, and a key whose text
                // is empty.
                if (String.IsNullOrEmpty(key))
                    key = "_Key_" + _keyCount++;
                Dictionary.Add(key, item);
            }

            public override bool Remove(FenraNo.ContextFx.SiCContextNode item)
            {
                // Finds the node by reference, because its key cannot be rebuilt from the node
                // itself.
                foreach (var kvp in Dictionary)
                {
                    if (kvp.Value == item)
                    {
                        // Returning here stops the enumeration right after the dictionary is
                        // changed.
                        return ((System.Collections.Generic.ICollection<System.Collections.Generic.KeyValuePair<string, FenraNo.ContextFx.SiCContextNode>>)Dictionary).Remove(kvp);
                    }
                }
                return false;
            }
        }

        private class PositionFollowerNode : FenraNo.ContextFx.SiCContextNode
        {
            protected override Point CalcAnchorPosition()
            {
                return base.CalcAnchorPosition();
            }
        }

        /// <summary>
        /// The cast goes through object because NodeList is not typed as NodeCollection; it holds
        /// because the constructor always passes a NodeCollection.
        /// </summary>
        internal System.Collections.Generic.IDictionary<string, FenraNo.ContextFx.SiCContextNode> Followers { get { return ((NodeCollection)(object)NodeList).Dictionary; } }

        public FenraNo.ContextFx.SiCContextNode this[string key] { get { return Followers[key]; } }

        public SiCPositionFollowerGroup() : base(new NodeCollection(new FenraNo.Collections.SiCObservableDictionary<string, ContextFx.SiCContextNode>()), false)
        {
            ((System.Collections.Specialized.INotifyCollectionChanged)Followers).CollectionChanged += (sender, e) => OnPropertyChanged("Item[]");
        }

        /// <summary>
        /// The group itself, an anchor whose key pattern is a SiCPositionKey, or a bare
        /// SiCPositionKey matches; anchors with other key types do not.
        /// </summary>
        public override bool IsMatch(object identifier)
        {
            if (identifier == this)
                return true;
            if (identifier is SiCPositionAnchor)
                identifier = (identifier as SiCPositionAnchor).KeyPattern;
            if (identifier is SiCPositionKey)
                return true;
            return false;
        }

        protected override FenraNo.ContextFx.SiCContextNode CreateContextNode(FenraNo.ContextFx.SiIContextAnchor anchor)
        {
            return new PositionFollowerNode();
        }


        #region methods for update of state of ContextNodes

        /// <summary>
        /// Override UpdateNodeAttribution() to adjust the collection of ContextNodes.
        /// </summary>
        protected override void UpdateNodeAttribution()
        {
            // Collects every node matched in this pass, so that stale nodes can be found
            // afterwards.
            System.Collections.Generic.List<FenraNo.ContextFx.SiCContextNode> attributedNodes = new System.Collections.Generic.List<FenraNo.ContextFx.SiCContextNode>();
            
            foreach (FenraNo.ContextFx.SiIContextAnchor anchor in FenraNo.ContextFx.SiCContextManager.Instance.Anchors)
            {
                if (IsMatch(anchor))
                {
                    ContextFx.SiCContextNode node = FindContextNode(anchor);
                    if (node == null)
                    {
                        node = RegisterAnchor(anchor);
                    }
                    attributedNodes.Add(node);
                    // Carries a selection made in the view over to the node.
                    if (node.IsViewSelected)
                        node.IsSelected = true;
                }
            }

            // Iterates over a copy because removing from NodeList while enumerating it directly
            // would break the loop.
            foreach (ContextFx.SiCContextNode node in new System.Collections.Generic.List<ContextFx.SiCContextNode>(NodeList))
            {
                if (!attributedNodes.Contains(node))
                {
                    NodeList.Remove(node);
                }
            }
        }

        /// <summary>
        /// Override CalcSelectedNode() to provide the handling for node selection.
        /// </summary>
        /// <param name="wantedNode">The node the group may really select.</param>
        /// <returns>The node that the group will select after applying a correction to wantedNode</returns>
        protected override FenraNo.ContextFx.SiCContextNode CalcSelectedNode(FenraNo.ContextFx.SiCContextNode wantedNode)
        {
            // No correction is applied: the wanted node is selected unchanged.
            return wantedNode;
        }
        #endregion

        #region methods for child layout and z-order

        /// <summary>
        /// Override CalcSubPosition() to calculate the logical position for content.
        /// </summary>
        /// <param name="wantedNode">The node, which must present its content</param>
        /// <returns>The logical position</returns>
        protected override Point CalcSubPosition(FenraNo.ContextFx.SiCContextNode wantedNode)
        {
            // A null node, or an anchor that is not a position anchor, gives the default Point
            // (0,0).
            if (wantedNode != null)
            {
                SiCPositionAnchor anchor = wantedNode.Anchor as SiCPositionAnchor;
                if (anchor != null)
                {
                    object key = anchor.SelectionPosition;
                    return anchor.SelectionPosition;
                }
            }
            return new Point();
        }
        #endregion
    }
}
