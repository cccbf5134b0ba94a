using System;
using System.Collections.Generic;
using System.Globalization;
using Weldalio.UI;

namespace Weldalio.Widgets
{
    /// <summary>
    /// One level-2 order (委托) or cancellation (撤单) row, or the merged volume of one price level,
    /// with the text and colour rules the order lists and the tracking panels share (BidCaches, the
    /// order rows of Level2Bidding, the tracking panels): volumes are in lots
    /// except OringinVolume and the tick, cancel and active/passive volumes of the detail reply, which
    /// are in shares; times are the quote server's second timestamps.
    /// </summary>
    public partial class BidData
    {
        /// <summary>Bit of Volclass that marks a buy order (a sell order has bit 2).</summary>
        private const int BuyFlag = 1;
        private const int SellFlag = 2;

        public BidData()
        {
        }

        public BidData(int volume, double price)
        {
            Volume = volume;
            Price = price;
        }

        /// <summary>A copy, so that later changes to the original do not reach the holder.</summary>
        public BidData(BidData other)
        {
            Volume = other.Volume;
            Price = other.Price;
            OringinVolume = other.OringinVolume;
            Volclass = other.Volclass;
            OrderNumb = other.OrderNumb;
            LongTime = other.LongTime;
            LongCheDanTime = other.LongCheDanTime;
            IsMarketPrice = other.IsMarketPrice;
            HasRemarks = other.HasRemarks;
            HasRequested = other.HasRequested;
            TicksVolume = other.TicksVolume;
            CancelVolume = other.CancelVolume;
            ActiveVolume = other.ActiveVolume;
            PasstiveVolume = other.PasstiveVolume;
            ActiveMoney = other.ActiveMoney;
            PasstiveMoney = other.PasstiveMoney;
            DealMoney = other.DealMoney;
            TickList = other.TickList;
        }

        /// <summary>Lots.</summary>
        public int Volume { get; set; }
        public double Price { get; set; }
        /// <summary>Shares, as the server sent them.</summary>
        public int OringinVolume { get; set; }
        public int Volclass { get; set; }
        public long OrderNumb { get; set; }
        public long LongTime { get; set; }
        public long LongCheDanTime { get; set; }
        public bool IsMarketPrice { get; set; }
        /// <summary>The row reached a final state (filled, cancelled, part filled and cancelled).</summary>
        public bool HasRemarks { get; set; }
        public bool HasRequested { get; set; }
        public int TicksVolume { get; set; }
        public int CancelVolume { get; set; }
        public int ActiveVolume { get; set; }
        public int PasstiveVolume { get; set; }
        public double ActiveMoney { get; set; }
        public double PasstiveMoney { get; set; }
        public double DealMoney { get; set; }
        public List<DetailStruct> TickList { get; set; } = new List<DetailStruct>();

        public DateTime Time => Sdk.Misc.converter.to_datetime(LongTime);

        public DateTime CheDanTime => Sdk.Misc.converter.to_datetime(LongCheDanTime);

        public bool isBuy => (Volclass & BuyFlag) != 0;

        /// <summary>The order's amount: its price times the shares ordered.</summary>
        public double Money => Price * OringinVolume;

        /// <summary>Rise, fall or unchanged colour of a price against the previous close.</summary>
        public static string GetBrushKey(double price, double preClose)
        {
            if (price > preClose)
            {
                return BrushKeys.DataRise;
            }
            if (price < preClose)
            {
                return BrushKeys.DataFall;
            }
            return BrushKeys.DataUnchanged;
        }

        /// <summary>A whole number from the reply's text ("120" or "120.0"); 0 when it is none.</summary>
        public static int String2Int(string text)
        {
            if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out int value))
            {
                return value;
            }
            if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out double d) && !double.IsNaN(d))
            {
                return (int)d;
            }
            return 0;
        }

        /// <summary>An amount in 亿 from 1e8, in 万 from 1e4, else as it is, with the decimals given.</summary>
        public static string StringNumber(double value, int decimals)
        {
            string format = "F" + Math.Max(0, decimals);
            double abs = Math.Abs(value);
            if (abs >= 1e8)
            {
                return (value / 1e8).ToString(format) + "亿";
            }
            if (abs >= 1e4)
            {
                return (value / 1e4).ToString(format) + "万";
            }
            return value.ToString(format);
        }

        /// <summary>As <see cref="StringNumber"/>, with the yuan unit on amounts under 万, as the
        /// tracking panels show each number with its unit.</summary>
        public static string StringNumber2(double value, int decimals)
        {
            string text = StringNumber(value, decimals);
            return Math.Abs(value) >= 1e4 ? text : text + "元";
        }

        /// <summary>The order's side as text, with its colour key.</summary>
        public static string GetOrderStr(BidData data, out string brushKey)
        {
            return GetOrderStr(data.Volclass, out brushKey);
        }

        /// <summary>The side of an order class: 买入 (rise colour), 卖出 (fall colour), else --.</summary>
        public static string GetOrderStr(int volclass, out string brushKey)
        {
            if ((volclass & BuyFlag) != 0)
            {
                brushKey = BrushKeys.DataRise;
                return "买入";
            }
            if ((volclass & SellFlag) != 0)
            {
                brushKey = BrushKeys.DataFall;
                return "卖出";
            }
            brushKey = BrushKeys.DataFieldValue;
            return "--";
        }

        /// <summary>The cancelled side as text, with its colour key.</summary>
        public static string GetCheDanStr(BidData data, out string brushKey)
        {
            if (data.isBuy)
            {
                brushKey = BrushKeys.DataRise;
                return "撤买";
            }
            if ((data.Volclass & SellFlag) != 0)
            {
                brushKey = BrushKeys.DataFall;
                return "撤卖";
            }
            brushKey = BrushKeys.DataFieldValue;
            return "撤单";
        }

        /// <summary>
        /// The match mark: a buy at or above the best ask, or a sell at or below the best bid, is
        /// matched on arrival; no mark without that price.
        /// </summary>
        public static string GetCuoHeStr(BidData data, double bidPrice1, double askPrice1)
        {
            if (data.isBuy)
            {
                return askPrice1 > 0 && data.Price >= askPrice1 ? "撮" : string.Empty;
            }
            if ((data.Volclass & SellFlag) != 0)
            {
                return bidPrice1 > 0 && data.Price <= bidPrice1 ? "撮" : string.Empty;
            }
            return string.Empty;
        }

        /// <summary>涨停 or 跌停 before a price at the day's limit; nothing without a limit.</summary>
        public static string GetZDTStr(double price, double upperLim, double lowerLim)
        {
            if (upperLim > 0 && price >= upperLim)
            {
                return "涨停";
            }
            if (lowerLim > 0 && price <= lowerLim)
            {
                return "跌停";
            }
            return string.Empty;
        }
    }
}
