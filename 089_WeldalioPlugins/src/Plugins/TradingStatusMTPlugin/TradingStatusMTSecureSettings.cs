using System.Xml.Serialization;
using Weldalio.Plugins.Security;

namespace Weldalio.Plugins.Plugins.TradingStatusMTPlugin
{
    /// <summary>
    /// TradingStatusMT安全配置
    /// </summary>
    public class TradingStatusMTSecureSettings
    {
        
    }
}
