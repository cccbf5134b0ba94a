namespace Weldalio.Widgets
{
    /// <summary>
    /// The second-level payload; every count is a double, so a field absent from the JSON reads as
    /// 0.
    /// </summary>
    public class MainRiseFallOverViewModel : UrlRequestBaseModel
    {
        /// <summary>
        /// 沪深京A股涨停家数
        /// </summary>
        public double rise_limit { get; set; }
        /// <summary>
        /// 沪深京A股上涨家数
        /// </summary>
        public double rise { get; set; }
        /// <summary>
        /// 沪深京A股下跌家数
        /// </summary>
        public double fall { get; set; }
        /// <summary>
        /// 沪深京A股跌停家数
        /// </summary>
        public double fall_limit { get; set; }
        /// <summary>
        /// 上涨家数，涨幅 0-1%
        /// </summary>
        public double rise_section_one { get; set; }
        /// <summary>
        /// 上涨家数，涨幅 1-2%
        /// </summary>
        public double rise_section_two { get; set; }
        /// <summary>
        /// 上涨家数，涨幅2-3%
        /// </summary>
        public double rise_section_three { get; set; }
        /// <summary>
        /// 上涨家数， 涨幅大于 3%
        /// </summary>
        public double rise_section_up { get; set; }
        /// <summary>
        /// 平盘收平
        /// </summary>
        public double flat { get; set; }
        /// <summary>
        /// 下跌家数，跌幅 0-1%
        /// </summary>
        public double fall_section_one { get; set; }
        /// <summary>
        /// 下跌家数，0 &lt; 跌幅 &lt;= 2%
        /// </summary>
        public double fall_section_two { get; set; }
        /// <summary>
        /// 下跌家数， 2% &lt; 跌幅 &lt;= 3%
        /// </summary>
        public double fall_section_three { get; set; }
        /// <summary>
        /// 下跌家数，跌幅大于 3%
        /// </summary>
        public double fall_section_up { get; set; }
    }
}
