/*
 * Panel for editing a drawing made of two scale lines: SetProperties loads a
 * GraphicsMultiScaleLinesBase and fills two text boxes, check boxes and colour buttons from its
 * first two line configs ordered by Index, and each user edit is written back to the graphic and
 * followed by a chart redraw. Profit/loss graphics also get a point/percentage switch. In point
 * mode a typed value becomes a tick count and a price offset from BasePrice. In percentage mode
 * typing only sets a pending flag, and the conversion happens on focus loss or through
 * UpdatePercentText. Writes the panel makes itself are kept from its own handlers by nulling
 * _currentGraph or clearing _cbbEnable while they run.
 */
using Weldalio.CompositeControl;
using Weldalio.DrawLineTool.Graphics;
using Weldalio.DrawLineTool.Model;
using Weldalio.DrawLineTool.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Weldalio.DrawLineTool.UIControl
{
    /// <summary>
    /// TwoConfigLinePropertySettingCtl.xaml 的交互逻辑
    /// </summary>
    public partial class TwoConfigLinePropertySettingCtl : UserControl
    {
        /// <summary>
        /// Graphic being edited; it is null while the panel writes its own controls, and every
        /// change handler returns without touching the model while it is null.
        /// </summary>
        private GraphicsMultiScaleLinesBase _currentGraph;
        /// <summary>
        /// Whether one minus sign may be typed; SetProperties sets it true only for graphics that
        /// are not profit/loss.
        /// </summary>
        private bool _allowNegativeValue;
        /// <summary>
        /// Cleared while the combo handlers rewrite text and selections, so LineTb_TextChanged and
        /// LineTb_LostFocus skip those writes for profit/loss graphics; set true once a profit/loss
        /// graphic is loaded.
        /// </summary>
        private bool _cbbEnable;
        /// <summary>
        /// Set when a percentage box was edited but not yet converted; UpdatePercentScale does
        /// nothing unless it is set.
        /// </summary>
        private bool _perctengTBTextChanged = false;
        private string _brushKey;
        private double _opacity;
        /// <summary>
        /// Bounds that LineTb_TextChanged clamps a typed scale to.
        /// </summary>
        private double _maxScale = 10000;
        private double _minScale = -10000;
        private int _lineThickness;
        private int _dashLineType;

        /// <summary>
        /// This property and the three after it store the value and also push it into the matching
        /// child control, so the stored and displayed values stay equal.
        /// </summary>
        public string LineBrushKey
        {
            get
            {
                return this._brushKey;
            }
            set
            {
                this._brushKey = value;
                this.LineColorAndOpacityBtn.BrushKey = value;
            }
        }

        public double LineBrushOpacity
        {
            get
            {
                return this._opacity;
            }
            set
            {
                this._opacity = value;
                this.LineColorAndOpacityBtn.BrushOpacity = value;
            }
        }

        public int DrawLineThickness
        {
            get
            {
                return this._lineThickness;
            }
            set
            {
                this._lineThickness = value;
                this.LineThicknessCtl.LineThickness = value;
            }
        }

        public int LineDashType
        {
            get
            {
                return this._dashLineType;
            }
            set
            {
                this._dashLineType = value;
                this.LineTypeCtl.LineType = value;
            }
        }

        public TwoConfigLinePropertySettingCtl()
        {
            InitializeComponent();
            // Line1ColorBtn and Line2ColorBtn share one pair of handlers; each button's Tag tells
            // the handler which line config to change.
            this.LineColorAndOpacityBtn.BrushKeyChangedEvent += new Action<ColorAndOpacityButton, string>(LineColorAndOpacityBtn_BrushKeyChangedEvent);
            this.LineColorAndOpacityBtn.OpacityChangedEvent += new Action<ColorAndOpacityButton, double>(LineColorAndOpacityBtn_OpacityChangedEvent);
            this.LineThicknessCtl.LineThicknessChangedEvent += new Action<LineThicknessSelectButton, int>(LineThicknessCtl_LineThicknessChangedEvent);
            this.LineTypeCtl.LineTypeChangedEvent += new Action<LineTypeSelectButton, int>(LineTypeCtl_LineTypeChangedEvent);
            this.Line1ColorBtn.BrushKeyChangedEvent += new Action<MosaicColorAndOpacityButton, string>(this.BackgroundColorBtn_BrushKeyChangedEvent);
            this.Line2ColorBtn.BrushKeyChangedEvent += new Action<MosaicColorAndOpacityButton, string>(this.BackgroundColorBtn_BrushKeyChangedEvent);
            this.Line1ColorBtn.OpacityChangedEvent += new Action<MosaicColorAndOpacityButton, double>(this.BackgroundColorBtn_OpacityChangedEvent);
            this.Line2ColorBtn.OpacityChangedEvent += new Action<MosaicColorAndOpacityButton, double>(this.BackgroundColorBtn_OpacityChangedEvent);
        }

        /// <summary>
        /// The space key is swallowed so a space never reaches a number box.
        /// </summary>
        private void LineTb_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Space)
            {
                e.Handled = true;
                return;
            }
        }


        /// <summary>
        /// Filters typed characters before they reach a number box; e.Handled = true drops the
        /// character.
        /// </summary>
        private void LineTb_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            TextBox tb = sender as TextBox;
            if (e.Text == ".")
            {
                // A dot is refused in profit/loss point mode, where scales are whole ticks, and
                // whenever the text already holds one.
                if (this._currentGraph is GraphicsProfitLossbase && !(this._currentGraph as GraphicsProfitLossbase).IsPercentageMode || tb.Text.Contains("."))
                {
                    e.Handled = true;
                    return;
                }
            }
            else if (!DrawlineUtil.isNumberic(e.Text))
            {
                if (this._allowNegativeValue)
                {
                    // Only "-" gets through, and only if the box has no minus yet or the selection
                    // covers the existing one, which the typed character replaces; for example,
                    // with "-5" typed and "-" selected, a new "-" is accepted.
                    if (e.Text != "-" || (tb.Text.Contains("-") && !tb.SelectedText.Contains("-")))
                    {
                        e.Handled = true;
                        return;
                    }
                }
                else
                {
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// This and the next three handlers copy a shared line-style value to the graphic and
        /// redraw; before SetProperties has run they do nothing.
        /// </summary>
        private void LineColorAndOpacityBtn_BrushKeyChangedEvent(ColorAndOpacityButton arg1, string lineBrushKey)
        {
            if (this._currentGraph != null)
            {
                this._currentGraph.LineBrushKey = lineBrushKey;
                this.RefreshGraphics();
            }
        }

        private void LineColorAndOpacityBtn_OpacityChangedEvent(ColorAndOpacityButton arg1, double lineBrushOpacity)
        {
            if (this._currentGraph != null)
            {
                this._currentGraph.LineOpacity = lineBrushOpacity;
                this.RefreshGraphics();
            }
        }
        private void LineTypeCtl_LineTypeChangedEvent(LineTypeSelectButton arg1, int lineDashType)
        {
            if (this._currentGraph != null)
            {
                this._currentGraph.DashLineType = lineDashType;
                this.RefreshGraphics();
            }
        }

        private void LineThicknessCtl_LineThicknessChangedEvent(LineThicknessSelectButton arg1, int thickness)
        {
            if (this._currentGraph != null)
            {
                this._currentGraph.LineThickness = thickness;
                this.RefreshGraphics();
            }
        }

        private void LineCb_Checked(object sender, RoutedEventArgs routeEventArgs)
        {
            int index;
            // The check box Tag holds the line index passed to GetLineConfig.
            if (this._currentGraph != null && int.TryParse((routeEventArgs.OriginalSource as CheckBox).Tag.ToString(), out index))
            {
                this._currentGraph.GetLineConfig(index).IsChecked = true;
                this.RefreshGraphics();
            }
        }

        private void LineCb_Unchecked(object sender, RoutedEventArgs eventArgs)
        {
            int index;
            if (this._currentGraph != null && int.TryParse((eventArgs.OriginalSource as CheckBox).Tag.ToString(), out index))
            {
                this._currentGraph.GetLineConfig(index).IsChecked = false;
                this.RefreshGraphics();
            }
        }

        /// <summary>
        /// Parses a number box into its line config: it clamps the value, then stores it as a tick
        /// scale and price in point mode, only flags it in percentage mode, or stores it as a plain
        /// scale for other graphics.
        /// </summary>
        private void LineTb_TextChanged(object sender, TextChangedEventArgs tbEventArgs)
        {
            // A null _currentGraph means the panel itself is writing the text, so the change is
            // not parsed back.
            if (this._currentGraph == null || this._currentGraph.ChartFunction == null || tbEventArgs == null || ((RoutedEventArgs)tbEventArgs).OriginalSource == null)
            {
                return;
            }
            var tb = ((RoutedEventArgs)tbEventArgs).OriginalSource as TextBox;
            if (tb == null)
            {
                return;
            }
            double value;
            if (this._currentGraph != null && double.TryParse(tb.Text, out value))
            {
                // For profit/loss graphics a cleared _cbbEnable means a combo handler wrote the
                // text, so it is not parsed.
                if (this._currentGraph is GraphicsProfitLossbase && !this._cbbEnable)
                {
                    return;
                }
                double priceStep = DrawlineManager.GetInstance().GetPriceStep(this._currentGraph.ChartFunction.CurrentSecurity);
                int index;
                if (int.TryParse(tb.Tag.ToString(), out index))
                {
                    var needSetText = false;
                    //对最大最小值做限制
                    if (value > this._maxScale)
                    {
                        value = this._maxScale;
                        needSetText = true;
                    }
                    else if (value < this._minScale)
                    {
                        value = this._minScale;
                        needSetText = true;
                    }

                    if (needSetText)
                    {
                        tb.Text = value.ToString();
                        tb.SelectionStart = tb.Text.Length;
                        tbEventArgs.Handled = true;
                    }

                    LinePropertyConfig lineConfig = this._currentGraph.GetLineConfig(index);
                    if (lineConfig == null)
                    {
                        return;
                    }

                    GraphicsProfitLossbase profitLossGraphic = this._currentGraph as GraphicsProfitLossbase;

                    if (profitLossGraphic != null)
                    {
                        // Nothing is converted per keystroke in percentage mode; the flag makes
                        // LineTb_LostFocus or UpdatePercentText convert the text later.
                        if (profitLossGraphic.IsPercentageMode)
                        {
                            this._perctengTBTextChanged = true;
                            return;
                        }

                        double value2;
                        // Point mode needs whole ticks: "3.7" is rewritten as "4", the TextChanged
                        // raised by that write stores the whole number, and this call stops.
                        if (tb.Text.Contains(".") && double.TryParse(tb.Text, out value2))
                        {
                            tb.Text = value2.ToString("F0");
                            tb.SelectionStart = tb.Text.Length;
                            return;
                        }
                        lineConfig.Scale = value;
                        if (index == 1)
                        {
                            lineConfig.Price = profitLossGraphic.BasePrice + value * priceStep;
                        }
                        else
                        {
                            lineConfig.Price = profitLossGraphic.BasePrice - value * priceStep;
                        }
                    }
                    else
                    {
                        // Other graphics keep the typed number as the scale, with no price
                        // computed.
                        lineConfig.Scale = value;
                    }
                    this.RefreshGraphics();

                }
            }
        }

        private void BackgroundColorBtn_BrushKeyChangedEvent(MosaicColorAndOpacityButton backgourndBtn, string backgroundBrushKey)
        {
            int index;
            // The mosaic button's Tag selects which line config receives the fill colour or
            // opacity.
            if (this._currentGraph != null && int.TryParse(backgourndBtn.Tag.ToString(), out index))
            {
                this._currentGraph.GetLineConfig(index).Brushkey = backgroundBrushKey;
                this.RefreshGraphics();
            }
        }

        private void BackgroundColorBtn_OpacityChangedEvent(MosaicColorAndOpacityButton backgroundOpacityBtn, double backgroundBrushOpacity)
        {
            int index;
            if (this._currentGraph != null && int.TryParse(backgroundOpacityBtn.Tag.ToString(), out index))
            {
                this._currentGraph.GetLineConfig(index).Opacity = backgroundBrushOpacity;
                this.RefreshGraphics();
            }
        }

        /// <summary>
        /// Callers check _currentGraph first, since this dereferences it.
        /// </summary>
        private void RefreshGraphics()
        {
            this._currentGraph.ChartFunction.RefreshDrawing();
        }

        /// <summary>
        /// Switches profit/loss display to points. _cbbEnable is cleared while the boxes are
        /// rewritten and both combos are set to 0, so the TextChanged calls this raises return
        /// early and the other combo's handler does not run again; both combos end up showing the
        /// same mode.
        /// </summary>
        private void ComboBoxItem1_Selected(object sender, RoutedEventArgs e)
        {
            if (this._currentGraph != null && this._cbbEnable)
            {
                Line1Tb.IsEnabled = true;
                Line2Tb.IsEnabled = true;
                this._cbbEnable = false;
                GraphicsProfitLossbase profitLossGraphic = this._currentGraph as GraphicsProfitLossbase;
                if (profitLossGraphic != null)
                {
                    this._perctengTBTextChanged = false;
                    profitLossGraphic.IsPercentageMode = false;
                    List<LinePropertyConfig> configs = this._currentGraph.LineConfigs.OrderBy(x => x.Index).ToList();

                    // Scales are shown as whole ticks.
                    Line1Tb.Text = configs[0].Scale.ToString("F0");
                    Line2Tb.Text = configs[1].Scale.ToString("F0");
                }
                PriceType1Cbb.SelectedIndex = 0;
                PriceType2Cbb.SelectedIndex = 0;
                this._cbbEnable = true;
            }
        }

        /// <summary>
        /// Switches to percentage display; each box shows |Scale × priceStep / BasePrice| × 100, so
        /// a scale of 4 with step 0.5 and BasePrice 200 shows 1.00.
        /// </summary>
        private void ComboBoxItem2_Selected(object sender, RoutedEventArgs e)
        {
            if (this._currentGraph != null && this._cbbEnable)
            {
                this._cbbEnable = false;
                GraphicsProfitLossbase profitLossGraphic = this._currentGraph as GraphicsProfitLossbase;
                if (profitLossGraphic != null)
                {
                    profitLossGraphic.IsPercentageMode = true;
                    string displayFormat = "F2";
                    // A zero BasePrice has no percentage, so the boxes are emptied and disabled
                    // instead of dividing by zero.
                    if (profitLossGraphic.BasePrice == 0)
                    {
                        Line1Tb.Text = string.Empty;
                        Line2Tb.Text = string.Empty;
                        Line1Tb.IsEnabled = false;
                        Line2Tb.IsEnabled = false;
                    }
                    else
                    {
                        Line1Tb.IsEnabled = true;
                        Line2Tb.IsEnabled = true;
                        double priceStep = DrawlineManager.GetInstance().GetPriceStep(this._currentGraph.ChartFunction.CurrentSecurity);
                        List<LinePropertyConfig> configs = this._currentGraph.LineConfigs.OrderBy(x => x.Index).ToList();

                        Line1Tb.Text = (Math.Abs(configs[0].Scale * priceStep / profitLossGraphic.BasePrice) * 100).ToString(displayFormat);
                        Line2Tb.Text = (Math.Abs(configs[1].Scale * priceStep / profitLossGraphic.BasePrice) * 100).ToString(displayFormat);
                    }
                }
                PriceType1Cbb.SelectedIndex = 1;
                PriceType2Cbb.SelectedIndex = 1;
                this._cbbEnable = true;
            }
        }

        /// <summary>
        /// Leaving a percentage box commits its pending edit: the percentage is snapped to whole
        /// price steps, written to the config, and the chart is redrawn.
        /// </summary>
        private void LineTb_LostFocus(object sender, RoutedEventArgs e)
        {
            if (this._cbbEnable)
            {
                GraphicsProfitLossbase profitLossGraphic = this._currentGraph as GraphicsProfitLossbase;
                if (profitLossGraphic != null && profitLossGraphic.IsPercentageMode)
                {
                    double priceStep = DrawlineManager.GetInstance().GetPriceStep(this._currentGraph.ChartFunction.CurrentSecurity);
                    UpdatePercentScale(profitLossGraphic, sender as TextBox, priceStep);
                    this._perctengTBTextChanged = false;
                    this.RefreshGraphics();
                }
            }
        }

        /// <summary>
        /// _currentGraph stays null until the last line, so filling text boxes, combos and check
        /// boxes here does not fire handlers that write to the old or new graphic. The graphic
        /// needs at least two line configs, and the first two by Index map to Line1 and Line2.
        /// </summary>
        public void SetProperties(GraphicsMultiScaleLinesBase graphic)
        {
            this._currentGraph = null;
            List<LinePropertyConfig> configs = graphic.LineConfigs.OrderBy(x => x.Index).ToList();

            // Profit/loss graphics take only positive values, show the mode combos and use
            // narrower boxes; other graphics allow negatives, show three decimals, and hide the
            // combos and the line-type control.
            if (graphic is GraphicsProfitLossbase)
            {
                LineTypeCtl.Visibility = Visibility.Visible;
                this._allowNegativeValue = false;
                PriceType1Cbb.Visibility = Visibility.Visible;
                PriceType2Cbb.Visibility = Visibility.Visible;
                Line1Tb.Width = 88;
                Line2Tb.Width = 88;
                GraphicsProfitLossbase profitLossGraphic = graphic as GraphicsProfitLossbase;
                if (profitLossGraphic.IsPercentageMode)
                {
                    //显示百分比
                    this.SetPercentProfitLossConfig(profitLossGraphic, configs);
                }
                else
                {
                    Line1Tb.IsEnabled = true;
                    Line2Tb.IsEnabled = true;
                    Line1Tb.Text = configs[0].Scale.ToString("F0");
                    Line2Tb.Text = configs[1].Scale.ToString("F0");
                    PriceType1Cbb.SelectedIndex = 0;
                    PriceType2Cbb.SelectedIndex = 0;
                }
                this._cbbEnable = true;
            }
            else
            {
                LineTypeCtl.Visibility = Visibility.Collapsed;
                this._allowNegativeValue = true;
                Line1Tb.IsEnabled = true;
                Line2Tb.IsEnabled = true;
                PriceType1Cbb.Visibility = Visibility.Collapsed;
                PriceType2Cbb.Visibility = Visibility.Collapsed;
                Line1Tb.Text = configs[0].Scale.ToString("F3");
                Line2Tb.Text = configs[1].Scale.ToString("F3");
                Line1Tb.Width = 118;
                Line2Tb.Width = 118;
            }
            Line1ColorBtn.BrushKey = configs[0].Brushkey;
            Line2ColorBtn.BrushKey = configs[1].Brushkey;
            Line1ColorBtn.ColorOpacity = configs[0].Opacity;
            Line2ColorBtn.ColorOpacity = configs[1].Opacity;
            Line1Cb.IsChecked = configs[0].IsChecked;
            Line2Cb.IsChecked = configs[1].IsChecked;
            Line1Cb.Content = configs[0].Content;
            Line2Cb.Content = configs[1].Content;
            this.LineBrushKey = graphic.LineBrushKey;
            this.LineBrushOpacity = graphic.LineOpacity;
            this.DrawLineThickness = (int)graphic.LineThickness;
            this.LineDashType = graphic.DashLineType;

            this._currentGraph = graphic;
        }

        /// <summary>
        /// Commits pending percentage edits in both boxes; the flag is cleared only after both
        /// calls, so the second box is converted too.
        /// </summary>
        public void UpdatePercentText()
        {
            GraphicsProfitLossbase profitLossGraphic = this._currentGraph as GraphicsProfitLossbase;
            if (profitLossGraphic != null && profitLossGraphic.IsPercentageMode && this._cbbEnable)
            {
                double priceStep = DrawlineManager.GetInstance().GetPriceStep(profitLossGraphic.ChartFunction.CurrentSecurity);

                UpdatePercentScale(profitLossGraphic, Line1Tb, priceStep);
                UpdatePercentScale(profitLossGraphic, Line2Tb, priceStep);
                this._perctengTBTextChanged = false;
            }
        }

        /// <summary>
        /// In percentage mode this redraws both boxes from the current scales; in point mode it
        /// only re-enables them.
        /// </summary>
        public void UpdateProfotLossPercentConfig()
        {
            GraphicsProfitLossbase profitLossGraphic = this._currentGraph as GraphicsProfitLossbase;
            if (profitLossGraphic != null)
            {
                if (profitLossGraphic.IsPercentageMode)
                {
                    //显示百分比
                    List<LinePropertyConfig> configs = profitLossGraphic.LineConfigs.OrderBy(x => x.Index).ToList();
                    this.SetPercentProfitLossConfig(profitLossGraphic, configs);
                }
                else
                {
                    Line1Tb.IsEnabled = true;
                    Line2Tb.IsEnabled = true;
                }
            }
        }

        private void UpdatePercentScale(GraphicsProfitLossbase profitLossGraphic, TextBox tb, double priceStep)
        {
            //只有在百分比文字内容才发生改变的时候才需要处理
            if (!this._perctengTBTextChanged)
            {
                return;
            }
            int index;
            double percentage;
            if (int.TryParse(tb.Tag.ToString(), out index) && double.TryParse(tb.Text, out percentage))
            {
                LinePropertyConfig lineConfig = profitLossGraphic.GetLineConfig(index);

                if (lineConfig != null)
                {
                    GraphicsMultiScaleLinesBase currentGraph = profitLossGraphic;
                    double distance = Math.Abs(profitLossGraphic.BasePrice * percentage) / 100;

                    if (distance % priceStep != 0)
                    {
                        //调整为相对于步长的整倍数
                        int temp = (int)((decimal)distance / (decimal)priceStep);
                        distance = priceStep * temp;
                    }
                    if (index == 1)
                    {
                        lineConfig.Price = profitLossGraphic.BasePrice + distance;
                    }
                    else
                    {
                        lineConfig.Price = profitLossGraphic.BasePrice - distance;
                    }
                    lineConfig.Scale = distance / priceStep;
                    // _currentGraph is nulled around the text write so LineTb_TextChanged ignores
                    // it.
                    this._currentGraph = null;
                    tb.Text = (distance / profitLossGraphic.BasePrice * 100).ToString("F2");
                    this._currentGraph = currentGraph;
                }
            }
        }

        /// <summary>
        /// Fills both boxes with percentages and sets both combos to percentage mode. _currentGraph
        /// is nulled while this runs, which keeps TextChanged and the combo Selected handlers from
        /// acting, and it is restored at the end. With BasePrice 0 the boxes are disabled and left
        /// empty.
        /// </summary>
        private void SetPercentProfitLossConfig(GraphicsProfitLossbase profitLossGraphic, List<LinePropertyConfig> configs)
        {
            GraphicsMultiScaleLinesBase currentGraph = this._currentGraph;
            string line1Value = string.Empty;
            string line2Value = string.Empty;

            if (profitLossGraphic.BasePrice == 0)
            {
                Line1Tb.IsEnabled = false;
                Line2Tb.IsEnabled = false;
            }
            else
            {
                Line1Tb.IsEnabled = true;
                Line2Tb.IsEnabled = true;

                double priceStep = DrawlineManager.GetInstance().GetPriceStep(profitLossGraphic.ChartFunction.CurrentSecurity);

                line1Value = (Math.Abs(configs[0].Scale * priceStep / profitLossGraphic.BasePrice) * 100).ToString("F2");
                line2Value = (Math.Abs(configs[1].Scale * priceStep / profitLossGraphic.BasePrice) * 100).ToString("F2");
            }
            if (this._currentGraph != null)
            {
                this._currentGraph = null;
            }

            Line1Tb.Text = line1Value;
            Line2Tb.Text = line2Value;
            PriceType1Cbb.SelectedIndex = 1;
            PriceType2Cbb.SelectedIndex = 1;

            this._currentGraph = currentGraph;
        }
    }
}
