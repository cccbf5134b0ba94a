using System;
using System.Text.RegularExpressions;

namespace Weldalio.Sdk
{
    /// <summary>
    /// 证券
    /// </summary>
    public struct Security:IVerifyable,IEquatable<Security>,IComparable<Security>
    {
        private readonly Market _market;
        private readonly Code _code;

        public static readonly Security _bad_value = new Security(Market._bad_value, Code._bad_value);
        public static Security bad_value { get { return _bad_value; } }

        public Security(Market market, Code code)
        {
            _market = market;
            _code = code;
        }

        /// <summary>
        /// The first four characters are the market and the rest is the code, so "USZI399006"
        /// splits into "USZI" and "399006". Inputs under five characters yield bad_value; a null
        /// string throws.
        /// </summary>
        public static Security FromString(string market_code_string)
        {            
            if(market_code_string.Length < 5)
            {           
                return bad_value;
            }
            else
            {
                Market market = new Market(market_code_string.Substring(0, 4));
                Code code = new Code(market_code_string.Substring(4));
                return new Security(market, code);
            }
        }

        public override string ToString()
        {
            // Inverse of FromString: market text followed by code text with no separator.
            return _market.ToString() + _code.ToString();
        }

        public bool IsBad
        {
            get
            {
                return _market.IsBad || _code.IsBad;
            }
        }

        public Market market { get { return _market; } }
        public Code code { get { return _code; } }

        /// <summary>
        /// Starts from the market's profile, or the bad-value profile if the market is unknown,
        /// then overrides price decimals and volume units per security.
        /// </summary>
        public MarketProfile profile
        {
            get
            {
                MarketProfile profile;
                if (!MarketProfiles.profile_dictionary.TryGetValue(_market, out profile))
                {
                    profile = MarketProfiles.profile_dictionary[Market._bad_value];
                }

                // Index futures get 3 price decimals when listed in Blocks.country_futures,
                // otherwise 1.
                if (this.market.IsIndexFuture)
                {
                    if (collection_profile.is_security_belong_future(this, Blocks.country_futures))
                    {
                        profile.price_decimal = 3;
                    }
                    else
                    {
                        profile.price_decimal = 1;
                    }
                }

                if (market.Equals(Markets.ShanghaiBond))
                {
                    // Shanghai bond codes starting "20" trade in units of 1000, "75" in 10, any
                    // other "7" in 100, and everything else in 10. The "75" test must stay inside
                    // the "7" branch.
                    if (Regex.IsMatch(code.ToString(), @"^20.*"))
                    {
                        profile.volume_unit = 1000;
                    }
                    else if (Regex.IsMatch(code.ToString(), "^7.*"))
                    {
                        if (Regex.IsMatch(code.ToString(), @"^75.*"))
                        {
                            profile.volume_unit = 10;
                        }
                        else
                        {
                            profile.volume_unit = 100;
                        }
                    }
                    else
                    {
                        profile.volume_unit = 10;
                    }
                }
                if (market.Equals(Markets.ShenzhenBond))
                {
                    // Shenzhen bond codes starting "003" or "8" trade in units of 100, all others
                    // in 10.
                    if (Regex.IsMatch(code.ToString(), "^003.*"))
                    {
                        profile.volume_unit = 100;
                    }
                    else if (Regex.IsMatch(code.ToString(), "^8.*"))
                    {
                        profile.volume_unit = 100;
                    }
                    else
                    {
                        profile.volume_unit = 10;
                    }
                }

                // 特殊指数精度处理
                if (defaults_special_decimal.code_decimal.ContainsKey(this.market))
                {
                    // Runs last, so a special decimal for this market replaces the index-future
                    // value set above.
                    UInt32 price_decimal = collection_profile.GetCodeDecimal(this, profile);
                    profile.price_decimal = price_decimal;
                }
                
                return profile;
            }
        }

        // 键功能需要
        // 第一步：重载运算符==
        // 第二步：重载Equals方法

        public static bool operator ==(Security lhs, Security rhs)
        {
            return lhs.Equals(rhs);
        }

        public static bool operator !=(Security lhs, Security rhs)
        {
            return !lhs.Equals(rhs);
        }

        public bool Equals(Security other)
        {
            if (market.Equals(other.market))
            {
                return code.Equals(other.code);
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Orders by the combined string, so market sorts before code.
        /// </summary>
        public int CompareTo(Security other)
        {
            return this.ToString().CompareTo(other.ToString());
        }

        // 获取相关指数
        public Security get_releated_market_security()
        {
            if (this.market.Equals(Markets.ShanghaiStockA))
            {
                return releated_securites.sh_index;
            }
            else if (this.market.Equals(Markets.ShenzhenStockA))
            {
                // Shenzhen A-shares map by code prefix: "002" to sz_small_market, "300" to
                // sz_cyb_market, the rest to sz_index. Markets other than Shanghai or Shenzhen
                // A-shares return bad_value.
                if (this.code.ToString().IndexOf("002") == 0)
                {
                    return releated_securites.sz_small_market; // 小盘股
                }
                else if (this.code.ToString().IndexOf("300") == 0)
                {
                    return releated_securites.sz_cyb_market; // 创业板
                }
                else
                {
                    return releated_securites.sz_index; // 深圳指数
                }
            }
            return bad_value;
        }

        // 中转Hevo.Core下的证券对象
        public Weldalio.Core.stock_security ToTempStockSecurty()
        {
            return new Weldalio.Core.stock_security(this.market.ToString(), this.code.ToString());
        }
    }    
}
