/*
 * Keeps one process-wide list of anchors and a keyed set of groups, and binds each anchor to the
 * first group whose IsMatch accepts it. Changes to either collection go through
 * SiCCollectionHelper callbacks into registration, removal or a full rescan of all anchors. The
 * follower group is created lazily and added as an ordinary group.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using FenraNo.Collections;
using FenraNo.Position;

namespace FenraNo.ContextFx
{
  /// <summary>
  ///   Keeps the registered anchors and assigns them to the matching context groups
  /// </summary>
  public class SiCContextManager
  {
    private SiCPositionFollowerGroup _followers;

    private SiCContextManager()
    {
      Anchors = new ObservableCollection<SiIContextAnchor>();
      // The callbacks register an added anchor, unregister a removed one, and rescan every group
      // for nodes whose anchor has left the list.
      SiCCollectionHelper.RegisterItemHelper<SiIContextAnchor>(Anchors,
        anc => RegisterAnchor(anc),
        anc => UnregisterAnchor(anc),
        () => UpdateGroupAnchors(true),
        true);

      Groups = new SiCObservableDictionary<string, SiCContextGroupBase>();
      SiCCollectionHelper.RegisterItemHelper<KeyValuePair<string, SiCContextGroupBase>>(Groups, GroupAdded, GroupRemoved, null, true);
    }

    public ObservableCollection<SiIContextAnchor> Anchors { get; private set; }

    private SiCContextNode RegisterAnchor(SiIContextAnchor anchor)
    {
      var group = FindContextGroup(anchor);
      if (group != null)
        return group.RegisterAnchor(anchor);
      return null;
    }

    private bool UnregisterAnchor(SiIContextAnchor anchor)
    {
      var node = anchor.ContextNode;
      // An anchor without a node, or whose node has no group, is not registered anywhere, so false
      // is returned without calling any group.
      return node != null && node.ContextGroup != null && node.ContextGroup.UnregisterAnchor(anchor);
    }

    public SiCObservableDictionary<string, SiCContextGroupBase> Groups { get; private set; }

    private void GroupAdded(KeyValuePair<string, SiCContextGroupBase> pair)
    {
      UpdateGroupAnchors(false);
    }

    private void GroupRemoved(KeyValuePair<string, SiCContextGroupBase> pair)
    {
      // Nodes of the removed group are detached first, then the rescan hands their anchors to
      // whichever remaining group matches.
      pair.Value.RemoveAllNodes(false);
      UpdateGroupAnchors(false);
    }

    private void UpdateGroupAnchors(bool testRemovedAnchors)
    {
      if (testRemovedAnchors)
      {
        // With an empty anchor list every node is stale, so all nodes are removed without checking
        // anchor membership.
        var onlyNotInAnchorList = Anchors.Count > 0;
        foreach (var group in Groups.Values)
          group.RemoveAllNodes(onlyNotInAnchorList);
      }
      for (int i = 0; i < Anchors.Count; i++)
        UpdateAnchorRegistrationImpl(Anchors[i]);
    }

    private void UpdateAnchorRegistrationImpl(SiIContextAnchor anchor)
    {
      // The anchor itself is the identifier. The first matching group in Groups order wins, and a
      // SiCContextGroup without GroupMatcher matches everything.
      var group = FindContextGroup(anchor);
      if (anchor.ContextNode != null)
      {
        // An anchor already in its matching group is left as is. Otherwise it leaves its old
        // group, and it stays unbound when no group matches.
        if (anchor.ContextNode.ContextGroup == group)
          return;
        anchor.ContextNode.ContextGroup.UnregisterAnchor(anchor);
      }
      if (group != null)
        group.RegisterAnchor(anchor);
    }

    /// <summary>
    ///   Updates the group assignment of a registered anchor or adds it if <paramref name="autoAdd"/> is set
    /// </summary>
    public bool UpdateAnchorRegistration(SiIContextAnchor anchor, bool autoAdd = false)
    {
      if (anchor == null)
        throw new ArgumentNullException(nameof(anchor));

      if (Anchors.Contains(anchor))
      {
        UpdateAnchorRegistrationImpl(anchor);
        return true;
      }
      if (autoAdd)
        Anchors.Add(anchor);
      return autoAdd;
    }

    public SiCContextGroupBase FindContextGroup(object identifier)
    {
      foreach (var group in Groups.Values)
        if (group.IsMatch(identifier))
          return group;
      return null;
    }

    public void UpdateContextPositions()
    {
      foreach (var group in Groups.Values)
        group.UpdateContextPositions();
    }

    public SiCPositionFollowerGroup Followers
    {
      get
      {
        EnsureFollowerGroup();
        return _followers;
      }
    }

    internal void EnsureFollowerGroup()
    {
      if (_followers == null)
        Instance.Groups.Add("Followers", _followers = new SiCPositionFollowerGroup());
    }

    /// <summary>
    /// The only instance, created at type initialization through the private constructor.
    /// </summary>
    public static readonly SiCContextManager Instance = new SiCContextManager();
  }
}
