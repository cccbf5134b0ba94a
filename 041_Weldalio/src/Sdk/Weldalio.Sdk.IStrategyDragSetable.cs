/*
 * Drag-and-drop reordering: groups and blocks move to an index by Guid, and securities move before
 * or after a target or to the end.
 */
using Weldalio.Core;
using System;
using System.Collections.Generic;

namespace Weldalio.Sdk
{
    public interface IStrategyDragSetable
    {
        void DragGroupToIndex(Guid groupId, int index);

        void DragBlockToIndex(Guid groupId, Guid blockId, int index);

        void MoveSecurityAfter(Security target, Security drag);

        void MoveSecurityBefore(Security target, Security drag);

        void MoveSecurityToEnd(ICollection<Security> drags);
    }
}
