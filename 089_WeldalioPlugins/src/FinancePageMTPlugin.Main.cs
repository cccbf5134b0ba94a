using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Plugin.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using ISecuritySettable = Weldalio.Sdk.ModuleModel.ISecuritySettable;

namespace Weldalio.Plugins
{
    /// <summary>
    /// The finance plug-in's construction (its other part holds the data and MCP jobs), as
    /// 108's FinancePageWidget, the widget form of the same page, lays it out. The
    /// diagnosis notes sit above the report board; the title bar's icon swaps the board for the
    /// finance chart and the "图解" button opens the report's diagram page.
    /// </summary>
    public partial class FinancePageMTPlugin
    {
        /// <summary>The chart view's place under the board; CreateChartWidget fills it.</summary>
        private readonly ScrollViewerNonSpace chartScrollViewer = new ScrollViewerNonSpace
        {
            HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled,
            VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
        };

        public FinancePageMTPlugin(IPluginDirectorCommon pluginDirector, string pluginGuid = "")
            : base(pluginDirector, pluginGuid)
        {
            this.showWordsPanel = new StackPanel { Orientation = Orientation.Vertical };
            var interpretationTitle = new TextBlock { Margin = new Thickness(4, 2, 0, 2) };
            interpretationTitle.SetFontSizeKey(FontKeys.Normal);
            interpretationTitle.set_ui_text("FinancePage.Interpretation");
            var interpretationScroll = new ScrollViewerNonSpace
            {
                HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled,
                VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
                MaxHeight = 168,
                Content = this.showWordsPanel,
            };
            var interpretation = new StackPanel { Orientation = Orientation.Vertical };
            interpretation.Children.Add(interpretationTitle);
            interpretation.Children.Add(interpretationScroll);
            this.finaceInterpretationBorder = new Border { BorderThickness = new Thickness(0, 0, 0, 1), Visibility = Visibility.Collapsed, Child = interpretation };
            this.finaceInterpretationBorder.SetBorderBrushKey(BrushKeys.L2);

            this.iconButton = new Label { Margin = new Thickness(0, 2, 4, 2), VerticalAlignment = VerticalAlignment.Center, Content = new WeldalioIcon("DrawingGroup.Chart") };
            this.iconButton.PreviewMouseLeftButtonDown += (sender, e) => this.SwitchView();
            var head = new DockPanel { LastChildFill = false };
            var title = new TextBlock { Margin = new Thickness(4, 2, 0, 2) };
            title.SetFontSizeKey(FontKeys.Normal);
            title.set_ui_text("FinancePage.Data");
            head.AddChild(title, Dock.Left);
            head.AddChild(this.iconButton, Dock.Right);

            this.boardElement = new FinanceBoard { Visibility = Visibility.Visible };
            this.boardElement.IsVisibleChanged += this.BoardElement_IsVisibleChanged;
            var boardScroll = new ScrollViewerNonSpace
            {
                HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled,
                VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
                Content = this.boardElement,
            };

            var panel = new DockPanel();
            panel.AddChild(this.finaceInterpretationBorder, Dock.Top);
            panel.AddChild(head, Dock.Top);
            panel.AddChild(boardScroll, Dock.Top);
            panel.AddChild(this.chartScrollViewer, Dock.Top);

            this.tujieButton = new WeldalioSecondaryBorderButton { ContentKey = "FinancePage.Graphic", Margin = new Thickness(0, 0, 4, 0), VerticalAlignment = VerticalAlignment.Center };
            this.tujieButton.Click += this.TujieButton_Click;
            this.MTPluginTitleBar.AddTailElements(this.tujieButton);

            // The notes reflow with the width; the wheel is kept inside the panel's scroll areas.
            this.SizeChanged += (sender, e) => ShowWords.Trigger(e.NewSize.Width);
            this.PreviewMouseWheel += (sender, e) =>
            {
                e.Handled = !boardScroll.IsMouseOver && !this.chartScrollViewer.IsMouseOver && !interpretationScroll.IsMouseOver;
            };
            this.Loaded += this.FinancePageMTPlugin_Loaded;
            this.MTPluginContent = panel;
        }

        /// <summary>
        /// The title bar's icon: the board and the chart view take turns; the chart is made on the
        /// first switch and follows the bound security.
        /// </summary>
        private void SwitchView()
        {
            if (this.boardElement.Visibility == Visibility.Visible)
            {
                if (this.chartwidget == null)
                {
                    this.chartwidget = this.CreateChartWidget();
                    this.chartwidget.Height = 525;
                    this.chartwidget.VerticalAlignment = VerticalAlignment.Top;
                }
                this.boardElement.Visibility = Visibility.Collapsed;
                this.chartwidget.Visibility = Visibility.Visible;
                this.iconButton.Content = new WeldalioIcon("DrawingGroup.List");
            }
            else
            {
                this.boardElement.Visibility = Visibility.Visible;
                this.chartwidget.Visibility = Visibility.Collapsed;
                this.iconButton.Content = new WeldalioIcon("DrawingGroup.Chart");
            }
        }

        /// <summary>
        /// The finance chart: the data-analysis widget showing FinanceData (108's DataAnalysisFactory
        /// makes its chart), placed under the board and bound to the current security.
        /// </summary>
        private Widget CreateChartWidget()
        {
            var widget = ModuleHost.CreateWidget(WidgetKeys.DataAnalysis);
            var configurable = (IDataAnalysisConfigurable)widget;
            configurable.DataAnalysisTypes = new[] { DataAnalysis.FinanceData };
            if (!Weldalio.Core.Security.IsNullOrBad(this._security))
            {
                foreach (var chart in configurable.Charts.OfType<ISecuritySettable>())
                {
                    chart.Security = this._security;
                }
            }
            this.chartScrollViewer.Content = widget;
            return widget;
        }
    }
}
