namespace Weldalio.Sdk
{
    /// <summary>
    /// One big trade as the big-trade tables list it: its time, direction ("主动买入", "被动卖出", ...),
    /// amount text and average price text, all as shown.
    /// </summary>
    public class big_trade_detail_class
    {
        public string time { get; set; }

        public string fangxiang { get; set; }

        public string money { get; set; }

        public string ave_price { get; set; }

        public big_trade_detail_class(string time, string fangxiang, string money, string ave_price)
        {
            this.time = time;
            this.fangxiang = fangxiang;
            this.money = money;
            this.ave_price = ave_price;
        }
    }
}
