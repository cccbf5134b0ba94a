using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Weldalio.Core;
using Weldalio.Table.BaseModel;

namespace Weldalio.Sdk
{
    /// <summary>
    /// The user's own strategy picks: groups of blocks of securities, each block with its grid's
    /// columns, and the block the strategy grid shows. Every change is saved at once to
    /// users\&lt;account&gt;\LocalStrategy.json (read back on first use).
    /// </summary>
    public partial class LocalStrategyManager : IStrategyBlockSetable, IStrategyGroupSetable, IStrategyBlockSecuritiesSetable,
        IStrategyBlockSchemeSetable, IStrategyDragSetable
    {
        /// <summary>No block (none chosen, or none left).</summary>
        public static readonly Guid EmptyId = Guid.Empty;

        /// <summary>The program's manager, with its windows (ILocalStrategyOther), made on first use.</summary>
        public static LocalStrategyManager Instanse => instanse.Value;

        private static readonly Lazy<LocalStrategyManager> instanse = new Lazy<LocalStrategyManager>(CreateInstanse);

        private readonly Func<string> path;
        private readonly object sync = new object();
        private List<LocalStrategyGroup> groups;
        private Guid currentBlockId = EmptyId;

        public LocalStrategyManager(Func<string> path)
        {
            this.path = path;
        }

        private List<LocalStrategyGroup> Groups
        {
            get
            {
                if (groups == null)
                {
                    var file = path();
                    groups = File.Exists(file)
                        ? JsonConvert.DeserializeObject<List<LocalStrategyGroup>>(File.ReadAllText(file)) ?? new List<LocalStrategyGroup>()
                        : new List<LocalStrategyGroup>();
                }
                return groups;
            }
        }

        private void Save()
        {
            var file = path();
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, JsonConvert.SerializeObject(Groups, Formatting.Indented));
        }

        private IEnumerable<LocalStrategyBlock> AllBlocks => Groups.SelectMany(group => group.Blocks);

        private static void MoveTo<T>(List<T> list, T item, int index)
        {
            list.Remove(item);
            list.Insert(Math.Max(0, Math.Min(index, list.Count)), item);
        }

        #region blocks

        public Guid CurrentBlockId
        {
            get { return currentBlockId; }
            set
            {
                // The views showing the chosen block follow a change of it (LocalStrategyEvent).
                var changed = currentBlockId != value;
                currentBlockId = value;
                if (changed)
                {
                    LocalStrategyEvent.Instanse.OnSelectedBlockChanged(value);
                }
            }
        }

        /// <summary>Adds the block at the end of the group (nothing when there is no such group).</summary>
        public void AddNewBlock(Guid groupId, string blockName, ICollection<Security> securities = null, ICollection<IDDtos> defs = null)
        {
            lock (sync)
            {
                var group = GetGroup(groupId);
                if (group == null)
                {
                    return;
                }
                group.Blocks.Add(new LocalStrategyBlock
                {
                    Name = blockName,
                    Securities = (securities ?? new Security[0]).Select(security => security.ToString()).Distinct().ToList(),
                    Scheme = defs?.ToList(),
                });
                Save();
                LocalStrategyEvent.Instanse.OnBlockItemsChanged(groupId);
            }
        }

        public void RenameBlock(Guid blockId, string blockName)
        {
            lock (sync)
            {
                var block = GetBlock(blockId);
                if (block != null)
                {
                    block.Name = blockName;
                    Save();
                    LocalStrategyEvent.Instanse.OnBlockInfoChanged(blockId);
                }
            }
        }

        public LocalStrategyBlock GetBlock(Guid blockid)
        {
            return AllBlocks.FirstOrDefault(block => block.BlockId == blockid);
        }

        public ICollection<LocalStrategyBlock> GetGroupBlocks(Guid groupid)
        {
            return GetGroup(groupid)?.Blocks.ToList() ?? new List<LocalStrategyBlock>();
        }

        /// <summary>
        /// The block after the given one in the list order; the first block for an unknown one (or
        /// none), and the one before it for the last block; EmptyId when no other block is left.
        /// </summary>
        public Guid GetNextBlock(Guid blockId = default)
        {
            var blocks = AllBlocks.ToList();
            var index = blocks.FindIndex(block => block.BlockId == blockId);
            if (index < 0)
            {
                return blocks.FirstOrDefault()?.BlockId ?? EmptyId;
            }
            if (index + 1 < blocks.Count)
            {
                return blocks[index + 1].BlockId;
            }
            return index > 0 ? blocks[index - 1].BlockId : EmptyId;
        }

        /// <summary>
        /// Removes the block; when it was the chosen one, the next block (GetNextBlock) is chosen.
        /// </summary>
        public void DeleteBlock(Guid blockId)
        {
            lock (sync)
            {
                var group = GetParentGroup(blockId);
                if (group == null)
                {
                    return;
                }
                if (CurrentBlockId == blockId)
                {
                    CurrentBlockId = GetNextBlock(blockId);
                }
                group.Blocks.RemoveAll(block => block.BlockId == blockId);
                Save();
                LocalStrategyEvent.Instanse.OnBlockItemsChanged(group.GroupId);
            }
        }

        #endregion

        #region groups

        public LocalStrategyGroup GetParentGroup(Guid blockid)
        {
            return Groups.FirstOrDefault(group => group.Blocks.Any(block => block.BlockId == blockid));
        }

        public LocalStrategyGroup AddNewGroup(int index = 0)
        {
            lock (sync)
            {
                var group = new LocalStrategyGroup();
                Groups.Insert(Math.Max(0, Math.Min(index, Groups.Count)), group);
                Save();
                LocalStrategyEvent.Instanse.OnBlockItemsChanged(group.GroupId);
                return group;
            }
        }

        public bool RenameGroup(Guid groupId, string groupName)
        {
            lock (sync)
            {
                var group = GetGroup(groupId);
                if (group == null)
                {
                    return false;
                }
                group.Name = groupName;
                Save();
                LocalStrategyEvent.Instanse.OnGroupInfoChanged(groupId);
                return true;
            }
        }

        public void SetGroupExpand(Guid groupId, bool isexpand)
        {
            lock (sync)
            {
                var group = GetGroup(groupId);
                if (group != null)
                {
                    group.IsExpand = isexpand;
                    Save();
                    LocalStrategyEvent.Instanse.OnGroupInfoChanged(groupId);
                }
            }
        }

        /// <summary>
        /// Removes the group with its blocks; when the chosen block was one of them, the first block
        /// left is chosen (EmptyId when none is left).
        /// </summary>
        public void DeleteGroup(Guid groupId)
        {
            lock (sync)
            {
                var group = GetGroup(groupId);
                if (group == null)
                {
                    return;
                }
                Groups.Remove(group);
                if (group.Blocks.Any(block => block.BlockId == CurrentBlockId))
                {
                    CurrentBlockId = GetNextBlock(EmptyId);
                }
                Save();
                LocalStrategyEvent.Instanse.OnBlockItemsChanged(groupId);
            }
        }

        public LocalStrategyGroup GetGroup(Guid groupid)
        {
            return Groups.FirstOrDefault(group => group.GroupId == groupid);
        }

        public int GetGroupIndex(Guid groupid)
        {
            return Groups.FindIndex(group => group.GroupId == groupid);
        }

        public ICollection<LocalStrategyGroup> GetAllGroups()
        {
            return Groups.ToList();
        }

        #endregion

        #region securities

        public bool IsInBlock(Guid blockid, Security security)
        {
            return GetBlock(blockid)?.Securities.Contains(security.ToString()) == true;
        }

        /// <summary>Adds those not in the block yet, at its end; false when none was added.</summary>
        public bool AddSecurityToBlock(Guid blockid, ICollection<Security> codes)
        {
            lock (sync)
            {
                var block = GetBlock(blockid);
                var added = block == null ? new List<string>() : codes.Select(code => code.ToString()).Distinct().Where(code => !block.Securities.Contains(code)).ToList();
                if (added.Count == 0)
                {
                    return false;
                }
                block.Securities.AddRange(added);
                Save();
                LocalStrategyEvent.Instanse.OnBlockSecuritiesChanged(blockid);
                return true;
            }
        }

        public bool RemoveSecuritiesFromBlock(Guid blockid, ICollection<Security> codes)
        {
            lock (sync)
            {
                var block = GetBlock(blockid);
                var removed = block == null ? 0 : block.Securities.RemoveAll(code => codes.Any(security => security.ToString() == code));
                if (removed == 0)
                {
                    return false;
                }
                Save();
                LocalStrategyEvent.Instanse.OnBlockSecuritiesChanged(blockid);
                return true;
            }
        }

        public ICollection<Security> GetSecurities(Guid blockid)
        {
            return GetBlock(blockid)?.Securities.Select(code => new Security(code)).ToList() ?? new List<Security>();
        }

        public void SetSecurities(Guid blockid, ICollection<Security> securities)
        {
            lock (sync)
            {
                var block = GetBlock(blockid);
                if (block != null)
                {
                    block.Securities = securities.Select(security => security.ToString()).Distinct().ToList();
                    Save();
                    LocalStrategyEvent.Instanse.OnBlockSecuritiesChanged(blockid);
                }
            }
        }

        #endregion

        #region schemes

        /// <summary>The columns a block without its own shows: the system's columns of the strategy grid.</summary>
        public List<IDDtos> GetNormalBlockScheme()
        {
            return list_head_scheme_manager.instance.GetSystemItemsDefs(GridBoardTypes.local_strategy_type);
        }

        /// <summary>The block's own columns (copied), else the normal scheme.</summary>
        public List<IDDtos> GetBlockScheme(Guid blockId)
        {
            var scheme = GetBlock(blockId)?.Scheme;
            return scheme == null ? GetNormalBlockScheme() : scheme.Select(def => def.Copy()).ToList();
        }

        public void SetBlockScheme(Guid blockId, ICollection<IDDtos> defins)
        {
            lock (sync)
            {
                var block = GetBlock(blockId);
                if (block != null)
                {
                    block.Scheme = defins?.ToList();
                    Save();
                }
            }
        }

        #endregion

        #region drag

        public void DragGroupToIndex(Guid groupId, int index)
        {
            lock (sync)
            {
                var group = GetGroup(groupId);
                if (group != null)
                {
                    MoveTo(Groups, group, index);
                    Save();
                    LocalStrategyEvent.Instanse.OnBlockItemsChanged(groupId);
                }
            }
        }

        /// <summary>Moves the block into the given group (from wherever it stands) at the index.</summary>
        public void DragBlockToIndex(Guid groupId, Guid blockId, int index)
        {
            lock (sync)
            {
                var group = GetGroup(groupId);
                var block = GetBlock(blockId);
                if (group == null || block == null)
                {
                    return;
                }
                var parent = GetParentGroup(blockId);
                parent.Blocks.Remove(block);
                group.Blocks.Insert(Math.Max(0, Math.Min(index, group.Blocks.Count)), block);
                Save();
                LocalStrategyEvent.Instanse.OnBlockItemsChanged(parent.GroupId, groupId);
            }
        }

        /// <summary>Moves the dragged security of the current block right after the target.</summary>
        public void MoveSecurityAfter(Security target, Security drag)
        {
            MoveSecurity(target, drag, 1);
        }

        public void MoveSecurityBefore(Security target, Security drag)
        {
            MoveSecurity(target, drag, 0);
        }

        private void MoveSecurity(Security target, Security drag, int after)
        {
            lock (sync)
            {
                var list = GetBlock(CurrentBlockId)?.Securities;
                if (list == null || !list.Contains(drag.ToString()) || !list.Contains(target.ToString()) || target.Equals(drag))
                {
                    return;
                }
                list.Remove(drag.ToString());
                list.Insert(list.IndexOf(target.ToString()) + after, drag.ToString());
                Save();
                LocalStrategyEvent.Instanse.OnBlockSecuritiesChanged(CurrentBlockId);
            }
        }

        /// <summary>Moves the dragged securities of the current block to its end, in their order.</summary>
        public void MoveSecurityToEnd(ICollection<Security> drags)
        {
            lock (sync)
            {
                var list = GetBlock(CurrentBlockId)?.Securities;
                var moved = drags.Select(drag => drag.ToString()).Where(code => list?.Contains(code) == true).Distinct().ToList();
                if (moved.Count == 0)
                {
                    return;
                }
                list.RemoveAll(moved.Contains);
                list.AddRange(moved);
                Save();
                LocalStrategyEvent.Instanse.OnBlockSecuritiesChanged(CurrentBlockId);
            }
        }

        #endregion
    }
}
