using Weldalio.Core;
using System.Threading.Tasks;

namespace Weldalio.Context.Misc
{
    /// <summary>
    /// 时区数据
    /// </summary>
    public interface ITimeZoneMarketInfoService : IWeldalioInterface
    {
        /// <summary>
        /// 保存数据
        /// </summary>
        void SaveData(Security code, string data);

        /// <summary>
        /// 获取时区数据
        /// </summary>
        int get_time_zone(Security code);

        /// <summary>
        /// 设置时区数据
        /// </summary>
        void set_time_zone(Security code, int timezone);

        /// <summary>
        /// 市场切换通知
        /// </summary>
        void MarketChanged(string market);

        /// <summary>
        /// 清空历史数据
        /// </summary>
        void Clear();

        /// <summary>
        /// 获取夏令时标记
        /// </summary>
        /// <param name="code">证券</param>
        bool get_time_daylights(Security code);

        /// <summary>
        /// 获取归属交易所的session
        /// 这个数据，辅助判断股票处在交易时间上，比如jfj 暗盘交易中，session里面的时间是原始的session时间
        /// </summary>
        string GetSession(Security code);

        /// <summary>
        /// Unadjusted auction session, as opposed to GetAuctiontimeSession, which is used for
        /// display.
        /// </summary>
        string GetNativeAuctiontimeSession(Security code);

        /// <summary>
        /// 获取小窗口展示的交易时间
        /// </summary>
        string GetAuctiontimeSession(Security code);

        /// <summary>
        /// K线页面窗口展示的交易时间。
        /// 盘前盘后的交易时间
        /// 格式 0930-0400;0930-1600格式、或者 09:30-04:00格式、或者09301645-09301830格式
        /// 不同市场格式不同
        /// </summary>
        string GetBeforeAfterSession(Security code);

        /// <summary>
        /// 获取上一交易日， 和将付款i交易日， 会写程序中自动判断
        /// </summary>
        Task<string> GetPreTradeDate(Security code);

        /// <summary>
        /// 获取证券显示交易日，规则如下
        /// 产品版内码： 省月日， 占四个字节
        /// 商品期货内码： 年月日占8个字节
        /// 
        /// // 日期的格式有两种，分别位8或者4个字节长度
        /// //如果是8位的日期，YYYYMMdd的格式
        /// //如果是4个字节的日期， 高2个字节表示年份和月份，每个月份根据证券的授时产生变化，比如商品月份的授时 0907将会是9月7日 
        /// //低两个字节表示日期，如 0907 。
        /// </summary>
        string GetTradeDate(Security code);

        /// <summary>
        /// 判断是否是个新时区或者新的交易时间
        /// </summary>
        bool IsNewTime(Security code);

        /// <summary>
        /// 获取交易时段， 只返回当前交易时区的时段， 不返回证券所属交易时区的时段
        /// </summary>
        /// <param name="security"></param>
        /// <param name="showExchangeTime">返回证券所属交易时区的时段（显示交易所时间），与交易时区无关</param>
        TradeTimeSpanCollection GetTradeTime(Security security, bool showExchangeTime = false);


        /// <summary>
        ///  获取进交易时段和出交易时段
        /// </summary>
        TradeTimeSpan GetAuctionTimeSpan(Security sec, bool isClose = false);
    }
}
