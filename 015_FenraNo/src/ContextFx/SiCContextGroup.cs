using System;

namespace FenraNo.ContextFx
{
  /// <summary>
  ///   A context group creating nodes of type <typeparamref name="TContextNode"/> and matching identifiers by <see cref="GroupMatcher"/>
  /// </summary>
  public class SiCContextGroup<TContextNode> : SiCContextGroupBase where TContextNode : SiCContextNode, new()
  {
    /// <summary>
    ///   Creates a new instance
    /// </summary>
    public SiCContextGroup() : base(null, false)
    {
    }

    protected override SiCContextNode CreateContextNode(SiIContextAnchor anchor)
    {
      return new TContextNode();
    }

    /// <summary>
    ///   Matches every identifier if no <see cref="GroupMatcher"/> is set
    /// </summary>
    public override bool IsMatch(object identifier)
    {
      return GroupMatcher == null || GroupMatcher(identifier);
    }

    /// <summary>
    ///   An optional function deciding whether an identifier belongs to this group
    /// </summary>
    public Func<object, bool> GroupMatcher { get; set; }

    protected override void UpdateNodeAttribution()
    {
    }
  }
}
