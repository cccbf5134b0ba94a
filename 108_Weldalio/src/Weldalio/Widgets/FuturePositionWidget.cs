using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Core;
using Weldalio.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using BrushKeys = Weldalio.UI.BrushKeys;
using ISecuritySettable = Weldalio.Sdk.ModuleModel.ISecuritySettable;

namespace Weldalio.Widgets
{
    /// <summary>
    /// The futures position board: a header and one line per position that the order program reports
    /// (FutureOrderHelper.PositionNotify) for the cast contract: side, volume, cost and floating
    /// profit. 076's index-futures page docks it above the trades; 108's DIY brief board shows it for
    /// futures, spot, option and arbitrage securities, without its header.
    /// </summary>
    public class FuturePositionWidget : Widget, ISecuritySettable, IDiyWidget, IHeaderSettable, IDiyMenuItemSettable
    {
        private readonly FuturePositionSelection _selection = new FuturePositionSelection();
        private readonly TextBlock _header = new TextBlock { Text = "持仓", Margin = new Thickness(6, 3, 6, 3) };
        private readonly StackPanel _rows = new StackPanel { Margin = new Thickness(6, 0, 6, 3) };
        private bool _subscribed;

        public FuturePositionWidget()
        {
            _header.SetResourceReference(TextBlock.ForegroundProperty, BrushKeys.C2);
            var panel = new DockPanel();
            DockPanel.SetDock(_header, Dock.Top);
            panel.Children.Add(_header);
            panel.Children.Add(_rows);
            Child = panel;
            MenuItems = new List<DiyMenuItem> { new DiyMenuItem("刷新持仓", false, RequestPositions) };
            ShowPositions();
        }

        public Security Security
        {
            get => _selection.Security;
            set
            {
                if (_selection.Security == value) return;
                _selection.Security = value ?? Security.BadSecurity;
                _selection.Update(null);
                ShowPositions();
                if (IsVisible) RequestPositions();
            }
        }

        public bool IsDiyWidget { get; set; }

        public bool HeaderVisiable
        {
            set => _header.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>The DIY container's entries: one asks the order program for the positions again.</summary>
        public List<DiyMenuItem> MenuItems { get; set; }

        public override void StartDataFeed()
        {
            if (!_subscribed)
            {
                FutureOrderHelper.PositionNotify += OnPositionNotify;
                _subscribed = true;
            }
            RequestPositions();
        }

        public override void StopDataFeed()
        {
            if (_subscribed)
            {
                FutureOrderHelper.PositionNotify -= OnPositionNotify;
                _subscribed = false;
            }
        }

        private void RequestPositions()
        {
            if (!Security.IsNullOrBad(Security))
            {
                FutureOrderHelper.RequestPositionAndResting(Security);
            }
        }

        private void OnPositionNotify(List<FuturePosition> positions)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                _selection.Update(positions);
                ShowPositions();
            }));
        }

        private void ShowPositions()
        {
            _rows.Children.Clear();
            if (_selection.Positions.Count == 0)
            {
                var none = new TextBlock { Text = "无持仓" };
                none.SetResourceReference(TextBlock.ForegroundProperty, BrushKeys.Gray9);
                _rows.Children.Add(none);
                return;
            }
            foreach (var position in _selection.Positions)
            {
                bool isLong = position.PosSide == "L";
                var line = new TextBlock
                {
                    Text = string.Format("{0} {1}手  成本 {2:0.##}  浮盈 {3:0.##}", isLong ? "多" : "空", position.Volumn, position.Cost, position.ProfitFloat)
                };
                line.SetResourceReference(TextBlock.ForegroundProperty, position.ProfitFloat > 0 ? BrushKeys.DataRise : position.ProfitFloat < 0 ? BrushKeys.DataFall : BrushKeys.C2);
                _rows.Children.Add(line);
            }
        }
    }
}
