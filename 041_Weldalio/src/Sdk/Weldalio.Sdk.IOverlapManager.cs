/*
 * Contract for chart overlays; an isTrend flag tells trend charts from candle charts. It holds the
 * overlapped and counterpart security lists, a colour per security, an XML file path and the
 * pending counterpart request task. Name, industry and counterpart lookups are asynchronous.
 */
using Weldalio.Core;
using System.Collections.Generic;
using System.Threading.Tasks;
namespace Weldalio.Sdk
{
    public interface IOverlapManager
    {
        int MaxCount { get; }
        string XmlFilePath { get; }
        List<OverlapSecuritiy> OverlappedSecurities { get; set; }
        List<OverlapSecuritiy> CounterpartSecurities { get; set; }
        Dictionary<Security, string> OverlapColorDic { get; set; }
        Task CounterpartSecuritiesTask { set; get; }

        /// <summary>
        /// The overlay security, name and kind are optional; they default to null, null and
        /// CurrentStock.
        /// </summary>
        void UpdateXmlDocument(bool isTrend, Security curSecurity, OverlapOperation operation, Security overlapSecurity = null, string securityName = null, OverlapKind overlapKind = OverlapKind.CurrentStock);

        string GetStockMarket(Security sec);

        OverlapInfo ConvertToOverlapInfo(bool isTrend, Security curSecurity, bool getAutimaticInfo = true);

        //获取当前证券的等市值同类型证券对手方证券列表
        Task RequestCounterpartSecuritiesAsync(Security curSecurity);//会更新CounterpartSecurities

        //异步：根据键获取证券名称
        Task<string> RequestSingleSecurityNameAsync(Security sec);

        //异步：根据键集合批量获取证券名称
        Task<Dictionary<Security, string>> RequestMultipleSecurityNameAsync(IEnumerable<Security> securities);

        //异步获取对手方证券所属行业
        Task<KeyValuePair<Security, string>> GetCounterpartIndustryAsync(Security sec);

        bool IsHSJStockA(Security security);

        //判断对手方证券集合是否为市场指数
        bool IsMaketIndex(Security security);

        void ReSet();

        /// <summary>
        /// colorIndex is passed by ref, so an implementation can change the caller's index while
        /// picking a colour.
        /// </summary>
        string GetOverlapColor(Security security, ref int colorIndex);

        bool GetAutomaticOverlaped(bool isTrend, Security curSecurity);
    }
}
