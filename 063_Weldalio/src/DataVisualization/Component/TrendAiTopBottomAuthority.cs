using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Weldalio.Core;
using Weldalio.Core.Auth.V1;
using Weldalio.DataModel.Business;
using Weldalio.DataVisualization.Interface;
using Weldalio.EventAggragetor.Abstraction;
using Weldalio.Sdk;
using Weldalio.UI;
using Weldalio.UI.Controls;

namespace Weldalio.DataVisualization.Component
{
    /// <summary>
    /// The AI top/bottom right on the trend chart: where the chart offers the AI top/bottom indicator (the Shanghai and
    /// Shenzhen A shares, IndicatorConfigManager's SHSZ trend set) and the signed-in passport lacks the right
    /// (IsAITopBottom), a tag on the chart's top bar opens the indicator's purchase page (041's AiTopBottom details
    /// window, its first purchase); the tag goes when the right is bought (AiTopBottomBuyEvent) and comes back when it
    /// ends (CloseAiTopBottomEvent), as the main-capital indicator's mask follows its right.
    /// </summary>
    public class TrendAiTopBottomAuthority : IChartFunction
    {
        // IChartFunction's default members (read and write through DataProvider); net48 has no default interface members.
        ITrendOuterDataProvider IChartFunction.trendDataCollection { get => DataProvider.trendDataCollection; set => DataProvider.trendDataCollection = value; }
        ICandleOuterDataProvider IChartFunction.candleDataCollection { get => DataProvider.candleDataCollection; set => DataProvider.candleDataCollection = value; }
        ITickOuterDataProvider IChartFunction.tickDataCollection { get => DataProvider.tickDataCollection; set => DataProvider.tickDataCollection = value; }

        public ComponentType componentType => ComponentType.TrendAiTopBottom;
        public IOuterDataProvider DataProvider { get; set; }
        public IGetContainer Containers { get; set; }
        public bool IsNeedReverseNotify { get; set; }
        public event ChartNotifyHostEventHandler NotifyHostEvent;
        public List<EventType> NeededEvents { get; set; } = new List<EventType> { EventType.SecurityChanged, EventType.IsVisibleChanged };

        private readonly TextBlock _tag = new TextBlock
        {
            Text = "AI分时顶底",
            FontSize = ChartHelpers.LabelFontSize,
            VerticalAlignment = VerticalAlignment.Center,
            Margin = new Thickness(12, 0, 0, 0),
            Cursor = Cursors.Hand,
            Visibility = Visibility.Collapsed
        };
        private Security _security = Security.BadSecurity;
        private bool _isInit;

        public TrendAiTopBottomAuthority()
        {
            _tag.SetForegroundKey(BrushKeys.DataRise);
            _tag.MouseLeftButtonDown += (sender, e) =>
            {
                Weldalio.Sdk.AiTopBottom.AiTopBottom.ShowDetailsWindow(true);
                e.Handled = true;
            };
            AggregatorInstance.EventAggregator.GetEvent<AiTopBottomBuyEvent>().Subscribe(Update, ThreadOption.UIThread, false);
            AggregatorInstance.EventAggregator.GetEvent<CloseAiTopBottomEvent>().Subscribe(Update, ThreadOption.UIThread, false);
        }

        /// <summary>The tag shows for a chart that offers the indicator while the passport lacks its right.</summary>
        public static bool NeedsRight(Security security, bool hasRight)
        {
            return !hasRight && !Security.IsNullOrBad(security) && security.Market.IsOneOfShanghaiShenzhenStockA();
        }

        public void OnNotifyCustomizedEvent(EventType type, EventArgs e)
        {
            if (type == EventType.SecurityChanged)
            {
                _security = (e as SecurityChangedArgs)?.NewSecurity ?? Security.BadSecurity;
            }
            Update();
        }

        private void Update()
        {
            if (Containers == null)
            {
                return;
            }
            if (!_isInit)
            {
                Containers.GetElementMask().AddTopControl(_tag, Dock.Left);
                _isInit = true;
            }
            bool hasRight = !NewProtocol.CurrentToken.IsGuest && NewProtocol.CurrentToken.AuthPassport.IsAITopBottom();
            _tag.Visibility = NeedsRight(_security, hasRight) ? Visibility.Visible : Visibility.Collapsed;
        }

        public List<QuoteField> GetQuotes(bool isOnlySubQuotes)
        {
            return new List<QuoteField>();
        }

        public void RegistComponent()
        {
            Update();
        }

        public void RemoveComponent()
        {
            AggregatorInstance.EventAggregator.GetEvent<AiTopBottomBuyEvent>().Unsubscribe(Update);
            AggregatorInstance.EventAggregator.GetEvent<CloseAiTopBottomEvent>().Unsubscribe(Update);
            if (_isInit)
            {
                Containers.GetElementMask().RemoveTopControl(_tag);
                _isInit = false;
            }
        }
    }
}
