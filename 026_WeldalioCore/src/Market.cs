/*
 * Wraps a normalized market string in a value type whose equality, hashing and dictionary lookups
 * all use that string. Parsing accepts either a market string or a numeric old ID, which it
 * resolves through Constants.MarketDictionary. The many Is* properties test membership in fixed
 * groups of markets through IsOneOf. Info, ParentMarket and ChangeTradeTime all reach the shared
 * MarketInfo stored in that dictionary. A default Market holds a null string, which IsBad,
 * GetHashCode and ToString handle like the empty string.
 */
using Weldalio.Core.Data;
using Weldalio.Core.Protocols;
using System;
using System.Linq;

namespace Weldalio.Core
{
    public struct Market : IEquatable<Market>
    {
        public static Market BadMarket { get; } = new Market(string.Empty);

        /// <summary>
        /// Lets a plain string be used where a Market is expected, with the same normalization as
        /// Parse.
        /// </summary>
        public static implicit operator Market(string market_string)
        {
            return new Market(market_string);
        }

        public bool IsMatchMainMarketName(string mainMarketName)
        {
            // Compares characters 1 and 2 of the market string with a two-character name. For
            // example, "XYZ" matches "YZ". A null argument, or a default Market with a null
            // string, throws NullReferenceException.
            if (mainMarketName.Length != 2 || market_string.Length < 3) return false;
            return market_string[1] == mainMarketName[0] && market_string[2] == mainMarketName[1];
        }

        public bool CanSupportLeadIndex
        {
            get
            {
                return IsOneOf(Markets.ShanghaiIndex, Markets.ShenzhenIndex, Markets.UZZI);
            }
        }

        public bool IsOneOfHongkong
        {
            get
            {
                return IsOneOf(Markets.HongkongIndex, Markets.HongkongFund, Markets.HongkongStock, Markets.HongkongStockG, Markets.HongkongW, Markets.HongkongD, Markets.HongkongB);
            }
        }

        public bool IsFutureStock
        {
            get
            {
                return IsOneOf(Markets.ShangHaiFutures, Markets.DaLianFutures, Markets.ZhengZhouFutures, Markets.ForeignFutures);
            }
        }

        public bool IsOneOfShanghaiShenzhenStockA
        {
            get
            {
                return IsOneOf(Markets.ShanghaiStockA, Markets.ShenzhenStockA, Markets.ShanghaiRisk, Markets.QuitArrange);
            }
        }

        /// <summary>
        /// Adds ForeignFutures to the domestic group used by IsDomesticFuture.
        /// </summary>
        public bool IsFutureOrSpot
        {
            get
            {
                return IsOneOf(Markets.ShangHaiGold, Markets.IndexFuture, Markets.ShangHaiFutures, Markets.DaLianFutures, Markets.ZhengZhouFutures, Markets.ForeignFutures);
            }
        }

        public bool IsIndexFuture
        {
            get
            {
                return IsOneOf(Markets.IndexFuture);
            }
        }

        public bool IsSpot
        {
            get
            {
                return IsOneOf(Markets.ShangHaiGold);
            }
        }

        public bool IsOneOfUsa
        {
            get
            {
                return IsOneOf(Markets.UsaAmes, Markets.UsaIndex, Markets.UsaNasdaqQ, Markets.UsaNasdaqS, Markets.UsaNyse);
            }
        }

        public bool IsOneOfForeign
        {
            get
            {
                return IsOneOf(Markets.BasicForeignExchange, Markets.ReverseForeignExchange, Markets.CrossForeignExchange);
            }
        }

        public bool IsOneofBonds
        {
            get
            {
                return IsOneOf(Markets.ShanghaiBond, Markets.ShenzhenBond);
            }
        }

        public bool IsOneOfStockB
        {
            get
            {
                return IsOneOf(Markets.ShanghaiStockB, Markets.ShenzhenStockB);
            }
        }

        public bool IsOneOfNewThree
        {
            get
            {
                return IsOneOf(Markets.NewThreeBoardA, Markets.NewThreeBoardB, Markets.NewThreeBoardIndex, Markets.NewThreeBoardT);
            }
        }

        public bool IsOneOfFund
        {
            get
            {
                return IsOneOf(Markets.ShanghaiFund, Markets.ShenzhenFund);
            }
        }


        public bool IsNotOneOf(params Market[] markets)
        {
            return !IsOneOf(markets);
        }

        public bool IsOneOf(params Market[] markets)
        {
            // Contains uses Equals, so this is a string comparison. Called with no arguments,
            // IsOneOf is false and IsNotOneOf is true.
            return markets.Contains(this);
        }

        public bool IsDomesticFuture
        {
            get
            {
                return IsOneOf(Markets.ShangHaiGold, Markets.IndexFuture, Markets.ShangHaiFutures, Markets.DaLianFutures, Markets.ZhengZhouFutures);
            }
        }

        public bool IsProOrderFuture
        {
            get
            {
                // The same as IsDomesticFuture without ShangHaiGold.
                return IsOneOf(Markets.IndexFuture, Markets.ShangHaiFutures, Markets.DaLianFutures, Markets.ZhengZhouFutures);
            }
        }

        public bool IsProductFuturePro
        {
            get
            {
                // Works by exclusion: every market not listed, including bad or unknown ones,
                // gives true.
                if (IsOneOfHongkong || IsOneOfUsa || IsOneOf(Markets.UKIndex, Markets.UKQBYG, Markets.ShanghaiFund, Markets.ShenzhenFund, Markets.ShanghaiBond, Markets.ShenzhenBond, Markets.NewThreeBoardA, Markets.NewThreeBoardB, Markets.NewThreeBoardT, Markets.NewThreeBoardIndex))
                {
                    return false;
                }

                return true;
            }
        }

        public void ChangeTradeTime(string timeString)
        {
            // One trailing comma is removed so Split does not yield a final empty element. An
            // empty timeString makes the index -1 and throws.
            if (timeString[timeString.Length - 1] == ',')
            {
                timeString = timeString.Substring(0, timeString.Length - 1);
            }

            string[] dateStrings = timeString.Split(',');
            // Info returns the shared MarketInfo object, so this replaces the trade times that
            // every equal Market sees. An unknown market has a null Info and throws.
            Info.TradeTime = TradeTimeSpanCollection.FromFieldStrings(dateStrings);
        }


        public bool IsBad
        {
            // "SPECIAL" is kept verbatim by the constructor but still counts as bad.
            get { return string.IsNullOrEmpty(market_string) || market_string == "SPECIAL"; }
        }



        #region static methods

        public static Market Parse(string new_or_old_string)
        {
            return new Market(new_or_old_string);
        }

        #endregion

        private Market(string new_or_old_string)
        {
            if (string.IsNullOrEmpty(new_or_old_string))
            {
                market_string = string.Empty;
            }
            else
            {
                if (new_or_old_string == "SPECIAL")
                {
                    market_string = new_or_old_string;
                }
                else if (new_or_old_string.ToUpper()[0] == 'U')
                {
                    market_string = new_or_old_string.ToUpper();
                }
                else
                {
                    try
                    {
                        short old_id = 0;
                        // A leading '-' is read as an sbyte and reinterpreted as a byte, so "-1"
                        // becomes old ID 255 and "-2" becomes 254.
                        if (new_or_old_string[0] == '-')
                        {
                            old_id = (byte)Convert.ToSByte(new_or_old_string);
                        }
                        else
                        {
                            old_id = Convert.ToInt16(new_or_old_string);
                        }

                        // First throws when no entry has this old ID. That, or any number format
                        // error, falls to the catch, which keeps the raw input, so "17" with no
                        // match stays "17".
                        market_string = Constants.MarketDictionary.First(kv => (kv.Value.OldID == old_id)).Key.market_string;
                    }
                    catch
                    {
                        market_string = new_or_old_string;
                    }
                }

            }
        }

        public static Market ParseFromOldID(short old_id)
        {
            try
            {
                // When nothing matches, FirstOrDefault gives a default pair whose Key is a Market
                // with a null string. IsBad is true for it, but == with BadMarket is false,
                // because null and "" differ.
                var totalMarket = Constants.MarketDictionary.FirstOrDefault(kv => (kv.Value.OldID == old_id)).Key;
                return totalMarket;
            }
            catch
            {
                return Market.BadMarket;
            }
        }

        public static Market ParseFromOldID(string value)
        {
            try
            {
                // Null or empty input throws here and is caught, giving BadMarket.
                if (value[0] == '-')
                {
                    sbyte old_id = 0;

                    if (sbyte.TryParse(value, out old_id))
                    {
                        // The same sbyte-to-byte reinterpretation as the constructor, so "-1"
                        // looks up old ID 255.
                        return ParseFromOldID((short)(byte)old_id);
                    }
                }
                else
                {
                    byte old_id;
                    // Unlike the constructor, which accepts any Int16, non-negative input here
                    // must fit in a byte (0 to 255). Anything larger gives BadMarket.
                    if (byte.TryParse(value, out old_id))
                    {
                        return ParseFromOldID((short)old_id);
                    }
                }
            }
            catch
            {
                // do nothing
            }

            return BadMarket;
        }

        /// <summary>
        ///  父市场
        /// </summary>
        public Market ParentMarket
        {
            get
            {
                const uint Normal_Mask = 0xF8;
                const uint Stock_B_Mask = 0xFFFF00;

                // Info is null for markets missing from the dictionary, and those have BadMarket
                // as their parent.
                if (this.Info != null)
                {
                    // A negative OldID sign-extends in the cast to uint, so it always has bits in
                    // Stock_B_Mask set and takes the first branch.
                    var old_id = (uint)this.Info.OldID;
                    if ((old_id & Stock_B_Mask) != 0)
                    {
                        // Any old ID with bits 8 to 23 set keeps only those bits. For example,
                        // 0x0120 gives parent 0x0100.
                        return ParseFromOldID((short)(old_id & Stock_B_Mask));
                    }
                    // Otherwise the low three bits are cleared. For example, old ID 19 (0x13)
                    // gives parent 16 (0x10), and 16 is its own parent.
                    return ParseFromOldID((short)(old_id & Normal_Mask));
                }
                return BadMarket;
            }
        }

        public MarketInfo Info
        {
            get
            {
                MarketInfo info;

                // The lookup uses this struct's string-based Equals and GetHashCode, and a missing
                // entry leaves info null.
                Constants.MarketDictionary.TryGetValue(this, out info);

                return info;
            }
        }

        #region 接口及操作符重载 IEquatable<Market>
        public override bool Equals(object obj)
        {
            return (obj is Market) && this == (Market)obj;
        }

        public bool Equals(Market code)
        {
            return this == code;
        }

        public static bool operator ==(Market left, Market right)
        {
            // Ordinal string equality, so markets differing only in case are different, except the
            // 'U' forms, which the constructor upper-cases.
            return left.market_string == right.market_string;
        }

        public static bool operator !=(Market left, Market right)
        {
            return !(left == right);
        }

        public override int GetHashCode()
        {
            // Hashing null like "" keeps a default Market and BadMarket in the same bucket.
            if (this.market_string == null)
            {
                return string.Empty.GetHashCode();
            }
            else
            {
                return this.market_string.GetHashCode();
            }
        }
        #endregion




        private string market_string { get; set; }

        public override string ToString()
        {
            if (market_string == null)
            {
                return string.Empty;
            }
            else
            {
                return market_string;
            }
        }
    }

    public class MarketInfo
    {
        /// <summary>
        /// The numeric ID matched by Parse and ParseFromOldID, and masked by ParentMarket to find a
        /// parent.
        /// </summary>
        public short OldID { get; set; }
        public MuiString Name { get; set; }
        public MuiString ShortPrompt { get; set; }
        public uint ShareCountPerUnit { get; set; }
        public uint DecimalDigits { get; set; }
        public AxisYType DefaultAxisYType { get; set; }

        /// <summary>
        /// 交易时间段
        /// </summary>
        public TradeTimeSpanCollection TradeTime { get; set; }
    }
}
