using Weldalio.Plugin.Settings;

namespace Weldalio.Plugins
{
    /// <summary>
    /// 安全设置
    /// </summary>
    public class MarketVolatilityMTSecureSettings
    {

    }

    /// <summary>
    /// 市场波动设置对象
    /// </summary>
    public  class MarketVolatilityMTOptions : 
        PluginSettingsObject<MarketVolatilityMTGeneralSettings, MarketVolatilityMTSecureSettings>
    {
        /// <summary>
        /// 创建插件设置默认实例
        /// 该构造函数只在生成默认设置时调用
        /// </summary>
        /// <param name="generalSettings">常规设置实例</param>
        /// <param name="secureSettings">安全设置实例</param>
        public MarketVolatilityMTOptions(MarketVolatilityMTGeneralSettings generalSettings, MarketVolatilityMTSecureSettings secureSettings)
            : base(generalSettings, secureSettings)
        {
        }

        /// <summary>
        /// [框架调用]创建插件设置实例
        /// </summary>
        /// <param name="serializedSettings">序列化后的设置数据</param>

        public MarketVolatilityMTOptions(PluginSettings serializedSettings)
            : base(serializedSettings)
        {
        }



    }
}
