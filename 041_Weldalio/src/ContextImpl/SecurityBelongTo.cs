/*
 * Lists the blocks a security belongs to. It requests a semicolon-separated list of
 * comma-separated records and parses each record into a BlockBlongTo holding the block id, name,
 * member count, category and a security.
 */
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Util;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Weldalio.ContextImpl
{
    class BlockBlongTo : IBlockBlongTo
    {
        public int BlockId { get; set; }
        public string BlockName { get; set; }
        public Security Security { get; set; }
        public int SecurityNum { get; set; }
        public BlockCategory Category { get; set; }
    }

    class SecurityBelongTo : Singleton<SecurityBelongTo>, ISecurityBelongTo
    {
        public async Task<IReadOnlyList<IBlockBlongTo>> GetBlongToIndexAsync(Security security)
        {
            var result = await NewProtocol.DataCenter.RequestSecurityBlockNamesV2(security);
            var str = result.AsString();
            var TList = new List<IBlockBlongTo>();
            // An empty or null reply returns null, not an empty list.
            if (string.IsNullOrEmpty(str))
            {
                return null;
            }
            string[] tmp = str.Split(';');
            for (int i = 0; i < tmp.Length; i++)
            {
                // Empty records and records equal to the literal tested here are ignored. A record
                // is parsed only when its second field is non-empty.
                if (tmp[i] != "0,,,0" && !string.IsNullOrEmpty(tmp[i]))
                {
                    // Field layout by index: 0 block id, 1 name, 2 security text, 3 member count,
                    // 4 category code. For example, the fields 7, Name, text, 30, 2 give BlockId
                    // 7, SecurityNum 30 and the category UserDefined.
                    var innerArr = tmp[i].Split(',');
                    BlockBlongTo tInfo = new BlockBlongTo();
                    if (innerArr.Length > 1 && !string.IsNullOrEmpty(innerArr[1]))
                    {
                        tInfo.BlockId = System.Convert.ToInt32(innerArr[0]);
                        tInfo.BlockName = innerArr[1].Trim();
                        tInfo.SecurityNum = int.Parse(innerArr[3]);
                        // Code 0 maps to the raw enum value -1. Codes other than 0 to 3 leave
                        // Category at its default.
                        if (innerArr[4] == "0")
                        {
                            tInfo.Category = (BlockCategory)(-1);
                        }
                        else if (innerArr[4] == "1")
                        {
                            tInfo.Category = BlockCategory.StrategyBlock;
                        }
                        else if (innerArr[4] == "2")
                        {
                            tInfo.Category = BlockCategory.UserDefined;
                        }
                        else if (innerArr[4] == "3")
                        {
                            tInfo.Category = BlockCategory.SystemDefined;
                        }

                        var ss = innerArr[2];
                        // Only records whose security text contains this marker are added. The
                        // first four characters of that text become the market and the trimmed
                        // remainder becomes the code.
                        if (ss.Contains("URFI"))
                        {
                            var market = ss.Substring(0, 4);
                            var code = ss.Substring(4).Trim();
                            tInfo.Security = new Core.Security(market, new Core.Code(code));
                            TList.Add(tInfo);
                        }
                    }
                }
            }
            return TList;
        }
    }
}
