using System.Xml.Serialization;

namespace Weldalio.Plugins.Plugins.TradingStatusMTPlugin
{
    /// <summary>
    /// TradingStatusMT安全配置
    /// </summary>
    public class TradingStatusMTSecureSettings
    {
        
    }
}
