/*
 * Chart template for an option strategy's trend. It wraps the chart in a module block with a
 * hidden header. When the header template is a DefaultDataHeaderTemplate, it also adds a strip
 * holding the strategy name and group name, a latest value and change percentage, and a selector
 * for 1, 3, 5 or 10 days. Callers push values in through SetLatestValue and
 * SetRisePercentageValue, crosshair moves on the chart overwrite the latest text, and day changes
 * go out through TrendDaysChangedAction. ResizeLayout depends on the two column definitions that
 * CreateLayout adds to the content grid.
 */
using GalvoLin;
using GalvoLin.Charting;
using Weldalio.Core.Extension;
using Weldalio.CompositeControl.Contorls;
using Weldalio.Core;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Widgets.Templates;
using System;
using System.Collections.Generic;
using GalvoLin.Abstractions;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Interface;
using Weldalio.CompositeControl.OptionControl;
using Weldalio.Api.Quotes;
namespace Weldalio.Widgets
{
    public class OptionStrategyTrendTemplate : DefaultChartTemplate
    {
        public OptionStrategyTrendTemplate(ChartWidget chart)
         : base(chart, false)
        {
            // Crosshair moves on the chart reach Intersection_IntersectChanged, which rewrites the
            // latest-value text while the pointer is over the chart.
            this.Chart.Intersection.IntersectChanged += this.Intersection_IntersectChanged;
            // The template's width and the name panel's width both feed ResizeLayout, so the name
            // column is capped again when the template narrows or when the name text grows.
            this.SizeChanged += new SizeChangedEventHandler(this.OptionStrategyTrendTemplate_SizeChanged);
            this._namePanel.SizeChanged += new SizeChangedEventHandler(this.StackPanel_SizeChanged);
        }

        private OptionStrategy _optionStrategy;

        private ModuleBlock _moduleBlock;

        private Grid _gridDrawing = new Grid();

        private TextBlock _tbkStrategyName = new TextBlock { };

        private TextBlock _tbkExercise = new TextBlock { TextTrimming = TextTrimming.CharacterEllipsis };

        private TextBlock _tbkLatest = new TextBlock { Margin = new Thickness(2, 0, 10, 0), MinWidth = 25, Text = "--" };

        private TextBlock _tbkPercentage = new TextBlock { Margin = new Thickness(2, 0, 0, 0), MinWidth = 40, Text = "--" };

        private StackPanel _namePanel = new StackPanel { Orientation = Orientation.Horizontal };

        private StackPanel _valuePanel = new StackPanel { Orientation = Orientation.Horizontal };

        /// <summary>
        /// Its items are added in CreateLayout, and the text of the chosen item is parsed back into
        /// a day count in RadioComboBox_SelectionChanged.
        /// </summary>
        private RadioComboBox _radioComboBox = new RadioComboBox { Height = 18, ComboBoxWidth = 52, ButtonMargin = new Thickness(0, 0, 1, 0) };

        private Grid _contentGrid = new Grid();

        public override string TemplateName
        {
            get
            {
                return "期权策略走势图";
            }
        }

        public OptionStrategy OptionStrategy
        {
            get { return this._optionStrategy; }
            set
            {
                this._optionStrategy = value;
                // A null strategy is stored but leaves the previous name on screen; only a
                // non-null strategy rewrites the label.
                if (this._optionStrategy != null)
                {
                    this._tbkStrategyName.Text = value.StrategyName + " : ";
                }
            }
        }

        private string _optionStrategyGroupName = string.Empty;

        public string OptionStrategyGroupName
        {
            get { return this._optionStrategyGroupName; }
            set
            {
                this._optionStrategyGroupName = value;
                this._tbkExercise.Text = value;
                // The full text goes into the tooltip because the text block trims with an
                // ellipsis once ResizeLayout narrows the name column.
                this._tbkExercise.ToolTip = value;
            }
        }

        public override FrameworkElement CreateLayout()
        {
            Grid gridLayout = new Grid();

            DockPanel headerPanel = new DockPanel();

            List<Label> labels = new List<Label>();

            // Without a header template the layout holds only the chart; the name, value and
            // selector controls are never attached.
            if (this.HeaderTemplate != null)
            {
                headerPanel.AddChild(this.HeaderTemplate, Dock.Top);
                DefaultDataHeaderTemplate defaultDataHeaderTemplate = this.HeaderTemplate as DefaultDataHeaderTemplate;
                if (defaultDataHeaderTemplate != null)
                {
                    this._contentGrid.RowDefinitions.Add(new RowDefinition());
                    this._contentGrid.RowDefinitions.Add(new RowDefinition());
                    // Column 0 holds the name panel and is sized by ResizeLayout. Column 1 keeps
                    // at least 58 units, and ResizeLayout subtracts that minimum when it caps
                    // column 0.
                    this._contentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                    this._contentGrid.ColumnDefinitions.Add(new ColumnDefinition { MinWidth = 58 });

                    this._namePanel.Children.Add(this._tbkStrategyName);
                    this._namePanel.Children.Add(this._tbkExercise);

                    this._valuePanel.Children.Add(new Label { Content = "最新" });
                    this._valuePanel.Children.Add(this._tbkLatest);
                    this._valuePanel.Children.Add(new Label { Content = "涨跌幅" });
                    this._valuePanel.Children.Add(this._tbkPercentage);

                    this._radioComboBox.SetFontSizeKey(FontKeys.Smaller);
                    this._radioComboBox.Items.Add("1日");
                    this._radioComboBox.Items.Add("3日");
                    this._radioComboBox.Items.Add("5日");
                    this._radioComboBox.Items.Add("10日");
                    // The index is set before the handler is attached, so the initial selection
                    // does not invoke TrendDaysChangedAction.
                    this._radioComboBox.SelectedIndex = 0;
                    this._radioComboBox.SelectionChanged += new SelectionChangedEventHandler(this.RadioComboBox_SelectionChanged);

                    this._contentGrid.AddChild(this._namePanel, 0, 0);
                    this._contentGrid.AddChild(this._radioComboBox, 1, 0);
                    this._contentGrid.AddChild(this._valuePanel, 0, 2, 1, 1);

                    defaultDataHeaderTemplate.BottomPanel.Children.Add(this._contentGrid);
                    defaultDataHeaderTemplate.BottomPanel.LastChildFill = true;
                }
            }
            headerPanel.AddChild(this.Chart, Dock.Top);

            this._gridDrawing.Children.Add(headerPanel);

            // The labels list is always empty here, so the block gets no labels; its header is
            // hidden on the next line.
            this._moduleBlock = new ModuleBlock(this.Chart.Name, this._gridDrawing, labels.ToArray(), Dock.Bottom);
            this._moduleBlock.dock_header.Visibility = Visibility.Hidden;
            gridLayout.Children.Add(this._moduleBlock);

            return gridLayout;
        }

        /// <summary>
        /// Receives the parsed day count when the selector changes; if it is null, the change is
        /// not passed on.
        /// </summary>
        public Action<int> TrendDaysChangedAction;

        private void RadioComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            string item = (sender as ComboBox).SelectedItem.ToString();
            if (item != null && item.Length > 1)
            {
                int dayCount = 1;
                // The last character is dropped before parsing, so "10日" gives "10" and a count of
                // 10. If parsing fails, TryParse leaves dayCount at 0 and that 0 is still passed
                // on.
                int.TryParse(item.Substring(0, item.Length - 1), out dayCount);
                this.TrendDaysChangedAction?.Invoke(dayCount);
            }
            // Marking the routed event handled stops this selection change from bubbling up to
            // selectors that enclose it.
            e.Handled = true;
        }

        private void ResizeLayout()
        {
            ColumnDefinition col0 = this._contentGrid.ColumnDefinitions[0];
            ColumnDefinition col1 = this._contentGrid.ColumnDefinitions[1];

            // Example: with ActualWidth 300 and MinWidth 58, max is 232. A name panel 260 wide
            // pins column 0 at 232, while one 200 wide sets it back to Auto. A template narrower
            // than 68 gives a negative max, which is clamped to 0.
            double max = this.ActualWidth - col1.MinWidth - 10;

            if (this._namePanel.ActualWidth > max)
            {
                max = max < 0 ? 0 : max;
                col0.Width = new GridLength(max);
            }
            else
            {
                col0.Width = GridLength.Auto;
            }
        }

        /// <summary>
        /// NaN shows -- in the unchanged colour. Otherwise the sign of the value picks the rise,
        /// fall or unchanged brush for both the percentage and the latest text, so the latest
        /// value's colour follows this call. P2 renders 0.0123 as 1.23 percent in the current
        /// culture.
        /// </summary>
        public void SetRisePercentageValue(double risepercentage)
        {
            if (double.IsNaN(risepercentage))
            {
                this._tbkPercentage.Text = "--";
                this._tbkPercentage.SetForegroundKey(BrushKeys.DataUnchanged);
            }
            else
            {
                this._tbkPercentage.Text = risepercentage.ToString("P2");
                if (risepercentage > 0)
                {
                    this._tbkPercentage.SetForegroundKey(BrushKeys.DataRise);
                    this._tbkLatest.SetForegroundKey(BrushKeys.DataRise);
                }
                else if (risepercentage < 0)
                {
                    this._tbkPercentage.SetForegroundKey(BrushKeys.DataFall);
                    this._tbkLatest.SetForegroundKey(BrushKeys.DataFall);
                }
                else
                {
                    this._tbkPercentage.SetForegroundKey(BrushKeys.DataUnchanged);
                    this._tbkLatest.SetForegroundKey(BrushKeys.DataUnchanged);
                }
            }
        }

        /// <summary>
        /// A real value only changes the text and keeps the brush the last SetRisePercentageValue
        /// chose. The format drops trailing zeros and keeps at most six decimals, so 2.5000 shows
        /// as 2.5.
        /// </summary>
        public void SetLatestValue(double value)
        {
            if (!double.IsNaN(value))
            {
                this._tbkLatest.Text = value.ToString("0.######");
            }
            else
            {
                this._tbkLatest.Text = "--";
                this._tbkLatest.SetForegroundKey(BrushKeys.DataUnchanged);
            }
        }

        private void StackPanel_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            this.ResizeLayout();
        }

        private void Intersection_IntersectChanged(Dictionary<string, SeriesData> data)
        {
            // Only the series keyed by the latest label updates the text. Its Y value goes through
            // its string form and ValueAsDouble, then the same six-decimal format SetLatestValue
            // uses.
            if (data.ContainsKey("最新"))
            {
                string obj = data["最新"].YValue.ToString();
                if (obj != null)
                {
                    this._tbkLatest.Text = obj.ValueAsDouble().ToString("0.######");
                }
            }
        }

        private void OptionStrategyTrendTemplate_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Resizes that arrive before the template is loaded are skipped.
            if (!this.IsLoaded)
            {
                return;
            }
            this.ResizeLayout();
        }
    }
}
