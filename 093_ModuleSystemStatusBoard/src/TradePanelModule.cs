/*
 * Registers a trade panel as a viewable module through a MEF export, reporting its module key and
 * creating a TradePanelWidget bound to this module.
 */
using Weldalio.Sdk.ModuleModel;
using System.ComponentModel.Composition;

namespace Module.SystemStatusBoard
{
    /// <summary>
    /// 交易面板模块
    /// </summary>
    [Export(typeof(ViewableModule))]
    public class TradePanelModule : ViewableModule
    {
        public TradePanelModule()
        {
        }

        /// <summary>
        /// 模块类型
        /// </summary>
        public override ModuleKey key
        {
            // Returns the shared TradePanel key, so every instance reports the same module type.
            get { return InternalKeys.TradePanel; }
        }

        /// <summary>
        /// 创建插件 Widget
        /// </summary>
        public override Widget CreateWidget()
        {
            return new TradePanelWidget(this);
        }
    }
}
