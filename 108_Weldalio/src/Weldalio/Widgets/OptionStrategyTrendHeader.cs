/*
 * Supplies a data-header template for a chart widget in which top and bottom header items are not
 * kept apart: both add methods write the label into the same Labels collection under its key.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using GalvoLin;
using Weldalio.Core;
using Weldalio.Core.Data;
using Weldalio.BusinessModule;
using Weldalio.CompositeControl;
using Weldalio.Interface;
using Weldalio.Sdk;
using GalvoLin.Charting;
using GalvoLin.Documents;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.Widgets.Templates;
using ImTools;
using static Weldalio.Widgets.OptionQuantileWidget;
using StuType = GalvoLin.Studies.Enum.StuType;
using DataSeriesType = GalvoLin.Studies.Enum.DataSeriesType;
using static Weldalio.CompositeControl.Charting.TrendChartConfiguration;

namespace Weldalio.Widgets;

public class OptionStrategyTrendHeader : DefaultDataHeaderTemplate
{

    public OptionStrategyTrendHeader(ChartWidget chart) : base(chart)
    {

    }

    /// <summary>
    /// Both methods share one key space, so a top and a bottom label with the same key end up in
    /// one entry, and the later write wins.
    /// </summary>
    public override void AddBottomHeader(string key, SeriesDataLabel headerItem)
    {
        Labels[key] = headerItem;
    }

    public override void AddTopHeader(string key, SeriesDataLabel headerItem)
    {
        Labels[key] = headerItem;
    }
}
