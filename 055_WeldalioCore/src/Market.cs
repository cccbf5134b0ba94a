/*
 * Represents a market by a normalized string, which alone decides equality, hashing and ToString.
 * Parse, also reached through the implicit string conversion, caches one instance per input text
 * in DataModelConstants.MarketCache. The private constructor upper-cases text codes and resolves
 * numeric legacy IDs by finding the MarketInfo with that OldID in
 * DataModelConstants.MarketDictionary. Info reads the same dictionary and inserts a default entry
 * for any market it lacks. The parent helpers mask a legacy ID down to its parent's ID and resolve
 * that back through the dictionary. ConvertTimeArg is a separate holder of time-zone conversion
 * settings.
 */
using System;
using System.Linq;
using Weldalio.Core.Data;

namespace Weldalio.Core
{
    /// <summary>
    /// 市场类型，支持 1.77、DCE 等格式的字符串。
    /// </summary>
    public class Market : IEquatable<Market>
    {
        /// <summary>
        /// IsNewMarket returns true only for a byte equal to this constant.
        /// </summary>
        private const byte cNewMarket = 85;

        /// <summary>
        /// The special market's text is read from a resource table on every access, and a market
        /// holding that text counts as bad.
        /// </summary>
        private static string spsecial => global::Resources.StringTable.GetString12();

        #region 相关操作符
        /// <summary>
        /// Assigning a string to a Market variable runs Parse, so the variable receives the cached
        /// instance.
        /// </summary>
        public static implicit operator Market(string market_string) => Parse(market_string);
        #endregion

        #region 实例方法属性
        /// <summary>
        /// 判断市场字符串的第 2、3 个字符是否与指定的大类市场名称相同
        /// </summary>
        /// <param name="mainMarketName">指定的大类市场名称，如 “D1”</param>
        public bool IsMatchMainMarketName(string mainMarketName)
        {
            // Compares the second and third characters of the normalized string with the
            // two-character name; for example, "D1" matches a market stored as "UD1X". Names of
            // any other length, and strings shorter than three characters, never match.
            if (mainMarketName.Length != 2) return false;
            if (ms_val.Length < 3) return false;
            return ms_val[1] == mainMarketName[0] && ms_val[2] == mainMarketName[1];
        }

        public static bool IsNullOrBad(Market value) => value == null || value.IsBad;
        public static bool IsGood(Market value) => IsNullOrBad(value) == false;

        /// <summary>
        /// 是否为无效市场
        /// </summary>
        public bool IsBad => string.IsNullOrEmpty(ms_val) || ms_val == spsecial;

        /// <summary>
        /// 是否和以下市场列表的其中之一相同
        /// </summary>
        /// <param name="markets">市场列表</param>
        public bool IsOneOf(params Market[] markets)
        {
            // Contains uses Market equality, so matching is by normalized string, not by instance.
            return markets.Contains(this);
        }
        /// <summary>
        /// 是否是新市场
        /// </summary>
        public static bool IsNewMarket(byte m_ch)
        {
            switch (m_ch)
            {
                case cNewMarket:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// 无效市场
        /// </summary>
        public static Market BadMarket { get; } = new Market(string.Empty);
        /// <summary>
        /// 特殊市场
        /// </summary>
        public static Market SpecailMarket { get; } = new Market(spsecial);
        #endregion

        #region 静态方法
        /// <summary>
        /// 解析字符串为市场类型，支持 1.77、DCE 等格式的字符串
        /// </summary>
        /// <param name="new_or_old_string">市场的文本，如 DCE</param>
        /// <returns>已解析为 Market 对象的结果</returns>
        public static Market Parse(string new_or_old_string)
        {
            // optimization below
            if (DataModelConstants.MarketCache.TryGetValue(new_or_old_string, out Market result))
                return result;

            // On a cache miss the new instance is stored under the exact input text, so "dce" and
            // "DCE" get separate cache entries that are nonetheless equal Markets.
            result = new Market(new_or_old_string);
            DataModelConstants.MarketCache[new_or_old_string] = result;
            return result;
        }

        private string ms_val = string.Empty;
        private Market(string new_or_old_string)
        {
            // Empty or null input keeps ms_val empty, which IsBad treats as the bad market.
            if (string.IsNullOrEmpty(new_or_old_string)) { ms_val = string.Empty; return; }
            if (new_or_old_string == spsecial){ ms_val = new_or_old_string; return; }

            char market_char0 = new_or_old_string[0];
            // Codes starting with U or u are upper-cased and kept without consulting the legacy ID
            // table.
            switch (market_char0)
            {
                case 'U':
                case 'u':
                    ms_val = new_or_old_string.ToUpper();
                    return;
            }

            // optimization
            try
            {
                short ms_old_market_number = 0;
                // A leading minus is read as an sbyte and reinterpreted as a byte, so "-1" becomes
                // 255. Text outside the sbyte range throws, and the catch keeps the input
                // unchanged.
                if (new_or_old_string[0] == '-')
                    ms_old_market_number = (byte)Convert.ToSByte(new_or_old_string);
                else
                {
                    if (short.TryParse(new_or_old_string, out short result))
                    {
                        ms_old_market_number = result;
                    }
                    else
                    {
                        // Non-numeric text such as "dce" or "1.77" fails short.TryParse and is
                        // stored upper-cased, as "DCE" or "1.77".
                        ms_val = new_or_old_string.ToUpper();
                        return;
                    }
                }
                // First throws when no MarketInfo carries the matching OldID, so the catch keeps
                // an unmatched number as its raw text.
                Market market = DataModelConstants.MarketDictionary.First(extract_from_old_ID).Key;

                // Copying the matched market's string makes a numeric legacy ID equal to that
                // market under Equals and GetHashCode.
                ms_val = market.ms_val;

                // ------------------------------------
                // inline
                // ------------------------------------
                bool extract_from_old_ID(System.Collections.Generic.KeyValuePair<Market, MarketInfo> pair)
                {
                    return pair.Value.OldID == ms_old_market_number;
                }
            }
            catch
            {
                ms_val = new_or_old_string;
            }
        }
        /// <summary>
        /// 解析旧版本市场 ID 为市场类型
        /// </summary>
        /// <param name="old_id">旧版本的 MkID</param>
        public static Market ParseFromOldID(short old_id)
        {
            // optimization
            try
            {
                // When nothing matches, FirstOrDefault returns a default pair whose Key is null,
                // which becomes BadMarket. Entries that Info adds for unknown markets carry OldID
                // 0, so a lookup for old ID 0 can match one of them.
                System.Collections.Generic.KeyValuePair<Market, MarketInfo> result = DataModelConstants.MarketDictionary.FirstOrDefault(extract_from_old_ID);
                return result.Key ?? BadMarket;

                // ------------------------------------
                // inline
                // ------------------------------------
                bool extract_from_old_ID(System.Collections.Generic.KeyValuePair<Market, MarketInfo> pair)
                {
                    return pair.Value.OldID == old_id;
                }
            }
            catch
            {
                return BadMarket;
            }
        }
        /// <summary>
        /// 解析旧版本市场 ID 字符串为市场类型 
        /// </summary>
        /// <param name="value">旧版本的 MkID</param>
        public static Market ParseFromOldID(string value)
        {
            try
            {
                // Null or empty input throws on the index and ends in the catch as BadMarket.
                if (value[0] == '-')
                {
                    if (sbyte.TryParse(value, out sbyte result))
                    {
                        // Negative text is mapped to a byte the same way as in the constructor, so
                        // "-1" looks up old ID 255.
                        return ParseFromOldID((byte)result);
                    }

                    return BadMarket;
                }
                else
                {
                    if (short.TryParse(value, out short result))
                    {
                        return ParseFromOldID(result);
                    }

                    return BadMarket;
                }
            }
            catch
            {
                return BadMarket;
            }
        }
        /// <summary>
        /// 从旧版市场 ID 中直接获取其父类市场的市场 ID
        /// </summary>
        public static uint GetParentOldID(short old_id)
        {
            try
            {
                // Old ID 0x0123 has bits inside the mask and gives 0x0100. Old ID 0x0023 has none,
                // so its low three bits are cleared instead, giving 0x0020. A negative short
                // sign-extends, so -1 gives 0x00FFFF00.
                uint market_id = (uint)old_id;
                const uint mask = 0x00ffff00;

                if ((market_id & mask) != 0) // 判断子市场
                {
                    return market_id & mask;
                }
                else
                {
                    return market_id & 0x000000f8;
                }
            }
            catch
            {
                return 0;
            }
        }
        /// <summary>
        /// 父类市场的旧版本市场 ID
        /// </summary>
        public uint ParentOldId
        {
            get
            {
                if (Info != null)
                {
                    // A market missing from the dictionary gets a default MarketInfo with OldID 0,
                    // so its parent ID is 0.
                    return GetParentOldID(Info.OldID);
                }

                return 0;
            }
        }
        /// <summary>
        /// 父类市场
        /// </summary>
        public Market ParentMarket
        {
            get
            {
                const uint mask = 0x00ffff00;
                if (Info != null)
                {
                    uint oldID = (uint)Info.OldID;
                    if ((oldID & mask) != 0) // 判断子市场
                    {
                        // Uses the same masking as GetParentOldID; the result is cast back to
                        // short and looked up, giving BadMarket when no market has that ID.
                        return ParseFromOldID((short)(oldID & mask));
                    }
                    else
                    {
                        return ParseFromOldID((short)(oldID & 0x000000f8));
                    }
                }
                return BadMarket;
            }
        }
        /// <summary>
        /// 返回市场的旧版本市场 ID ，若果没有旧版本则返回新版市场的字符串表述。
        /// </summary>
        public string OldIdOrNewMarket
        {
            get
            {
                MarketInfo info = this.Info;
                // OldID 0 means there is no legacy ID, so the normalized string is returned
                // instead; for example, OldID 177 gives "177".
                if (info.OldID != 0)
                {
                    return info.OldID.ToString();
                }

                return this.ms_val;
            }
        }
        /// <summary>
        /// 根据市场父类的旧版本市场的市场 ID 从解析出市场
        /// </summary>
        /// <param name="marketId">市场ID</param>
        /// <returns>市场</returns>
        public static Market ParseFromParentOldID(string marketId)
        {
            if (string.IsNullOrWhiteSpace(marketId))
            {
                return BadMarket;
            }

            // A leading minus follows the same sbyte-to-byte rule as ParseFromOldID. Text that
            // does not parse gives BadMarket, as do null and blank input.
            if (marketId.IndexOf('-') == 0)
            {
                if (sbyte.TryParse(marketId, out sbyte result))
                {
                    return ParseFromParentOldID((byte)result);
                }
            }
            else
            {
                if (short.TryParse(marketId, out short result))
                {
                    return ParseFromParentOldID(result);
                }
            }

            return BadMarket;
        }
        /// <summary>
        /// 从父类市场的旧版本市场 ID 中直接获取其市场
        /// </summary>
        public static Market ParseFromParentOldID(short old_id)
        {
            try
            {
                // Maps a child legacy ID to its parent's ID and then to the parent market; for
                // example, 0x0123 resolves to the market whose OldID is 0x0100.
                return ParseFromOldID((short)GetParentOldID(old_id));
            }
            catch
            {
                return BadMarket;
            }
        }
        /// <summary>
        /// 获取市场的详细信息
        /// </summary>
        public MarketInfo Info 
        { 
            get
            {
                DataModelConstants.MarketDictionary.TryGetValue(this, out MarketInfo result);
                // An unknown market gets a default MarketInfo that is written into the shared
                // dictionary. The first Info read on any unlisted market, BadMarket included,
                // therefore adds an entry that later OldID lookups also scan.
                if (result == null)
                {
                    result = new MarketInfo
                    {
                        Name = new MuiString { Zh_Cn = MuiString.CH_UnKnoW },
                        OldID = 0,
                        ShortPrompt = new MuiString(),
                        ShareCountPerUnit = 100,
                        DecimalDigits = 3,
                        DefaultAxisYType = AxisYType.Default,
                        TradeTime = new TradeTimeSpanCollection()
                    };
                    DataModelConstants.MarketDictionary[this] = result;
                }
                return result;
            }
        }
        #endregion

        #region 重载方法
        /// <summary>
        /// Returns the normalized string, for example "DCE" for the input "dce".
        /// </summary>
        public override string ToString() => this.ms_val;
        public override bool Equals(object obj)
        {
            if (object.ReferenceEquals(this, obj)) return true;
            if (!(obj is Market objM)) return false;
            return ValuesEqual(this, objM);
        }
        public bool Equals(Market value)
        {
            if (object.ReferenceEquals(this, value)) return true;
            if (object.ReferenceEquals(value, null)) return false;
            return ValuesEqual(this, value);
        }
        /// <summary>
        /// This is the static overload used by == and !=; null equals only null.
        /// </summary>
        public static bool Equals(Market marketA, Market marketB)
        {
            if (ReferenceEquals(marketA, marketB)) return true;
            if (ReferenceEquals(marketA, null)) return false;
            if (ReferenceEquals(marketB, null)) return false;
            return ValuesEqual(marketA, marketB);
        }
        private static bool ValuesEqual(Market marketA, Market marketB)
        {
            // Uses ordinal, case-sensitive string equality; because the constructor upper-cases
            // text codes, differently cased text codes compare equal.
            return marketA.ms_val.Equals(marketB.ms_val);
        }
        public static bool operator ==(Market left, Market right)
        {
            return Equals(left, right);
        }
        public static bool operator !=(Market left, Market right)
        {
            return !Equals(left, right);
        }
        public override int GetHashCode()
        {
            // The hash follows the normalized string, so Markets that are equal always hash alike.
            if (this.ms_val == null) return string.Empty.GetHashCode();
            return this.ms_val.GetHashCode();
        }
        #endregion
    }

    #region 辅助类
    /// <summary>
    /// 时区、夏令时的时间转换
    /// </summary>
    public class ConvertTimeArg
    {
        /// <summary>
        /// 待转换的时间戳数。从 UTC 时间 1970 年 1 月 1 日 00:00:00 起
        /// 到指定时刻的秒数（忽略任何 leap seconds）
        /// </summary>
        public long TimeStamp { get; set; }
        /// <summary>
        /// 待转换的时间
        /// </summary>
        public DateTime Time { get; set; } = new DateTime(1970, 1, 1);
        /// <summary>
        /// 所属时区，默认“北京标准时间”时区
        /// </summary>
        public int TimeZone { get; set; } = -28800;
        /// <summary>
        ///  时区的名称
        /// </summary>
        public string TimeZoneStr { get; set; } = global::Resources.StringTable.GetString13();
        /// <summary>
        /// 是否是夏令时，默认不是
        /// </summary>
        public bool IsDayLight { get; set; } = false;
        /// <summary>
        /// 待转换成目标时区，默认香港时区
        /// </summary>
        public int TimeZoneConvert { get; set; } = -28800;
        /// <summary>
        /// 目标时间是否是夏令时，默认不是
        /// </summary>
        public bool IsDayLightConvert { get; set; } = false;
    }
    #endregion
}
