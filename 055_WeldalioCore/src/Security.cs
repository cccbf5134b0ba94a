/*
 * Identifies a security as a Market plus a Code, with a shared bad instance for invalid input.
 * Constructors parse or take the two parts, which never change afterwards because both setters are
 * private. ToString caches the formatted pair, and GetHashCode and CompareTo build on that text.
 * Equality treats a bad security as unequal to everything but itself. A static switch makes all
 * comparisons use the markets' ParentOldId instead of the Market. GetReleatedMarketSecurity maps a
 * stock to its reference index.
 */
#region Using Directives

using System;
using System.Collections.Generic;
#endregion

namespace Weldalio.Core
{
	public class Security : IEquatable<Security>
    {
        /// <summary>
        /// True for null, or for a security whose market or code is null or bad.
        /// </summary>
        public static bool IsNullOrBad(Security value)
        {
            return value ==null || value.IsBad;
        }

        public static bool IsGood(Security value)
        {
            return !IsNullOrBad(value);
        }

        private static readonly Security _bad = new Security(Weldalio.Core.Market.BadMarket, Code.BadCode);

        public static Security BadSecurity
		{
            get { return _bad; }
		}

        /// <summary>The bad security under the name the older SDK files read.</summary>
        public static Security bad_value => _bad;


        /// <summary>
        /// Both FromString overloads delegate to SecurityResolver instead of building a new
        /// Security here.
        /// </summary>
        public static Security FromString(string marketCodeString)
        {
            return global::Annotations.SecurityResolver.GetSecurity(marketCodeString);
        }

        public static Security FromString(Market market,string code)
        {
            return global::Annotations.SecurityResolver.GetSecurity(market,code);
        }

        private string m_strMarketCode;
        private bool _isUnsupport = false;
        private Market _market;
        private Code _code;

        public static readonly List<string> OtcFundFeatures = new List<string>() { Resources.StringTable.GetString80(), Resources.StringTable.GetString81(),
            Resources.StringTable.GetString82(), Resources.StringTable.GetString83(), Resources.StringTable.GetString84() };
        

        /// <summary>
        /// Process-wide: changing it alters how every pair of securities compares from then on.
        /// </summary>
        private static bool _EnableCompareParentMarket = false;
        /// <summary>
        /// 是否按照老市场id比较
        /// </summary>
        public static bool IsEnableCompareParentMarket
        {
            get { return Security._EnableCompareParentMarket; }
            set { Security._EnableCompareParentMarket = value; }
        }
        public bool isUnsurpport
        {
            get { return _isUnsupport; }
            set { _isUnsupport = value; }
        }

        public Security(Market market, Code code)
        {
            this.Market = market;
            this.Code = code;
            isUnsurpport = false;
        }

        public Security(string marketString, Code code)
        {
            this.Market = Weldalio.Core.Market.Parse(marketString);
            this.Code = code;
            isUnsurpport = false;
        }

        public Security(string marketString, string codeString)
            : this(marketString, new Code(codeString))
        {
            isUnsurpport = false;
        }

        public Security(Market market, string codeString) :
            this(market, new Code(codeString))
        {
            isUnsurpport = false;
        }

        /// <summary>
        /// The first four characters name the market and the rest form the code, so a ten-character
        /// string splits into a four-character market and a six-character code. Shorter strings
        /// yield BadMarket and a string-table code, which makes the result bad. A null argument
        /// throws at the Length check.
        /// </summary>
        public Security(string marketCodeString)
        {
            if (marketCodeString.Length >= 4)
            {
                this.Market = Market.Parse(marketCodeString.Substring(0, 4));
                this.Code = new Code(marketCodeString.Substring(4));
            }
            else
            {
                this.Market = Weldalio.Core.Market.BadMarket;
                this.Code = new Code(Resources.StringTable.GetString7());
            }
            isUnsurpport = false;
        }

        /// <summary>
        /// Orders by the cached market-code text, so codes are compared as strings; a null other
        /// throws.
        /// </summary>
        public int CompareTo(Security other)
        {
            return ToString().CompareTo(other.ToString());
        }

        /// <summary>
        /// Formats once and reuses the text. The cache stays correct because Market and Code cannot
        /// change after construction.
        /// </summary>
        public override string ToString()
        {
            if (m_strMarketCode == null)
            {
                m_strMarketCode = string.Format(Resources.StringTable.GetString79(), Market, Code);
            }

            return m_strMarketCode;
        }

        public override bool Equals(object obj)
        {
            if (object.ReferenceEquals(this, obj))
                return true;
            Security mc = obj as Security;
            if ((object)mc == null)
                return false;

            return IsEqual(this, mc);
        }

        public bool Equals(Security value)
        {
            return IsEqual(this, value);
        }

        /// <summary>
        /// Two nulls count as equal; in every other case IsEqual decides.
        /// </summary>
        public static bool Equals(Security secA, Security secB)
        {
            if ((object)secA == null && (object)secB == null)
            {
                return true;
            }
            return IsEqual(secA, secB);
        }


        /// <summary>
        /// Order matters: the reference check lets a bad security equal itself, and after that a
        /// bad or null side makes the result false, so two separate bad instances are unequal.
        /// </summary>
        private static bool IsEqual(Security a, Security b)
        {
            if ((object)a == (object)b)
                return true;
            if ((object)a == null || a.IsBad)
                return false;
            if ((object)b == null || b.IsBad)
                return false;

            if (IsEnableCompareParentMarket)
            {
                UInt32 aOld = a.Market.ParentOldId;
                UInt32 bOld = b.Market.ParentOldId;
                return aOld.Equals(bOld) && a.Code.Equals(b.Code);
            }
            else
            {
                return a.Market.Equals(b.Market) && a.Code.Equals(b.Code);
            }
        }

        /// <summary>
        /// Routes through the static Equals, so comparing with null calls no instance member and
        /// does not throw.
        /// </summary>
        public static bool operator ==(Security left, Security right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(Security left, Security right)
        {
            return !Equals(left, right);
        }

        public override int GetHashCode()
        {
            return ToString().GetHashCode();
        }

        /// <summary>
        /// The index a stock is compared with (the older Sdk copy's get_releated_market_security): the
        /// Shanghai index for Shanghai A shares; for Shenzhen A shares the small-board index (codes 002...),
        /// the ChiNext index (300...) or the Shenzhen index; BadSecurity for other markets.
        /// </summary>
        public Security GetReleatedMarketSecurity()
        {
            if (Market.Equals(Weldalio.DataModel.Business.Markets.ShanghaiStockA))
            {
                return Weldalio.Sdk.releated_securites.sh_index;
            }
            if (Market.Equals(Weldalio.DataModel.Business.Markets.ShenzhenStockA))
            {
                // Prefix checks run on the code's ToString text with culture-sensitive StartsWith,
                // and a Shenzhen code matching neither prefix gets the Shenzhen index.
                string code = Code.ToString();
                if (code.StartsWith("002"))
                {
                    return Weldalio.Sdk.releated_securites.sz_small_market;
                }
                if (code.StartsWith("300"))
                {
                    return Weldalio.Sdk.releated_securites.sz_cyb_market;
                }
                return Weldalio.Sdk.releated_securites.sz_index;
            }
            return BadSecurity;
        }

        #region properties

        public Market Market
        {
            get { return _market;}
            private set { _market = value; }
        }

        public Code Code
        {
            get { return _code; }
            private set { _code = value; }
        }

	    public bool IsBad
	    {
            // Bad when either part is null or reports itself bad.
            get { return Weldalio.Core.Market.IsNullOrBad(Market) || Code.IsNullOrBad(Code); }
	    }

        #endregion properties
    }
}
