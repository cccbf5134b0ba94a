/*
 * Strategy groups keyed by Guid: find a block's parent group, add a group at an index that
 * defaults to 0, and rename with a bool result. It also sets expansion state and looks groups up.
 */
using Weldalio.Core;
using Weldalio.Sdk;
using System;
using System.Collections.Generic;

namespace Weldalio.Sdk
{
    public interface IStrategyGroupSetable
    {
        LocalStrategyGroup GetParentGroup(Guid blockid);
        LocalStrategyGroup AddNewGroup(int index = 0);
        bool RenameGroup(Guid groupId, string groupName);
        void SetGroupExpand(Guid groupId, bool isexpand);
        /// <summary>
        /// 获取自选股group。
        /// </summary>
        LocalStrategyGroup GetGroup(Guid groupid);

        int GetGroupIndex(Guid groupid);

        ICollection<LocalStrategyGroup> GetAllGroups();
    }
}
