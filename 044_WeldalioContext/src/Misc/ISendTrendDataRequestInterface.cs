/*
 * Builds a trend-data request from a security, date and flag, sends XML text, and clears a cache.
 */
using Weldalio.Core;

namespace Weldalio.Context.Misc
{
    /// <summary>
    /// 分时数据请求通知
    /// </summary>
    public interface ISendTrendDataRequestInterface
    {
        void CreateNotifyTrendProtocol(Security code, string date, string flag);
        void SendMessage(string XmlData);
        void ClearCache();
    }
}
