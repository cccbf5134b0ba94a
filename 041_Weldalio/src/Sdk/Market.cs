/*
 * Value type for a market code string, compared by that string. Empty, null and "SPECIAL" codes
 * count as bad and all equal one another with hash 0, so they act as one invalid value in
 * dictionaries such as Markets.MarketInfos. The classification properties test membership against
 * the constants in Markets, and Info and ParseFromOldID translate between markets and the numeric
 * ids in that table.
 */
using System;
using System.Linq;

namespace Weldalio.Sdk {
    public class MarketInfo {

        public readonly short OldID;

        internal MarketInfo(short old_id) {
            this.OldID = old_id;
        }
    }

    public struct Market : IVerifyable, IEquatable<Market>, IComparable<Market> {

        readonly string _market_string;

        public Market(string market_string) {
            this._market_string = market_string;
        }

        /// <summary>
        /// Lets a plain code such as "USHA" be used wherever a Market is expected, for example
        /// IsOneOf("USHA").
        /// </summary>
        public static implicit operator Market(string market_string) {
            return new Market(market_string);
        }
        /// <summary>
        /// First throws when no entry has the id, and that is turned into default(Market), a bad
        /// value. Example: 17 yields USHA, 99 yields a bad market.
        /// </summary>
        public static Market ParseFromOldID(short old_id) {
            try {
                var mkinfo = Markets.MarketInfos.First(kv => kv.Value.OldID == old_id);
                return mkinfo.Key;
            } catch {
                return default(Market);
            }
        }

        /// <summary>
        /// Null for markets absent from Markets.MarketInfos.
        /// </summary>
        public MarketInfo Info {
            get {
                MarketInfo info = null;
                Markets.MarketInfos.TryGetValue(this, out info);
                return info;
            }
        }

        public bool IsBad {
            get {
                return string.IsNullOrEmpty(_market_string) || _market_string == "SPECIAL";
            }
        }

        public override string ToString() {
            return this._market_string;
        }
        public static bool operator ==(Market lhs, Market rhs) {
            return lhs.Equals(rhs);
        }
        public static bool operator !=(Market lhs, Market rhs) {
            return !lhs.Equals(rhs); 
        }

        /// <summary>
        /// Cases: both bad gives true; otherwise, if either code is null or empty, false; otherwise
        /// ordinal string comparison, so "SPECIAL" against a real code is false and codes are
        /// case-sensitive.
        /// </summary>
        public bool Equals(Market other) {
            if (other.IsBad && this.IsBad) {
                return true;
            } else if (string.IsNullOrEmpty(other._market_string) || string.IsNullOrEmpty(this._market_string)) {
                return false;
            } else {
                return this._market_string.Equals(other._market_string);
            }
        }

        /// <summary>
        /// Orders by the raw code ordinally, with null first; unlike Equals it tells "" and
        /// "SPECIAL" apart.
        /// </summary>
        public int CompareTo(Market other) {
            return string.CompareOrdinal(this._market_string, other._market_string);
        }
        /// <summary>
        /// Returns 0 for every bad value so they hash alike, matching Equals.
        /// </summary>
        public override int GetHashCode() {
            if (this.IsBad) {
                return 0;
            }
            return this._market_string.GetHashCode();
        }

        public bool CanSupportLeadIndex
        {
            get
            {
                return IsOneOf(Markets.ShanghaiIndex, Markets.ShenzhenIndex);
            }
        }
        /// <summary>
        /// 香港市场，包括 香港指数、恒生指数、恒生基金
        /// </summary>
        public bool IsOneOfHongkong {
            get {
                return this.IsOneOf(Markets.HongkongIndex, Markets.HongkongFund, Markets.HongkongStock, Markets.HongkongStockG, Markets.HongkongW, Markets.HongkongD, Markets.HongkongB);
            }
        }

        /// <summary>
        /// 是否为期货市场，上期所、大商所、中金所、外盘期货
        /// </summary>
        public bool IsFutureStock {
            get {
                return this.IsOneOf(Markets.ShangHaiFutures, Markets.DaLianFutures, Markets.ZhengZhouFutures, Markets.ForeignFutures);
            }
        }

        /// <summary>
        /// Counts the Shanghai risk-warning and Shenzhen delisting-arrangement markets as A shares
        /// too.
        /// </summary>
        public bool IsOneOfShanghaiShenzhenStockA {
            get {
                return this.IsOneOf(Markets.ShanghaiStockA, Markets.ShenzhenStockA, Markets.ShanghaiRisk, Markets.QuitArrange);
            }
        }

        /// <summary>
        /// 包括现货和期货
        /// </summary>
        public bool IsFutureOrSpot {
            get {
                return this.IsOneOf(Markets.ShangHaiGold, Markets.IndexFuture,Markets.ShangHaiFutures, Markets.DaLianFutures, Markets.ZhengZhouFutures, Markets.ForeignFutures);
            }
        }

        public bool IsIndexFuture
        {
            get
            {
                return this.IsOneOf(Markets.IndexFuture);
            }
        }

        public bool IsSpot {
            get {
                return this.IsOneOf(Markets.ShangHaiGold);
            }
        }

        public bool IsOneOfUsa {
            get {
                return this.IsOneOf(Markets.UsaAmes, Markets.UsaIndex, Markets.UsaNasdaqQ, Markets.UsaNasdaqS, Markets.UsaNyse);
            }
        }


        public bool IsOneOfForeign {
            get {
                return this.IsOneOf(Markets.BasicForeignExchange, Markets.ReverseForeignExchange, Markets.CrossForeignExchange);
            }
        }

        public bool IsOneofBonds {
            get {
                return this.IsOneOf(Markets.ShanghaiBond, Markets.ShenzhenBond);
            }
        }

        public bool IsOneOfStockB {
            get {
                return this.IsOneOf(Markets.ShanghaiStockB, Markets.ShenzhenStockB);
            }
        }
        /// <summary>
        /// NewThreeBoardA shares the code "USTA" with Markets.RentetiaSanBan, so that constant also
        /// matches here.
        /// </summary>
        public bool IsOneOfNewThree {
            get {
                return this.IsOneOf(Markets.NewThreeBoardA, Markets.NewThreeBoardB, Markets.NewThreeBoardIndex, Markets.NewThreeBoardT);
            }
        }

        public bool IsOneOfFund {
            get {
                return this.IsOneOf(Markets.ShanghaiFund, Markets.ShenzhenFund);
            }
        }
        /// <summary>
        /// With no arguments this returns true and IsOneOf returns false; both compare with ==, so
        /// bad values match each other.
        /// </summary>
        public bool IsNotOneOf(params Market[] markets) {
            foreach (var market in markets) {
                if (this == market) {
                    return false;
                }
            }
            return true;
        }

        public bool IsOneOf(params Market[] markets) {
            foreach (var market in markets) {
                if (this == market) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Compares equal to default(Market) and Markets.Special, since all three are bad.
        /// </summary>
        internal static readonly Market _bad_value = new Market("");
    }
}
