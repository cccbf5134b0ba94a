/*
 * Registers four viewable modules through MEF's [Export(typeof(ViewableModule))], so anything
 * importing ViewableModule can discover each one. Each module pairs a fixed ModuleKey from
 * Weldalio.Sdk.ModuleModel.InternalKeys with a CreateWidget factory. The factory builds that
 * module's own widget type and passes the module in. The classes hold no state beyond this; the
 * key is what other assemblies use to request a widget.
 */
using System.Reflection;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;

using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Module.TransactionDetails.Tools;

namespace Module.TransactionDetails
{
    /// <summary>
    /// 交易详情模块
    /// </summary>
    [Export(typeof(ViewableModule))]
    public class TransactionDetailsModule : ViewableModule
    {
        /// <summary>
        /// 交易详情模块实例
        /// </summary>
        public TransactionDetailsModule()
        {
        }

        /// <summary>
        /// 模块key，做模块的唯一标识，可在dll之间通过 ModuleSection.CreateWidgetByKey创建 Widget（如另外一个dll拿到本模块的key，可以调用CreateWidgetByKey创建出本模块的Widget）
        /// </summary>
        public override ModuleKey key { get { return Weldalio.Sdk.ModuleModel.InternalKeys.TradingDetails; } }

        /// <summary>
        /// 返回交易详情模块界面
        /// </summary>
        /// <returns>交易详情模块界面</returns>
        public override Widget CreateWidget()
        {
            // Each call builds a new TransactionDetailsWidget, passing this module to its
            // constructor.
            return new TransactionDetailsWidget(this);
        }
    }

    /// <summary>
    ///  大单分析4面板
    /// </summary>
    [Export(typeof(ViewableModule))]
    public class BigTradeAnalysisModule : ViewableModule
    {
        /// <summary>
        /// 实例
        /// </summary>
        public BigTradeAnalysisModule()
        {
        }

        /// <summary>
        /// 模块key，做模块的唯一标识，可在dll之间通过 ModuleSection.CreateWidgetByKey创建 Widget（如另外一个dll拿到本模块的key，可以调用CreateWidgetByKey创建出本模块的Widget）
        /// </summary>
        public override ModuleKey key { get { return Weldalio.Sdk.ModuleModel.InternalKeys.BigTradeAnlysis; } }

        /// <summary>
        /// 返回大单分析4面板
        /// </summary>
        /// <returns>大单分析4面板</returns>
        public override Widget CreateWidget()
        {
            // Builds a new BigTradeAnlysisWidget for the BigTradeAnlysis key on each call, passing
            // this module.
            return new BigTradeAnlysisWidget(this);
        }
    }

    /// <summary>
    ///  大单分析3面板
    /// </summary>
    [Export(typeof(ViewableModule))]
    public class BigTradeAnalysis3Module : ViewableModule
    {
        /// <summary>
        /// 实例
        /// </summary>
        public BigTradeAnalysis3Module()
        {
        }

        /// <summary>
        /// 模块key，做模块的唯一标识，可在dll之间通过 ModuleSection.CreateWidgetByKey创建 Widget（如另外一个dll拿到本模块的key，可以调用CreateWidgetByKey创建出本模块的Widget）
        /// </summary>
        public override ModuleKey key { get { return Weldalio.Sdk.ModuleModel.InternalKeys.BigTradeAnlysis3; } }

        /// <summary>
        /// 返回大单分析3面板
        /// </summary>
        /// <returns>大单分析3面板</returns>
        public override Widget CreateWidget()
        {
            // Builds a new BigTradeAnalysis3Widget for the BigTradeAnlysis3 key on each call,
            // passing this module.
            return new BigTradeAnalysis3Widget(this);
        }
    }

    /// <summary>
    /// 交易详情模块
    /// </summary>
    [Export(typeof(ViewableModule))]
    public class MarketTradeAnlysisModule : ViewableModule
    {
        /// <summary>
        /// 交易详情模块实例
        /// </summary>
        public MarketTradeAnlysisModule()
        {
        }

        /// <summary>
        /// 模块key，做模块的唯一标识，可在dll之间通过 ModuleSection.CreateWidgetByKey创建 Widget（如另外一个dll拿到本模块的key，可以调用CreateWidgetByKey创建出本模块的Widget）
        /// </summary>
        public override ModuleKey key { get { return Weldalio.Sdk.ModuleModel.InternalKeys.MarketTradeAnlysis; } }

        /// <summary>
        /// 返回交易详情模块界面
        /// </summary>
        /// <returns>交易详情模块界面</returns>
        public override Widget CreateWidget()
        {
            // Shares its summary text with TransactionDetailsModule, but has its own key,
            // MarketTradeAnlysis, and builds a MarketTradeWidget.
            return new MarketTradeWidget(this);
        }
    }
}
