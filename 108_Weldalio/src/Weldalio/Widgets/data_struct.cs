/*
 * Holds plain trade records and converts them to and from comma-separated text using the invariant
 * culture. data_struct reads a '|'-separated list of records holding price, volume, direction
 * class and time. per_trade_data_struct reads the same kind of record with an amount in front, and
 * picks the order number that matches its trade direction. every_trade_struct only carries buy and
 * sell volume and amount totals.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Windows;

using Weldalio.Sdk;

namespace Weldalio.Widgets {
    public class data_struct {
        public double price;
        public double vol;
        public double volclass;
        public double time;
        public data_struct(double pr, double vo, double volc, double trade_time) {
            this.price = pr;
            this.vol = vo;
            this.volclass = volc;
            this.time = trade_time;
        }
        /// <summary>
        /// Null or empty input gives null rather than an empty list. Empty segments, such as the
        /// one after a trailing '|', are skipped, but a malformed segment is added as a null entry,
        /// so callers must check each item.
        /// </summary>
        public static List<data_struct> FromHuaCodeStringList(string value) {
            if (string.IsNullOrEmpty(value)) return null;
            var arr = value.Split('|');
            List<data_struct> values = new List<data_struct>();
            foreach (var item in arr) {
                if (string.IsNullOrEmpty(item)) continue;
                values.Add(FromHuaCodeString(item));
            }
            return values;
        }
        public static data_struct FromHuaCodeString(string value){
            var arr = value.Split(new[] { ',' }, System.StringSplitOptions.None);
            double price, vol, volclass_dou;
            double time=0;
            var st = NumberStyles.Float | NumberStyles.AllowThousands;
            var ci = CultureInfo.InvariantCulture;
            // All four leading fields must parse, and extra fields are ignored; the direction
            // class is kept as a double here, unlike the int in per_trade_data_struct.
            if (arr.Length >= 4  && double.TryParse(arr[0], st, ci, out price) && double.TryParse(arr[1], st, ci, out vol) &&  double.TryParse(arr[2], st, ci, out volclass_dou) && double.TryParse(arr[3], st, ci, out time)) {
                return new data_struct(price, vol, volclass_dou,time);
            }
            return null;
        }
        public string ToHuaCodeString() {
            // Price is written with two decimals, so 12.3456 comes back as 12.35 after a round
            // trip; the other fields use the default shortest round-trip form.
            return string.Join(",", new string[] { this.price.ToString("F2", CultureInfo.InvariantCulture), this.vol.ToString(CultureInfo.InvariantCulture), this.volclass.ToString(CultureInfo.InvariantCulture) ,this.time.ToString(CultureInfo.InvariantCulture)});
        }
    }
    internal class every_trade_struct {
        public double buy_vol;
        public double buy_money;
        public double sell_vol;
        public double sell_money;
        public every_trade_struct(double bvo, double bmo, double svo, double smo) {
            this.buy_vol = bvo;
            this.buy_money = bmo;
            this.sell_vol = svo;
            this.sell_money = smo;
        }
        /// <summary>
        /// Starts all four totals at zero.
        /// </summary>
        public every_trade_struct() {
            this.buy_vol = 0;
            this.buy_money = 0;
            this.sell_vol = 0;
            this.sell_money = 0;
        }
    }
    public class per_trade_data_struct {
        public double money;
        public double price;
        public double vol;
        public int volclass;
        public double time;
        public long OrderBuyNum;
        public long OrderSellNum;
        /// <summary>
        /// Starts empty, which the order-detail code treats as nothing cached yet.
        /// </summary>
        public string OrderText = string.Empty;
        public per_trade_data_struct(double mo, double pr, double vo, int volc, double trade_time, long BuyNum,long SellNum) {
            this.money = mo;
            this.price = pr;
            this.vol = vo;
            this.volclass = volc;
            this.time = trade_time;
            this.OrderBuyNum = BuyNum;
            this.OrderSellNum = SellNum;
        }
        /// <summary>
        /// Buy directions (1, 2) use the buy-side order number and sell directions (-1, -2) use the
        /// sell-side one; any other class gives 0.
        /// </summary>
        public long OrderNumber
        {
            get {
                if (volclass == 1 || volclass == 2)
                    return OrderBuyNum;
                else if(volclass == -1 || volclass == -2)
                    return OrderSellNum;
                return 0;
            }
        }
        public static per_trade_data_struct FromHuaCodeString(string value,string data_struct_value) {
            var arr = value.Split(',');
            double money, price, vol;
            int volclass;
            double time = 0;
            var st = NumberStyles.Float | NumberStyles.AllowThousands;
            var ci = CultureInfo.InvariantCulture;
            // Needs five fields with the class as an integer, so "2.0" in that position fails and
            // returns null; both order numbers start at 0.
            if (arr.Length >= 5 && double.TryParse(arr[0], st, ci, out money) && double.TryParse(arr[1], st, ci, out price) && double.TryParse(arr[2], st, ci, out vol) && int.TryParse(arr[3], NumberStyles.Integer, ci, out volclass) && double.TryParse(arr[4], st, ci, out time)) {
                return new per_trade_data_struct(money, price, vol, volclass, time,0,0);
            }
            return null;
        }
        public string ToHuaCodeString() {
            // Writes the five fields in the order the parser reads them, with price at two
            // decimals. Order numbers and cached order text are not written, so they are lost on a
            // round trip.
            return string.Join(",", new string[] { this.money.ToString(CultureInfo.InvariantCulture), this.price.ToString("F2", CultureInfo.InvariantCulture), this.vol.ToString(CultureInfo.InvariantCulture), this.volclass.ToString(CultureInfo.InvariantCulture), this.time.ToString(CultureInfo.InvariantCulture) });
        }
    }
}
