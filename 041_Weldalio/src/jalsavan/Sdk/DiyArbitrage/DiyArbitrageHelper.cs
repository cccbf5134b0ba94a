using Flight.API;
using Weldalio.Sdk;

namespace Jalsavan.Sdk.DiyArbitrage
{
    /// <summary>
    /// Whether the custom arbitrage functions are offered, and their trade settings.
    /// </summary>
    public static class DiyArbitrageHelper
    {
        /// <summary>The combinations' quotes and list: the futures edition.</summary>
        public static bool IsArbitrageQuoteEnable()
        {
            return ApiController.Instance.ProductType == Flight.API.ProductType.Future;
        }

        /// <summary>Trading a combination: the futures edition with the trade client signed in.</summary>
        public static bool IsArbitrageTradeEnable()
        {
            return IsArbitrageQuoteEnable() && trader_instance.instance.is_loging;
        }

        /// <summary>Sets one switch of the trade settings and saves them.</summary>
        public static void UpdateConfig(DiyArbitrageSettingType type, bool value)
        {
            if (type == DiyArbitrageSettingType.OrderConfirm)
            {
                AppService.ConfigAccessor.SetProperty<DiyArbitrageSettingConfig, bool>(c => c.OrderConfirm, value);
            }
        }
    }

    public enum DiyArbitrageSettingType
    {
        OrderConfirm,
    }

    /// <summary>
    /// The arbitrage trade settings: confirm an order (and the close that splits a combination),
    /// confirm a double click on the list, the active leg's risk control, automatic open/close
    /// (else the traditional choice).
    /// </summary>
    public class DiyArbitrageSettingConfig
    {
        public bool OrderConfirm { get; set; } = true;

        public bool DoubleClickConfirm { get; set; }

        public InitiativeRiskAttachConfig InitiativeRiskAttach { get; set; } = new InitiativeRiskAttachConfig();

        public bool AutoOpenClose { get; set; }
    }

    /// <summary>The active leg's risk control.</summary>
    public class InitiativeRiskAttachConfig
    {
        public bool IsOpen { get; set; }
    }

    /// <summary>The arbitrage trade window's size, kept by the configuration store.</summary>
    public class DiyArbiWinConfigModel
    {
        public double Width { get; set; } = 700;

        public double Height { get; set; } = 325;
    }

    public class DiyArbiWinConfigManager
    {
        public static DiyArbiWinConfigManager Instance { get; } = new DiyArbiWinConfigManager();

        public DiyArbiWinConfigModel GetConfig()
        {
            return AppService.ConfigAccessor.Get<DiyArbiWinConfigModel>();
        }
    }

    /// <summary>The strategy management window's pages.</summary>
    public enum TabPage
    {
        Statistical,
        Strategy,
    }
}
