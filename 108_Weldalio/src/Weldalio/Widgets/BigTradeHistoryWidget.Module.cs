/*
 * Registers the big-trade history widget with the module system: the module reports the
 * BigTradeHistory widget key and builds its widget on request.
 */
using Weldalio.Core;
using Weldalio.Core.DataModel;
using Weldalio.Core.Extension;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Protocols;
using Weldalio.DataVisualization;
using Weldalio.Sdk;
using Weldalio.Sdk.Config;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Table;
using Weldalio.Table.BaseModel;
using Weldalio.UI.Controls;
using Weldalio.UI.Theming;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using ListBinder = System.Windows.Data.Binding;
using RealtimeReplyType = Weldalio.Core.RealtimeReplyDataWithCache;
using WidgetKeys = Weldalio.Sdk.ModuleModel.WidgetKeys;

namespace Weldalio.Widgets {
    public class BigTradeHistoryModule : ViewableModule {
        public override String WidgetKey => WidgetKeys.BigTradeHistory;

        /// <summary>
        /// Each call builds a new BigTradeHistoryWidget owned by this module.
        /// </summary>
        public override Widget CreateWidget() {
            return new BigTradeHistoryWidget(this);
        }
    }
}
