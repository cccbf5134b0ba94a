/*
 * Hosts a data-analysis widget set up for a single option expiry trend chart and feeds its chart
 * pack the current option strategy and its select models. Setting the security, or calling the
 * reload method, may fetch fresh models asynchronously before pushing them to the chart. The
 * strategy and model-list setters only store values, so callers set them first and then trigger
 * the reload. A version counter shared by reloads discards results from fetches that a newer
 * reload has overtaken.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

using GalvoLin.Charting.Specialized;
using GalvoLin.Studies.Volume;
using GalvoLin.Studies.KLine;
using GalvoLin.Studies.KLine.Compare;
using GalvoLin.Studies.KLine.Yield;
using GalvoLin.Documents;
using GalvoLin.Charting;
using GalvoLin.Charting.Theming;

using Weldalio.Core;
using Weldalio.Core.Data;
using Weldalio.BusinessModule;
using Weldalio.BusinessModule.Apis;
using Weldalio.CompositeControl;
using Weldalio.CompositeControl.OptionControl;
using Weldalio.Interface;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Widgets.Templates;

using static Weldalio.CompositeControl.Charting.TrendChartConfiguration;
using static Weldalio.CompositeControl.Charting.Studies.KLineTrendChart;

namespace Weldalio.Widgets;

public class OptionStrategyTrendChartWidget : Widget, ISecuritySettable, IOptionStrategySecuritiesSettable
{
    #region Constructors and Destructors


    public OptionStrategyTrendChartWidget()
    {
        // The created widget is cast to DataAnalysisWidget and IDataAnalysisConfigurable below, so
        // the key must yield a type implementing both or the assignments fail with a null
        // reference.
        _strategyTrendChart = ModuleHost.CreateWidget(WidgetKeys.DataAnalysis, null);

        _strategyTrendChart.MinHeight = 155;
        (_strategyTrendChart as DataAnalysisWidget).CellBorderThickness = new Thickness(0);
        (_strategyTrendChart as DataAnalysisWidget).CellMargin = new System.Windows.GridLength(4);
        (_strategyTrendChart as IDataAnalysisConfigurable).DataAnalysisTypes = new Weldalio.Interface.DataAnalysis[] { Weldalio.Interface.DataAnalysis.OptionExpiryTrendChart };

        this.Child = _strategyTrendChart; 
    }




    #endregion Constructors and Destructors

    #region Methods

    public override void MarketChanged(string market)
    {
        // Only two-character market codes are considered; any other length is ignored.
        if (market.Length != 2)
            return;
        foreach (var item in SelectModelList)
        {
            // IndexOf returns the first match, so the feed restarts only when the code first
            // appears at the second character of a leg's market text; the return makes it restart
            // at most once per call.
            if (item.OptionSecurity.Market.ToString().IndexOf(market) == 1)
            {

                StartDataFeed();

                return;
            }
        }
    }
    #endregion Methods

    #region ISecuritySettable Members

    public Security security
    {
        get
        {
            return _security;
        }
        set
        {
            _security = value;
            // Every assignment, even of the same security, starts a reload.
            SetStrategyAndModelList();
        }
    }
    private async void SetStrategyAndModelList()
    {
        //创建完chartpack对象
        var chartpack = (_strategyTrendChart as IChartPackGettable)?.GetChartPack<OptionStrategyTrendChart>();

        if (chartpack != null)
        {
            // Example: two reloads overlap and take versions 1 and 2; when the first fetch
            // finishes later, 1 differs from 2, so it returns without touching the list or the
            // chart.
            int version = ++_fetchVersion;
            // Models are fetched only for an option-strategy security or a single-leg strategy;
            // otherwise the chart gets the SelectModelList as last stored.
            if ((this._security != null && this._security.Market == Markets.OptionStrategy) || CurOptionStrategy?.LegCount == 1)
            {
                var models = await OptionCommon.GetOptionStrategyModelsAsync(_security, CurOptionStrategy);
                if (version != _fetchVersion)
                {
                    return;
                }
                SelectModelList = models;
            }

            (chartpack as OptionStrategyTrendChart).ChangeOptionStrategy(CurOptionStrategy, SelectModelList);
        }
    }
    #endregion
    private Widget _strategyTrendChart;
    private Security _security;
    private int _fetchVersion;

    #region IOptionStrategySecuritiesSettable Members

    OptionStrategy _strategy;
    public OptionStrategy CurOptionStrategy
    {
        get
        {
            return _strategy;
        }
        set
        {
            // A null assignment is ignored, so the previous strategy stays in place.
            if (value != null)
            {
                _strategy = value;
            }
        }
    }

    List<OptionStrategySelectModel> _selectModelList = new List<OptionStrategySelectModel>();
    public List<OptionStrategySelectModel> SelectModelList
    {
        get
        {
            return _selectModelList;
        }
        set
        {
            _selectModelList = value;
        }
    }

    public override bool isLogicSealMember { get; set; } = true;


    /// <summary>
    /// Pushes the stored strategy and models without refetching them.
    /// </summary>
    public override void StartDataFeed()
    {
        var chartpack = (_strategyTrendChart as IChartPackGettable)?.GetChartPack<OptionStrategyTrendChart>();

        if (chartpack != null)
        {
            (chartpack as OptionStrategyTrendChart).ChangeOptionStrategy(this.CurOptionStrategy, SelectModelList);
        }
    }

    public override void StopDataFeed()
    {
    }

    /// <summary>
    /// Only stores the strategy; the chart changes after CancleOrChangeSelectedMoedl or
    /// StartDataFeed.
    /// </summary>
    public void ChangeOptionStrategy(OptionStrategy strategy)
    {
        this.CurOptionStrategy = strategy;
    }

    public void ChangeSelectedModelList(List<OptionStrategySelectModel> selectModelList)
    {
        this.SelectModelList = selectModelList;
    }

    public void CancleOrChangeSelectedMoedl()
    {
        SetStrategyAndModelList();
    }

    #endregion
}
