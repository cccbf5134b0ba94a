/*
 * Declares BasicChartType, the base chart layouts a chart can take, from none through trend,
 * candle, index, multi and multi-period variants to candle charts with volume or amount.
 */
using Client.Core;
using Client.Core.Loading;
using Client.Core.Themes;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Core;
using module;
using module.data;
using module.reactive;
using Modules.AttractInvestment;
using Module.Charting.danmaku;
using Module.Charting.danmaku.logical;
using Module.Charting.drawing_line;
using Module.Charting.SeriesRender;
using module.KeyEvent;
using module.trade;
using Newtonsoft.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Ink;
using System.Windows.Interop;
using System.Windows.Media.Animation;
using handler = Client.Core.LoadRequestHandler;
using Module.Charting.graphic;
using Weldalio.Sdk.MarketData;
using module.auth;
using Module.Charting.algorithm;
using Module.Charting.tools_graphic;
using Client.Core.Modules.QuotationData.common;
using HttpLibrary;
using Module.SecurityBrief.serviceFuc;
using System.Windows.Ink;
using module.hotkey;
using Module.Charting.signals_series;
using System.Windows.Controls.Primitives;
using SharpDX.Direct3D9;
using ShowPage.QuotationTool.reogeniza;

namespace Module.Charting
{
    /// <summary>
    /// none is first, at 0, so it is the value of an unset BasicChartType field.
    /// </summary>
    public enum BasicChartType
    {
        none,
        main_trend_with_danmaku,
        main_trend_candle,
        index,
        mulit,
        mulit_period,
        candle_volume,
        candle_amount,
    }
}
