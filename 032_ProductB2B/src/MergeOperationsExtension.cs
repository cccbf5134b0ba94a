/*
 * Replays a batch of queued block operations onto a list of blocks, mutating and returning that
 * same list. A first pass gives each added block an ID that is free among the list's IDs and
 * inside the self or strategy ID ranges. It records any renumbering and rewrites later operations
 * on the same block to the new ID, editing the Operation objects themselves. A second pass applies
 * each operation in order through a switch, delegating some block-level kinds to the extension
 * methods below. An exception from an undefined type or a bad position stops the replay with
 * earlier operations already applied.
 */
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.Sdk;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Product.B2B
{
    /// <summary>
    /// 合并多个客户端之间  板块数据更改的扩展方法
    /// </summary>
    public static class MergeOperationsExtension
    {

        /// <summary>
        /// Returns id unchanged when it is a self or strategy block ID not in targetIds. Otherwise
        /// it scans upward from startId, jumping the gap between PartOneEndId and PartTwoStartId.
        /// It returns the first valid free ID, or the bad-block ID once the scan passes
        /// PartTwoEndId. For example, an incoming id already in targetIds is replaced by the lowest
        /// free valid ID at or above startId.
        /// </summary>
        public static int GetOperationNewId(IEnumerable<int>targetIds, int id, int startId)
        {
            // 不能与客户端冲突  尤其是自己加的id
            // BlockId冲突  则换一个新的
            if (BlockStockB2B.IsSelfBlockOrStrategyBlockId(id) && !targetIds.Contains(id))
            {
                return id;
            }
            id = startId;
            while(true)
            {
                if (id > SelfAndStrategyBlockId.PartTwoEndId)
                {
                    return Block.BadBlock.id;
                }
                if (id > SelfAndStrategyBlockId.PartOneEndId && id < SelfAndStrategyBlockId.PartTwoStartId)
                {
                    id = SelfAndStrategyBlockId.PartTwoStartId;
                }
                if (BlockStockB2B.IsSelfBlockOrStrategyBlockId(id) && !targetIds.Contains(id))
                {
                    break;
                }
                id++;
            }
            return id;
        }


        /// <summary>
        /// 合并客户端修改的数据
        /// 为了合并多个客户端 之间修改的数据
        /// </summary>
        public static List<VersionBlock> MergeOperations(this List<VersionBlock> target, IEnumerable<Operation> Operations)
        {
            // An empty batch returns target untouched. Otherwise the same list instance is
            // modified in place.
            if (!Operations.Any()) { return target; }

            List<Operation> operations = Operations.ToList();

            // Working set of taken IDs, updated as adds and deletes are seen. Later adds in the
            // batch therefore avoid IDs taken by earlier ones and may reuse deleted ones.
            var ids = target.Select(it => it.BlockId).ToList();

            //1. 修复板块ID冲突
            Dictionary<int, int> changeDic = new Dictionary<int, int>();
            foreach (var op in operations)
            {
                int origin = op.BlockId;
                if (op.Type == Operation.OperationType.BlockAdd ||
                    op.Type == Operation.OperationType.StrangeBlockAdd)
                {
                    // Every add is checked from PartOneStartId when its ID is taken or out of
                    // range. op.BlockId is rewritten on the caller's Operation object, and the
                    // old-to-new mapping is kept for later operations.
                    var toId = GetOperationNewId(ids, op.BlockId, SelfAndStrategyBlockId.PartOneStartId);
                    if (toId != origin)
                    {
                        changeDic[origin] = toId;
                        op.BlockId = toId;
                    }
                    // A bad-block ID is not added to ids. The second pass skips that add and logs
                    // a warning.
                    if (toId != Block.BadBlock.id)
                    {
                        ids.Add(toId);
                    }
                }
                else if (op.Type == Operation.OperationType.BlockDel)
                {
                    // 删除时如果有改变则对应修改过来
                    int mappedId = 0;
                    // A delete of a renumbered block follows the mapping and then drops it, so
                    // later operations carrying the original ID are no longer redirected.
                    if (changeDic.TryGetValue(origin, out mappedId))
                    {
                        op.BlockId = mappedId;
                        changeDic.Remove(origin);
                    }
                    // Removes the ID the delete applies to, which is the remapped one when the
                    // block was renumbered.
                    if (ids.Contains(op.BlockId))
                    {
                        ids.Remove(op.BlockId);
                    }
                }
                else
                {
                    // Other kinds (rename, stock changes, strategy update) follow the mapping but
                    // keep it for further operations.
                    int newTarget = 0;
                    if (changeDic.TryGetValue(origin, out newTarget))
                    {
                        op.BlockId = newTarget;
                    }
                }
            }

            //2.  修改本地数据
            foreach (var operation in operations)
            {
                // 如果超过缓存限制，新增的自选板块会变成 BadBlock
                if (operation.BlockId == Block.BadBlock.id && operation.Type != Operation.OperationType.BlockSort)
                {
                    Logger.Warning("板块数量超上限导致用户数据丢失", true);
                    continue;
                }

                switch (operation.Type)
                {
                    case Operation.OperationType.BlockAdd:
                        {
                            // 板块新增
                            var block = new VersionBlock() { BlockId = operation.BlockId, BlockName = operation.BlockName };
                            // Any non-zero Position, including the -1 end marker and the
                            // int.MinValue default, appends. Only 0 inserts at the front.
                            if (operation.Position != 0)  // 加到最后
                            {
                                target.Add(block);

                            }
                            else  // 加到最前面
                            {
                                target.Insert(operation.Position, block);
                            }
                        }
                        break;

                    case Operation.OperationType.StrangeBlockAdd:// 新增特色板块
                        MergeStrangBlockAdd(target, operation);
                        break;
                    case Operation.OperationType.UpdateStrategy:// 特色板块更改策略
                        MergeUpdateStrategy(target, operation);
                        break;
                    case Operation.OperationType.BlockDel:// 板块删除
                        MergeDeleteBlock(target, operation);
                        break;
                    case Operation.OperationType.BlockSort:// 板块排序
                        MergeBlockSort(target, operation);
                        break;
                    case Operation.OperationType.BlockRename:// 板块重命名
                        MergeBlockRename(target, operation);
                        break;
                    case Operation.OperationType.StockAdd:
                        {
                            // 增加行情
                            var block = target.Find(b => b.BlockId == operation.BlockId);
                            if (block != null)
                            {
                                // Keeps incoming securities that are not already in the block and
                                // not null or bad. Position follows the same rule as block adds.
                                var stocks = operation.Securities.Where(s =>
                                {
                                    return block.Securities.Contains(s) == false && Security.IsNullOrBad(s) == false;
                                });
                                if (operation.Position != 0)
                                {
                                    block.Securities.AddRange(stocks);
                                }
                                else
                                {
                                    block.Securities.InsertRange(operation.Position, stocks);
                                }
                            }
                        }
                        break;
                    case Operation.OperationType.StockDel:
                        {
                            // 删除行情
                            var block = target.Find(b => b.BlockId == operation.BlockId);
                            // Removes every entry matching any listed security. A missing block is
                            // ignored.
                            block?.Securities.RemoveAll(s => operation.Securities.Contains(s));
                        }
                        break;
                    case Operation.OperationType.StockMove:
                        {
                            // 移动位置
                            var block = target.Find(b => b.BlockId == operation.BlockId);
                            if (block != null)
                            {
                                // 取出要移动的证券
                                var securities = block.Securities.Where(s => operation.Securities.Contains(s) && Security.IsNullOrBad(s) == false).ToList(); // 要先取出来 后删除
                                                                                                                                                            // 取出剩余的证券
                                block.Securities.RemoveAll(s => operation.Securities.Contains(s));
                                // -1 is END_POSTION and appends. A position from 0 up to the count
                                // after removal inserts there, and a larger position throws.
                                if (operation.Position == -1)
                                {
                                    block.Securities.AddRange(securities);
                                }
                                else if (operation.Position <= block.Securities.Count)
                                {
                                    block.Securities.InsertRange(operation.Position, securities);
                                }
                                else
                                {
                                    throw new ArgumentException("Position未赋值, 或超过范围");
                                }
                            }
                        }
                        break;
                    case Operation.OperationType.StockOverwrite:
                        {
                            // 直接覆盖整个列表
                            var block = target.Find(b => b.BlockId == operation.BlockId);
                            if (block != null)
                            {
                                // Replaces the list with a filtered copy of the incoming
                                // securities, dropping null or bad entries.
                                block.Securities = operation.Securities.Where(code => Security.IsNullOrBad(code) == false).ToList();
                            }
                        }
                        break;
                    case Operation.OperationType.StockReferMove:
                        {
                            // 参考移动
                            var block = target.Find(b => b.BlockId == operation.BlockId);
                            if (block != null)
                            {
                                // Looks up the stored instance matching TargetSecurity, so the
                                // reinserted entry is that instance with its own
                                // UserSecurityFields.
                                var delSec = block.Securities.Find(s => s.ToSecurity() == operation.TargetSecurity);
                                block.Securities.Remove(operation.TargetSecurity);
                                int index = block.Securities.IndexOf(operation.ReferenceSecurity);
                                // When the reference is not in the block, the target from the
                                // operation is appended instead.
                                if (index == -1)
                                {
                                    block.Securities.Add(operation.TargetSecurity);
                                }
                                else
                                {
                                    int pos;
                                    // BEFORE_POSTION (-2) puts the target at the reference's index
                                    // and AFTER_POSITION (-3) right after it. For a reference at
                                    // index 2, these give 2 and 3. Any other position throws.
                                    if (operation.Position == Operation.BEFORE_POSTION)
                                    {
                                        pos = index;
                                    }
                                    else if (operation.Position == Operation.AFTER_POSITION)
                                    {
                                        pos = index + 1;
                                    }
                                    else
                                    {
                                        throw new NotSupportedException(string.Format("参考移动股票顺序, {0}只能是:{1}, {2}", nameof(Operation.Position), Operation.BEFORE_POSTION, Operation.AFTER_POSITION));
                                    }
                                    if (delSec is not null)
                                    {
                                        if (pos > block.Securities.Count)
                                        {
                                            block.Securities.Add(delSec);
                                        }
                                        else
                                        {
                                            block.Securities.Insert(pos, delSec);
                                        }
                                    }
                                }
                            }
                        }
                        break;
                    case Operation.OperationType.None:
                        // An unset type throws. None is the value a new Operation gets when Type
                        // is never assigned.
                        throw new NotSupportedException("板块操作类型未赋值");
                    default:
                        throw new NotSupportedException("未定义这种操作");
                }
            }

            return target;
        }

        public static void MergeBlockRename(this List<VersionBlock> target, Operation operation)
        {
            // 板块重命名
            var block = target.Find(b => b.BlockId == operation.BlockId);
            if (block != null)
            {
                block.BlockName = operation.BlockName;
            }
        }

        /// <summary>
        /// Reorders the whole list by OrderBlockIds through VersionBlockComparer, so blocks not
        /// listed move to the front.
        /// </summary>
        public static void MergeBlockSort(this List<VersionBlock> target, Operation operation)
        {
            // 板块排序
            target.Sort(new VersionBlockComparer(operation.OrderBlockIds));
        }

        public static void MergeDeleteBlock(this List<VersionBlock> target, Operation operation)
        {
            // 板块删除
            var block = target.Find(b => b.BlockId == operation.BlockId);
            if (block != null)
            {
                target.Remove(block);
            }
        }

        /// <summary>
        /// Assigning StrategyContent also sets IsStrategyBlock on the existing block.
        /// </summary>
        public static void MergeUpdateStrategy(this List<VersionBlock> target, Operation operation)
        {
            var block = target.Find(b => b.BlockId == operation.BlockId);
            if (block != null)
            {
                block.StrategyContent = operation.StrategyContent;
            }
        }

        public static void MergeStrangBlockAdd(this List<VersionBlock> target, Operation operation)
        { // 新增特色板块
            // 直接透传strategyContent
            var block = new VersionBlock() { BlockId = operation.BlockId, BlockName = operation.BlockName, StrategyContent = operation.StrategyContent, IsStrategyBlock = true };
            // Same rule as BlockAdd: Position 0 inserts at the front, and anything else appends.
            if (operation.Position == 0)
            {
                target.Insert(operation.Position, block);
            }
            else
            {
                target.Add(block);
            }
        }
    }
}
