/*
 * Reduces an old market ID to its parent ID with bit masks and converts it to a Market, giving
 * Market.BadMarket for blank, out-of-range or failing input.
 */
using System;


using Weldalio.Core;
using Weldalio.Core.Protocols;

namespace Weldalio.Sdk
{
    public static class MarketUtility
    {
        /// <summary>
        /// Keeps bits 8–23 if any of them is set; otherwise keeps the low byte with its three
        /// lowest bits cleared. 0x0123 gives 0x0100, and 43 gives 40.
        /// </summary>
        public static UInt32 GetParengtOldID(short old_id)
        {
            try
            {
                var intId = (UInt32)old_id;
                const UInt32 specMask = 0x00FF_FF00u;
                if ((intId & specMask) != 0)
                    return intId & specMask;

                const UInt32 groupMask = 0x0000_00f8;
                return intId & groupMask; //分类
            }
            catch (Exception ex)
            {
                return 0;
            }
        }

        public static Market ParseFromParentOldID(string marketId)
        {
            if (string.IsNullOrWhiteSpace(marketId)) return Market.BadMarket;

            //第一个字符是负号
            if (marketId.IndexOf('-') == 0)
            {
                // A leading minus maps -128..-1 onto 128..255, e.g. -8 becomes 248.
                if (sbyte.TryParse(marketId, out sbyte v)) return ParseFromParentOldID((short)(byte)v);
            }
            else
            {
                if (byte.TryParse(marketId, out byte v)) return ParseFromParentOldID(v);
            }

            return Market.BadMarket;
        }

        public static Market ParseFromParentOldID(short old_id)
        {
            try
            {
                return Market.ParseFromOldID((short)GetParengtOldID(old_id)); //旧id的值必然为正数
            }
            catch (Exception ex)
            {
                return Market.BadMarket;
            }

        }
    }
}
