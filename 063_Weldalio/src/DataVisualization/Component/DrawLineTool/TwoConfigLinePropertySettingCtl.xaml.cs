/*
 * Edits a drawn graphic that has two configurable lines. The shared line colour, opacity,
 * thickness and dash type apply to the graphic itself, while each line has its own value, colour,
 * opacity and checkbox. `SetProperties` loads a graphic into the controls, and from then on every
 * handler writes the change straight into that graphic and redraws the chart. Per-line controls
 * carry their line index in `Tag`, which is parsed and passed to `GetLineConfig`. For profit/loss
 * graphics the text boxes show prices: they display Scale × BasePrice, and edits are divided back
 * into a scale.
 */
using Weldalio.CompositeControl;
using Weldalio.UI;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Weldalio.DataVisualization.Component.DrawLineTool
{
    /// <summary>
    /// Interaction logic for TwoConfigLinePropertySettingCtl.xaml
    /// </summary>
    public partial class TwoConfigLinePropertySettingCtl : UserControl
    {
        /// <summary>
        /// Upper clamp used by `LineTb_TextChanged`. It returns the stored `_maxPrice` only while
        /// the current graphic is a `GraphicsProfitLossbase`; for any other graphic, or none, it
        /// returns a fixed 1000.
        /// </summary>
        public double MaxPrice
        {
            get
            {
                if (_currentGraph != null && _currentGraph is GraphicsProfitLossbase)
                {
                    return _maxPrice;
                }
                return 1000;
            }
            set { _maxPrice = value; }
        }

        /// <summary>
        /// Lower clamp counterpart of `MaxPrice`: the stored `_minPrice` for profit/loss graphics,
        /// otherwise a fixed -1000.
        /// </summary>
        public double MinPrice
        {
            get
            {
                if (_currentGraph != null && _currentGraph is GraphicsProfitLossbase)
                {
                    return _minPrice;
                }
                return -1000;
            }
            set { _minPrice = value; }
        }

        private double _maxPrice = 1e8;
        private double _minPrice = -1e6;

        /// <summary>
        /// Null while `SetProperties` is loading values, and every change handler checks for null
        /// and does nothing then.
        /// </summary>
        private GraphicsBase _currentGraph;
        /// <summary>
        /// True only for `GraphicsRegressionTrend` (set in `SetProperties`). It lets
        /// `LineTb_PreviewTextInput` accept a minus sign.
        /// </summary>
        private bool _allowNegativeValue = false;
        string _brushKey;
        double _opacity;
        int _lineThickness;
        int _dashLineType;
        /// <summary>
        /// These four setters cache the value and push it into the matching child control. They do
        /// not write to the graphic; the child controls' change events do that.
        /// </summary>
        public string LineBrushKey
        {
            get { return _brushKey; }
            set
            {
                _brushKey = value;
                LineColorAndOpacityBtn.BrushKey = value;
            }
        }
         
        public double LineBrushOpacity
        {
            get { return _opacity; }
            set
            {
                _opacity = value;
                LineColorAndOpacityBtn.BrushOpacity = value;
            }
        }

        public int DrawLineThickness
        {
            get { return _lineThickness; }
            set
            {
                _lineThickness = value;
                LineThicknessCtl.LineThickness = value;
            }
        }

        public int LineDashType
        {
            get { return _dashLineType; }
            set
            {
                _dashLineType = value;
                LineTypeCtl.LineType = value;
            }
        }
     
        /// <summary>
        /// Both per-line colour buttons share one pair of handlers, which tell the lines apart by
        /// each button's `Tag`.
        /// </summary>
        public TwoConfigLinePropertySettingCtl()
        {
            InitializeComponent();

            LineColorAndOpacityBtn.BrushKeyChangedEvent += LineColorAndOpacityBtn_BrushKeyChangedEvent;
            LineColorAndOpacityBtn.OpacityChangedEvent += LineColorAndOpacityBtn_OpacityChangedEvent;
            LineThicknessCtl.LineThicknessChangedEvent += LineThicknessCtl_LineThicknessChangedEvent;
            LineTypeCtl.LineTypeChangedEvent += LineTypeCtl_LineTypeChangedEvent;

            Line1ColorBtn.BrushKeyChangedEvent += BackgroundColorBtn_BrushKeyChangedEvent;
            Line2ColorBtn.BrushKeyChangedEvent += BackgroundColorBtn_BrushKeyChangedEvent;
            Line1ColorBtn.OpacityChangedEvent += BackgroundColorBtn_OpacityChangedEvent;
            Line2ColorBtn.OpacityChangedEvent += BackgroundColorBtn_OpacityChangedEvent;
        }
     

        /// <summary>
        /// Filters keystrokes before they reach a value box. A "." is accepted only if the text has
        /// none yet. Other non-numeric input, as judged by `isNumberic`, is rejected, except for
        /// "-" when negatives are allowed and the text has no "-" or the selection covers the
        /// existing one. For example, with text "-5" and nothing selected, a second "-" is blocked.
        /// The position of the "-" is not checked.
        /// </summary>
        private void LineTb_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            var textBox = sender as TextBox;
            if (e.Text == ".")
            {
                if (textBox.Text.Contains("."))
                {
                    e.Handled = true;
                    return;
                }
            }
            else if (!Sdk.Misc.formulas.isNumberic(e.Text))
            {
                if (_allowNegativeValue)
                {
                    if (!(e.Text == "-" && (!textBox.Text.Contains("-") || textBox.SelectedText.Contains("-"))))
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
        /// Like the three handlers below, this skips work while no graphic is loaded; otherwise it
        /// updates the graphic and redraws.
        /// </summary>
        private void LineColorAndOpacityBtn_BrushKeyChangedEvent(ColorAndOpacityButton arg1, string lineBrushKey)
        {
            if (_currentGraph != null)
            {
                _currentGraph.LineBrushKey = lineBrushKey;
                RefreshGraphics();
            }
        }

        private void LineColorAndOpacityBtn_OpacityChangedEvent(ColorAndOpacityButton arg1, double lineBrushOpacity)
        {
            if (_currentGraph != null)
            {
                _currentGraph.LineOpacity = lineBrushOpacity;
                RefreshGraphics();
            }
        }

        private void LineTypeCtl_LineTypeChangedEvent(LineTypeSelectButton arg1, int lineDashType)
        {
            if (_currentGraph != null)
            {
                _currentGraph.DashLineType = lineDashType;
                RefreshGraphics();
            }
        }

        private void LineThicknessCtl_LineThicknessChangedEvent(LineThicknessSelectButton arg1, int thickness)
        {
            if (_currentGraph != null)
            {
                _currentGraph.LineThickness = thickness;
                RefreshGraphics();
            }
        }

        /// <summary>
        /// The checkbox's `Tag` holds the line index. If it does not parse as an int, the event is
        /// ignored.
        /// </summary>
        private void LineCb_Checked(object sender, RoutedEventArgs routeEventArgs)
        {
            int lineIndex;
            if (_currentGraph != null &&
                int.TryParse((routeEventArgs.OriginalSource as CheckBox).Tag.ToString(), out lineIndex))
            {
                _currentGraph.GetLineConfig(lineIndex).IsChecked = true;
                RefreshGraphics();
            }
        }

        private void LineCb_Unchecked(object sender, RoutedEventArgs eventArgs)
        {
            int lineIndex;
            if (_currentGraph != null &&
                int.TryParse((eventArgs.OriginalSource as CheckBox).Tag.ToString(), out lineIndex))
            {
                _currentGraph.GetLineConfig(lineIndex).IsChecked = false;
                RefreshGraphics();
            }
        }

        /// <summary>
        /// Text that does not parse (for example "" or ".") leaves the config unchanged. A parsed
        /// value is clamped to [MinPrice, MaxPrice]. For a non-profit/loss graphic, typing 1500
        /// becomes 1000, is written back, and the caret moves to the end. Writing `Text` raises
        /// this event again, and the nested call sees the in-range value and stores the same
        /// result.
        /// </summary>
        private void LineTb_TextChanged(object sender, TextChangedEventArgs tbEventArgs)
        {
            var textBox = tbEventArgs.OriginalSource as TextBox;
            double scaleValue;
            int lineIndex;
            if (_currentGraph != null && double.TryParse(textBox.Text, out scaleValue) &&
                int.TryParse(textBox.Tag.ToString(), out lineIndex))
            {
                var textBoxIsChange = false;
                if (scaleValue > MaxPrice)
                {
                    scaleValue = MaxPrice;
                    textBoxIsChange = true;
                }
                else if (scaleValue < MinPrice)
                {
                    scaleValue = MinPrice;
                    textBoxIsChange = true;
                }
                if (textBoxIsChange)
                {
                    textBox.Text = scaleValue+"";
                    textBox.SelectionStart = textBox.Text.Length;
                    tbEventArgs.Handled = true;
                }
                var config = _currentGraph.GetLineConfig(lineIndex);
                // Profit/loss lines store a ratio to the base price. For example, 105 typed with
                // BasePrice 100 gives Scale 1.05.
                if (_currentGraph is GraphicsProfitLossbase)
                {
                    config.Scale = scaleValue / (_currentGraph as GraphicsProfitLossbase).BasePrice;
                }
                else
                {
                    config.Scale = scaleValue;
                    
                }
                RefreshGraphics();
            }
        }

        /// <summary>
        /// Sets the colour of the single line whose index is in the sending button's `Tag`.
        /// </summary>
        private void BackgroundColorBtn_BrushKeyChangedEvent(MosaicColorAndOpacityButton backgourndBtn, string backgroundBrushKey)
        {
            int lineIndex;
            if (_currentGraph != null && int.TryParse(backgourndBtn.Tag.ToString(), out lineIndex))
            {
                _currentGraph.GetLineConfig(lineIndex).Brushkey = backgroundBrushKey;
                RefreshGraphics();
            }
        }

        private void BackgroundColorBtn_OpacityChangedEvent(MosaicColorAndOpacityButton backgroundOpacityBtn, double backgroundBrushOpacity)
        {
            int lineIndex;
            if (_currentGraph != null && int.TryParse(backgroundOpacityBtn.Tag.ToString(), out lineIndex))
            {
                _currentGraph.GetLineConfig(lineIndex).Opacity = backgroundBrushOpacity;
                RefreshGraphics();
            }
        }
        
        /// <summary>
        /// Assumes `_currentGraph` is set, which every caller checks first.
        /// </summary>
        private void RefreshGraphics()
        {
            _currentGraph.ChartFunction.RefreshDrawing();
        }

        public void SetProperties(GraphicsBase graphic)
        {
            // Cleared first because assigning `Text` and `IsChecked` below raises `TextChanged`
            // and `Checked`/`Unchecked`. With a graphic set, those handlers would write the loaded
            // values back and redraw on every assignment. It is restored only at the very end.
            _currentGraph = null;
            if (graphic is GraphicsRegressionTrend)
            {
                LineTypeCtl.Visibility = Visibility.Collapsed;
                _allowNegativeValue = true;
            }
            else
            {
                LineTypeCtl.Visibility = Visibility.Visible;
                _allowNegativeValue = false;
            }

            var digit = "F3";
            // Sorting by `Index` maps the first two configs to Line1 and Line2. A graphic with
            // fewer than two configs throws here.
            var lineConfigs = graphic.LineConfigs.OrderBy(x => x.Index).ToList();
            // Profit/loss values are shown as prices using the chart's digit format. For example,
            // Scale 1.05 with BasePrice 100 and format "F2" shows "105.00". Other graphics show
            // the raw scale with three decimals.
            if (graphic is GraphicsProfitLossbase)
            {
                digit = graphic.ChartFunction.GetDigit();
                var graphicsProfitLossbase = graphic as GraphicsProfitLossbase;
                Line1Tb.Text = (lineConfigs[0].Scale*graphicsProfitLossbase.BasePrice).ToString(digit);
                Line2Tb.Text = (lineConfigs[1].Scale*graphicsProfitLossbase.BasePrice).ToString(digit);
            }
            else
            {
                Line1Tb.Text = lineConfigs[0].Scale.ToString(digit);
                Line2Tb.Text = lineConfigs[1].Scale.ToString(digit);
            }
            Line1ColorBtn.BrushKey = lineConfigs[0].Brushkey;
            Line2ColorBtn.BrushKey = lineConfigs[1].Brushkey;
            Line1ColorBtn.ColorOpacity = lineConfigs[0].Opacity;
            Line2ColorBtn.ColorOpacity = lineConfigs[1].Opacity;
            Line1Cb.IsChecked = lineConfigs[0].IsChecked;
            Line2Cb.IsChecked = lineConfigs[1].IsChecked;
            Line1Cb.Content = lineConfigs[0].Content;
            Line2Cb.Content = lineConfigs[1].Content;
            LineBrushKey = graphic.LineBrushKey;
            LineBrushOpacity = graphic.LineOpacity;

            DrawLineThickness = (int) graphic.LineThickness;
            LineDashType = graphic.DashLineType;
            // Assigned last, so from here on the handlers act on this graphic.
            _currentGraph = graphic;
        }
    }
}
