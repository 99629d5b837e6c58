/*
 * Manages one group of context nodes and recomputes their attribution, selection and positions in
 * a staged pipeline. Each node is tied both ways to an anchor. Registering or unregistering
 * anchors and asking for a selection only raise an update reason. UpdateProperties then runs every
 * stage from that reason down to positions, either at once or later on the current dispatcher at
 * Render priority. Subclasses supply node creation, identifier matching and attribution, and may
 * override how the wanted node and its sub-position become the selection.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Threading;

namespace FenraNo.ContextFx
{
  /// <summary>
  ///   Base class of a group of context nodes, keeping the selected node and updating node attribution, selection and positions
  /// </summary>
  public abstract class SiCContextGroupBase : INotifyPropertyChanged
  {
    /// <summary>
    /// Fixed in the constructor. When true, raised update reasons are processed by a dispatcher
    /// callback instead of inside the setter call.
    /// </summary>
    private readonly bool _updateAsynchron;
    private SiCContextNode _selectedNode;
    /// <summary>
    /// The node last requested for selection. UpdateSelection turns it into SelectedNode, and
    /// RemoveNode clears it when that node leaves the group.
    /// </summary>
    private SiCContextNode _wantedAsSelected;
    private Point _selectedNodeSubPosition;
    /// <summary>
    /// The highest pending stage, which UpdateProperties counts down to None.
    /// </summary>
    private EUpdateReason _updateReason;
    /// <summary>
    /// True from the first raised reason until UpdateProperties finishes, so later raises only lift
    /// _updateReason and are picked up by the running or queued loop.
    /// </summary>
    private bool _invalidateInPipeline;

    public abstract bool IsMatch(object identifier);

    protected abstract SiCContextNode CreateContextNode(SiIContextAnchor anchor);

    protected abstract void UpdateNodeAttribution();

    protected SiCContextGroupBase(ICollection<SiCContextNode> nodeCollection = null, bool updateAsynchron = false)
    {
      NodeList = nodeCollection ?? new List<SiCContextNode>();
      _updateAsynchron = updateAsynchron;
    }

    protected ICollection<SiCContextNode> NodeList { get; private set; }

    /// <summary>
    ///   The currently selected node of this group
    /// </summary>
    public SiCContextNode SelectedNode
    {
      get { return _selectedNode; }
      private set
      {
        // A node owned by another group is ignored outright and the wanted node stays as it was.
        // Null is accepted and deselects every node.
        if (value != null && value.ContextGroup != this)
          return;

        _wantedAsSelected = value;
        if (_selectedNode == value)
          return;

        _selectedNode = value;
        // Every node's flag is rewritten, so only the new node, or none for null, ends up marked
        // selected.
        foreach (var node in NodeList)
          node.SetIsSelected(node == value);
        OnSelectedNodeChanged();
      }
    }

    public Point SelectedNodeSubPosition
    {
      get { return _selectedNodeSubPosition; }
      private set
      {
        _selectedNodeSubPosition = value;
        OnPropertyChanged(nameof(SelectedNodeSubPosition));
      }
    }

    internal void ExecuteSetSelection(SiCContextNode node, bool value)
    {
      // Only a true value records a request and schedules the selection stage; false leaves the
      // current selection unchanged.
      if (value)
      {
        _wantedAsSelected = node;
        InvalidateSelection();
      }
    }

    protected virtual void OnSelectedNodeChanged()
    {
      OnPropertyChanged(nameof(SelectedNode));
    }

    public SiCContextNode FindContextNode(object identifier)
    {
      foreach (var node in NodeList)
        if (node.IsMatch(identifier))
          return node;
      return null;
    }

    protected internal SiCContextNode RegisterAnchor(SiIContextAnchor anchor)
    {
      var node = CreateContextNode(anchor);
      // The anchor and node are linked both ways and the node gets this group as owner before
      // attribution is invalidated, so that stage sees a complete node.
      node.Anchor = anchor;
      anchor.ContextNode = node;
      node.ContextGroup = this;
      NodeList.Add(node);
      InvalidateNodeAttribution();
      return node;
    }

    protected internal bool UnregisterAnchor(SiIContextAnchor anchor)
    {
      foreach (var node in NodeList)
      {
        // Only the first node bound to the anchor is handled. Returning right after RemoveNode
        // also ends the foreach before it would go on over the changed collection.
        if (node.Anchor == anchor)
        {
          if (RemoveNode(node))
          {
            InvalidateNodeAttribution();
            return true;
          }
          return false;
        }
      }
      return false;
    }

    private bool RemoveNode(SiCContextNode node)
    {
      var removed = NodeList.Remove(node);
      if (removed)
      {
        node.ContextGroup = null;
        node.SetIsSelected(false);
        if (_wantedAsSelected == node)
          _wantedAsSelected = null;
        if (node.Anchor != null)
        {
          node.Anchor.ContextNode = null;
          node.Anchor = null;
        }
      }
      return removed;
    }

    internal void RemoveAllNodes(bool onlyNotInAnchorList = false)
    {
      var anchors = SiCContextManager.Instance.Anchors;
      // Nodes are copied out first because RemoveNode changes NodeList. With onlyNotInAnchorList
      // set, nodes whose anchor is still in the manager's anchor list are kept; otherwise every
      // node is removed.
      var nodes = new SiCContextNode[NodeList.Count];
      int index = 0;
      foreach (var node in NodeList)
        nodes[index++] = node;

      for (index = nodes.Length - 1; index >= 0; index--)
      {
        var node = nodes[index];
        if (!onlyNotInAnchorList || !anchors.Contains(node.Anchor))
          RemoveNode(node);
      }
    }

    protected EUpdateReason UpdateReason
    {
      get { return _updateReason; }
      private set
      {
        // The reason only rises. For example, with Selection (2) pending, raising Position (1) is
        // dropped because that stage already runs after Selection, while raising NodeAttribution
        // (3) lifts it.
        if (_updateReason >= value)
          return;

        _updateReason = value;
        if (_invalidateInPipeline)
          return;

        _invalidateInPipeline = true;
        if (_updateAsynchron)
        {
          Dispatcher.CurrentDispatcher.BeginInvoke(new Action(UpdateProperties), DispatcherPriority.Render);
          return;
        }
        UpdateProperties();
      }
    }

    protected EUpdateReason InUpdateReason { get; private set; }

    private void UpdateProperties()
    {
      // Trace from NodeAttribution (3): UpdateNodeAttribution runs with _updateReason at 2, then
      // UpdateSelection at 1, then UpdateContextPositions at 0. Decrementing before each stage
      // lets a stage raise a higher reason, which the loop then repeats from.
      while (_updateReason > EUpdateReason.None)
      {
        InUpdateReason = _updateReason;
        _updateReason = _updateReason - 1;
        switch (InUpdateReason)
        {
          case EUpdateReason.InvalidateNodeAttribution:
            UpdateNodeAttribution();
            break;
          case EUpdateReason.InvalidateSelection:
            UpdateSelection();
            break;
          case EUpdateReason.InvalidatePosition:
            UpdateContextPositions();
            break;
        }
      }
      InUpdateReason = _updateReason;
      _invalidateInPipeline = false;
    }

    public void InvalidateNodeAttribution()
    {
      UpdateReason = EUpdateReason.InvalidateNodeAttribution;
    }

    public void InvalidateSelection()
    {
      UpdateReason = EUpdateReason.InvalidateSelection;
    }

    private void InvalidatePosition()
    {
      UpdateReason = EUpdateReason.InvalidatePosition;
    }

    public void UpdateContextPositions()
    {
      foreach (var node in NodeList)
        node.UpdateContextPosition();
    }

    protected void UpdateSelection()
    {
      // The SelectedNode setter stores the computed node into _wantedAsSelected, so
      // CalcSubPosition receives the node actually chosen rather than the original request, unless
      // that node was rejected as belonging to another group.
      SelectedNode = CalcSelectedNode(_wantedAsSelected);
      SelectedNodeSubPosition = CalcSubPosition(_wantedAsSelected);
    }

    protected virtual SiCContextNode CalcSelectedNode(SiCContextNode wantedNode)
    {
      return wantedNode;
    }

    protected virtual Point CalcSubPosition(SiCContextNode wantedNode)
    {
      return default(Point);
    }

    public event PropertyChangedEventHandler PropertyChanged;

    protected void OnPropertyChanged(string propertyName)
    {
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>
    ///   Creates a <see cref="SiCContextGroup{TContextNode}"/> for the passed node type
    /// </summary>
    public static SiCContextGroupBase CreateContextGroup(Type contextNodeType)
    {
      // MakeGenericType throws ArgumentException when the type does not derive from SiCContextNode
      // or lacks a public parameterless constructor.
      return (SiCContextGroupBase)Activator.CreateInstance(typeof(SiCContextGroup<>).MakeGenericType(contextNodeType));
    }

    /// <summary>
    /// Values are ordered by stage. A higher reason also runs every lower stage, so an attribution
    /// update always ends with selection and position updates.
    /// </summary>
    protected enum EUpdateReason
    {
      None = 0,
      InvalidatePosition = 1,
      InvalidateSelection = 2,
      InvalidateNodeAttribution = 3,
    }
  }
}
