/*
 * Event payloads for reordering a navigation tree: either a leaf moved from a source group into a
 * target group at a new index, or a whole group moved to a new index.
 */
using System;
using Weldalio.Core;

namespace Weldalio.Sdk.Config;

public class LeafMoveEventArgs : EventArgs
{
    public NavLeafItem Item { get; }
    public NavGroupItem SourceGroup { get; }
    public NavGroupItem TargetGroup { get; }
    public int NewIndex { get; }
    public LeafMoveEventArgs(NavLeafItem item, NavGroupItem src, NavGroupItem tgt, int idx)
        => (Item, SourceGroup, TargetGroup, NewIndex) = (item, src, tgt, idx);
}

public class GroupMoveEventArgs : EventArgs
{
    public NavGroupItem Item { get; }
    public int NewIndex { get; }
    public GroupMoveEventArgs(NavGroupItem item, int idx) => (Item, NewIndex) = (item, idx);
}
