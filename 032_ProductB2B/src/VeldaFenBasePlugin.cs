/*
 * Message argument types that plugins exchange to report account login, trade direction, forced
 * refresh, and lock or sensitive-data state. Each has a constructor that takes the sending plugin
 * and an optional condition, stored in Condition. The parameterless constructors pass a null
 * source.
 */
namespace Product.B2B
{
    using Weldalio.Common;
    using Weldalio.Core;
    using Weldalio.Plugin.Interface;
    using Weldalio.Plugin.Settings;
    using Weldalio.Plugins;
    using Weldalio.Sdk;
    using Weldalio.UI.Controls;
    using System;
    using System.Windows;
    using System.Windows.Controls;

    public class VeldaFenAccountChangedArgs : PluginMessageArgs
    {
        public bool IsLogin { get; set; }

        public string Account { get; set; }

        public VeldaFenAccountChangedArgs()
            : base(null)
        { }

        public VeldaFenAccountChangedArgs(IPluginBusiness sourceBusiness, Func<PluginMessageArgs, bool> condition = null)
            : base(sourceBusiness) => this.Condition = condition;
    }

    public class VeldaFenDirectionArgs : PluginMessageArgs
    {
        /// <summary>
        /// Defaults to Buy; the position grid's double-click sets it to Sale.
        /// </summary>
        public TradeDirection TradeDirection = TradeDirection.Buy;
        public VeldaFenDirectionArgs(IPluginBusiness sourceBusiness, Func<PluginMessageArgs, bool> condition = null) : base(sourceBusiness) => this.Condition = condition;
    }

    public class VeldaFenForceRefreshArgs : PluginMessageArgs
    {
        public bool Force { get; set; }
        public VeldaFenForceRefreshArgs(IPluginBusiness sourceBusiness, Func<PluginMessageArgs, bool> condition = null)
            : base(sourceBusiness) => this.Condition = condition;
    }

    public class VeldaFenLockStatusArgs : PluginMessageArgs
    {
        /// <summary>
        /// Defaults to true, while the other flags here start false.
        /// </summary>
        public bool IsNormalTradeAccount { get; set; } = true;

        public bool IsLock { get; set; }

        public bool IsSensitiveHide { get; set; }

        public VeldaFenLockStatusArgs()
            : base(null)
        { }

        public VeldaFenLockStatusArgs(IPluginBusiness sourceBusiness, Func<PluginMessageArgs, bool> condition = null)
            : base(sourceBusiness) => this.Condition = condition;
    }
}
