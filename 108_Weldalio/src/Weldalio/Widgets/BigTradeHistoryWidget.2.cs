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
using WeldalioDataPushItem = Weldalio.Core.Protocols.GenericDataResponse<Weldalio.Core.Protocols.IUpdateItemV2>;
using ListBinder = System.Windows.Data.Binding;
using RealtimeReplyType = Weldalio.Core.RealtimeReplyDataWithCache;
using WidgetKeys = Weldalio.Sdk.ModuleModel.WidgetKeys;

namespace Weldalio.Widgets {
    /// <summary>
    /// Registers the panel under WidgetKeys.BigTradeHistory, and each CreateWidget call builds a
    /// new widget owned by this module.
    /// </summary>
    public class BigTradeHistoryModule : ViewableModule {
        public override String WidgetKey => WidgetKeys.BigTradeHistory;

        public override Widget CreateWidget() {
            return new BigTradeHistoryWidget(this);
        }
    }

    /// <summary>
    /// One cell value paired with the resource key of its text brush, so the view can recolor it
    /// when the theme changes.
    /// </summary>
    public class BigTradeItemDataValue {
        public String m_value;
        public String foreground_key;

        public BigTradeItemDataValue(String value, String brushkey) {
            m_value = value;
            foreground_key = brushkey;
        }

        /// <summary>
        /// The display text is m_value itself, so a null value makes ToString throw.
        /// </summary>
        public override String ToString() {
            return m_value.ToString();
        }
    }

    /// <summary>
    /// One row of the history list. ToString returns the time rather than the value, so anything
    /// that falls back to ToString shows the time.
    /// </summary>
    public class BigTradeRowValue {
        public String m_value;
        public String mark_key;
        public String foreground_key;
        public Thickness thickness;
        public String time;
        public Double fontkey;

        public BigTradeRowValue(String value, String markkey, Thickness ness, String brushkey, String _time, Double _fontkey) {
            m_value = value;
            mark_key = markkey;
            thickness = ness;
            foreground_key = brushkey;
            time = _time;
            fontkey = _fontkey;
        }

        public override String ToString() {
            return time.ToString();
        }
    }
}
