/*
 * Static factories that build Operation objects describing edits to user blocks: adding, deleting,
 * renaming and sorting blocks, and adding, deleting, moving or replacing the securities inside a
 * block. Each method only fills in an Operation with a type, a block id and the payload for that
 * type; nothing here applies the change. Position encodes placement, with 0, -1, -2 and -3 used by
 * different methods. The two async methods first ask UserSecurity helpers for value-filled
 * UserSecurity objects, then build the operation from them.
 */
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Core.Protocols;
using System.Collections.Generic;
using Weldalio.Sdk.Config;
using System.Linq;
using System.Threading.Tasks;

namespace Product.B2B
{
    /// <summary>
    /// 修改系统板块的方法创建
    /// </summary>
    public static class CreateOperationOf
    {
        /// <summary>
        /// SecuritiesTop and SecuritiesDown differ only in Position, 0 versus -1. Each Security is
        /// wrapped in a new UserSecurity without requesting any values.
        /// </summary>
        internal static Operation SecuritiesTop(int id, List<Security> securities)
        {
            return new Operation
            {
                Type = Operation.OperationType.StockMove,
                BlockId = id,
                Securities = securities.Select(s => new UserSecurity(s)).ToList(),
                Position = 0
            };
        }

        internal static Operation SecuritiesDown(int id, List<Security> securities)
        {
            return new Operation
            {
                Type = Operation.OperationType.StockMove,
                BlockId = id,
                Securities = securities.Select(s => new UserSecurity(s)).ToList(),
                Position = -1
            };
        }

        /// <summary>
        /// Builds the full replacement list in the order of newSecurities. Values are requested
        /// only for entries that are not already present, and existing UserSecurity objects are
        /// reused where possible.
        /// </summary>
        internal static async Task<Operation> OverwriteSecuritiesAsync(int id, List<Security> newSecurities, List<UserSecurity> currentExistSecurities)
        {
            // ToDictionary throws if two current entries give equal keys from ToSecurity(), so
            // currentExistSecurities must not contain duplicates.
            Dictionary<Security, UserSecurity> curSet = currentExistSecurities.ToDictionary(x => x.ToSecurity());
            var request = new List<Security>();
            foreach (var newSec in newSecurities)
            {
                // UserSecurity inputs are not requested again, and neither are securities already
                // in the current block.
                if (newSec is UserSecurity) continue;
                if (curSet.TryGetValue(newSec, out _)) continue;
                request.Add(newSec);
            }

            Dictionary<Security, UserSecurity> requestSettedSecurities = await UserSecurity.TransToValueSettedUserSecuritiesDic(request);

            var needAdd = new List<UserSecurity>();
            foreach (var s in newSecurities)
            {
                // A UserSecurity input is kept only if the current block holds one with the same
                // Market and Code. In that case the existing object is added instead of the input;
                // otherwise the entry is left out of the result.
                if (s is UserSecurity)
                {
                    UserSecurity us = currentExistSecurities.FirstOrDefault(x => x.Market == s.Market && x.Code == s.Code);
                    if (us != null)
                    {
                        needAdd.Add(us);
                    }
                    continue;
                }
                // Fallback order is: the freshly requested object, then an existing match by
                // Market and Code, then a bare UserSecurity.
                if (requestSettedSecurities.TryGetValue(s, out UserSecurity sSet))
                    needAdd.Add(sSet);
                else
                {
                    UserSecurity exi = currentExistSecurities.FirstOrDefault(x => x.Market == s.Market && x.Code == s.Code);
                    if (exi != null)
                    {
                        needAdd.Add(exi);
                    }
                    else
                    {
                        // Example: with new [A, B] and current [A], only B is requested. If
                        // nothing comes back for B, B is logged here and added without values, so
                        // the list length is still kept.
                        Logger.Error($"自选股替换时, 新增股票没有请求到 自选字段(如: 现价): {s}", true);
                        needAdd.Add(new UserSecurity(s));
                    }
                }
            }
            return new Operation
            {
                Type = Operation.OperationType.StockOverwrite,
                BlockId = id,
                Securities = needAdd
            };
        }

        internal static Operation AddBlock(int id, string name)
        {
            return new Operation
            {
                Type = Operation.OperationType.BlockAdd,
                BlockId = id,
                BlockName = name
            };
        }

        /// <summary>
        /// Same as AddBlock except for the operation type and the extra StrategyContent.
        /// </summary>
        internal static Operation AddStrangelyBlock(int id, string name, string strategy)
        {
            return new Operation
            {
                Type = Operation.OperationType.StrangeBlockAdd,
                BlockId = id,
                BlockName = name,
                StrategyContent = strategy
            };
        }

        internal static async Task<Operation> AddSecuritiesAsync(int id, List<Security> securities)
        {
            // A configured direction of Top gives Position 0; any other setting gives -1, the same
            // values that SecuritiesTop and SecuritiesDown use.
            var AddTopSecurity = SystemConfig.Instance.BaseSet.AddStockDirectionType == AddStockDirectionType.Top;
            List<UserSecurity> usSecurities = await UserSecurity.TransToValueSettedUserSecurities(securities);
            return new Operation
            {
                Type = Operation.OperationType.StockAdd,
                BlockId = id,
                Securities = usSecurities,
                Position = AddTopSecurity ? 0 : -1
            };
        }

        /// <summary>
        /// MoveSecuritiesBefor and MoveSecuritiesAfter differ only in Position, -2 versus -3. Both
        /// wrap refer and moveSecurity in new UserSecurity objects.
        /// </summary>
        internal static Operation MoveSecuritiesBefor(int id, Security refer, Security moveSecurity)
        {
            return new Operation
            {
                Type = Operation.OperationType.StockReferMove,
                BlockId = id,
                TargetSecurity = new UserSecurity(moveSecurity),
                ReferenceSecurity = new UserSecurity(refer),
                Position = -2
            };
        }

        internal static Operation MoveSecuritiesAfter(int id, Security refer, Security moveSecurity)
        {
            return new Operation
            {
                Type = Operation.OperationType.StockReferMove,
                BlockId = id,
                TargetSecurity = new UserSecurity(moveSecurity),
                ReferenceSecurity = new UserSecurity(refer),
                Position = -3
            };
        }

        /// <summary>
        /// No Position is set, so the deletion targets securities rather than a place in the list.
        /// </summary>
        internal static Operation DeleteSecurities(int id, List<Security> securities)
        {
            return new Operation
            {
                Type = Operation.OperationType.StockDel,
                BlockId = id,
                Securities = securities.Select(s => new UserSecurity(s)).ToList()
            };
        }

        internal static Operation DeleteBlock(int id)
        {
            return new Operation
            {
                Type = Operation.OperationType.BlockDel,
                BlockId = id,
            };
        }

        /// <summary>
        /// No BlockId is set here; the list order of ids carries the new block order.
        /// </summary>
        internal static Operation SetBlockOrder(List<int> ids)
        {
            return new Operation
            {
                Type = Operation.OperationType.BlockSort,
                OrderBlockIds = ids,
            };
        }

        internal static Operation RenameBlock(int id, string name)
        {
            return new Operation
            {
                Type = Operation.OperationType.BlockRename,
                BlockId = id,
                BlockName = name,
            };
        }

        /// <summary>
        /// xn is passed through unchanged as StrategyContent.
        /// </summary>
        internal static Operation UpdateStrategy(int id, string xn)
        {
            return new Operation
            {
                Type = Operation.OperationType.UpdateStrategy,
                BlockId = id,
                StrategyContent = xn,
            };
        }

    }


}
