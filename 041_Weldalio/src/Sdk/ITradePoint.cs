/*
 * Contract for trade-point data on charts. It covers today's and K-line BTS points and trade
 * records looked up by security or by window handle, handicap data by price and direction, and
 * parsing of XML, account strings and response objects. IsTradeEnable is a settable switch.
 */
using Weldalio.Core;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Xml;

namespace Weldalio.Sdk
{
    public interface ITradePoint
    {
        Boolean IsTradeEnable {
            get;
            set;
        }

        List<TradePoint> GetTodayBtsPoints(Weldalio.Core.Security code);

        List<XiaDanTradeData> GetTodayTradeDatas(Weldalio.Core.Security code);

        /// <summary>
        /// The only asynchronous lookup, so callers await the K-line points instead of blocking.
        /// </summary>
        Task<List<TradePoint>> GetKLineBtsPoints(Weldalio.Core.Security code);

        bool IsSupportBTSPoint(Security security);

        List<XiaDanTradeData> GetSecurityTodayDatas(Security security);

        TradeHandicapData GetHandicapData(Security code, double price, string direct);

        void ParseXml(XmlNode xml_node, int hWnd);

        void RefreshDataReply();

        void RefreshBTSTrendDataReply();

        void RefreshBTSCandleDataReply();

        void ClearKLineBts();

        void ParseKLineBtsAccountInfo(string str);

        void ParseKLineBtsResponse(Object obj, int hWnd);

        List<TradePoint> GetTradeTodayBtsPoints(int hWnd);

        List<XiaDanTradeData> GetTradeTodayTradeDatas(int hWnd);

        void RequestKLineBts();

        void SendNotifyTrendProtocol(Security code, string date, string flag);
    }
}
