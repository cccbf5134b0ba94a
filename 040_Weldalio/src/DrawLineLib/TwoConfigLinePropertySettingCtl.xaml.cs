/*
 * Binds the settings of one two-line graphic to this panel and writes edits back to it.
 * SetProperties first clears _currentGraph, fills the controls from the graphic's LineConfigs and
 * shared line style, and only then stores the graphic. Every event handler checks _currentGraph
 * for null, so the control changes made while loading are ignored. After loading, each handler
 * writes one value to the graphic and calls RefreshGraphics, which redraws through the graphic's
 * ChartFunction. For profit-loss graphics the text boxes show prices: each is shown as Scale ×
 * BasePrice and stored back as price / BasePrice.
 */
using Weldalio.Business;
using Weldalio.DrawLineLib.Graphics;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Weldalio.DrawLineLib
{
    /// <summary>
    /// TwoConfigLinePropertySettingCtl.xaml 的交互逻辑
    /// </summary>
    public partial class TwoConfigLinePropertySettingCtl : UserControl
    {
        /// <summary>
        /// Target of every edit. It stays null while SetProperties fills the controls, so handlers
        /// do nothing during loading.
        /// </summary>
        GraphicsBase _currentGraph;

        /// <summary>
        /// Line1ColorBtn and Line2ColorBtn share one pair of handlers. Each button's Tag, parsed as
        /// an int, picks which line config gets changed.
        /// </summary>
        public TwoConfigLinePropertySettingCtl()
        {
            this.InitializeComponent();
            LineColorAndOpacityBtn.BrushKeyChangedEvent += LineColorAndOpacityBtn_BrushKeyChangedEvent;
            LineColorAndOpacityBtn.OpacityChangedEvent += LineColorAndOpacityBtn_OpacityChangedEvent;
            LineThicknessCtl.LineThicknessChangedEvent += LineThicknessCtl_LineThicknessChangedEvent;
            LineTypeCtl.LineTypeChangedEvent += LineTypeCtl_LineTypeChangedEvent;
            Line1ColorBtn.BrushKeyChangedEvent += BackgroundColorBtn_BrushKeyChangedEvent;
            Line2ColorBtn.BrushKeyChangedEvent += BackgroundColorBtn_BrushKeyChangedEvent;
            Line1ColorBtn.OpacityChangedEvent += BackgroundColorBtn_OpacityChangedEvent;
            Line2ColorBtn.OpacityChangedEvent += BackgroundColorBtn_OpacityChangedEvent;
        }


        #region 绘线属性

        /// <summary>
        /// SetProperties sets this to true only for GraphicsRegressionTrend.
        /// LineTb_PreviewTextInput reads it to decide whether a "-" may be typed.
        /// </summary>
        bool _allowNegativeValue = false;
        /// <summary>
        /// The stored bounds apply only when a GraphicsProfitLossbase is loaded. Otherwise, and
        /// while no graphic is loaded, the range is fixed at -1000 to 1000, so typing 1500 for a
        /// regression trend is clamped to 1000.
        /// </summary>
        public double MaxPrice { get => (_currentGraph == null || !(_currentGraph is GraphicsProfitLossbase)) ? 1000 : _maxPrice; set => _maxPrice = value; }
        public double MinPrice { get => (_currentGraph == null || !(_currentGraph is GraphicsProfitLossbase)) ? -1000 : _minPrice; set => _minPrice = value; }
        private double _maxPrice = 100000000;
        private double _minPrice = -1000000;
        /// <summary>
        /// Gets or sets the line brush key.
        /// </summary>
        /// <value>The line brush key.</value>
        public string LineBrushKey
        {
            get
            {
                return _brushKey;
            }
            set
            {
                _brushKey = value;
                // Also shows the key on the button. Only the button's change event writes a key to
                // the graphic.
                LineColorAndOpacityBtn.BrushKey = value;
            }
        }
        string _brushKey;
        /// <summary>
        /// Gets or sets the line brush opacity.
        /// </summary>
        /// <value>The line brush opacity.</value>
        public double LineBrushOpacity
        {
            get
            {
                return _opacity;
            }
            set
            {
                _opacity = value;
                // Shows the opacity on the button. The graphic's LineOpacity is changed only
                // through LineColorAndOpacityBtn_OpacityChangedEvent.
                LineColorAndOpacityBtn.BrushOpacity = value;
            }
        }
        double _opacity;
        /// <summary>
        /// Gets or sets the thickness of the draw line.
        /// </summary>
        /// <value>The thickness of the draw line.</value>
        public int DrawLineThickness
        {
            get
            {
                return _lineThickness;
            }
            set
            {
                _lineThickness = value;
                LineThicknessCtl.LineThickness = value;
            }
        }
        int _lineThickness;
        public int LineDashType
        {
            get
            {
                return _dashLineType;
            }
            set
            {
                _dashLineType = value;
                LineTypeCtl.LineType = value;
            }
        }
        int _dashLineType;
        #endregion

        #region 文本框、复选框处理事件
        /// <summary>
        /// Digits always pass, and "." passes only when the text has none yet. Other input is
        /// rejected unless negatives are allowed and it is a "-" while the text has none or the
        /// selection contains the "-". Where the "-" lands is not checked here; text that fails
        /// to parse is ignored by LineTb_TextChanged.
        /// </summary>
        private void LineTb_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            var tb = sender as TextBox;
            if (e.Text == ".")
            {
                if (tb.Text.Contains("."))
                {
                    e.Handled = true;
                }
            }
            else if (e.Text.Any(ch => !char.IsDigit(ch)))
            {
                if (this._allowNegativeValue)
                {
                    // Example: with text "12" and no selection, "-" passes. With text "-12", a
                    // second "-" is rejected unless the selection covers the existing one, which
                    // the typed "-" then replaces.
                    if (e.Text != "-" || (tb.Text.Contains("-") && !tb.SelectedText.Contains("-")))
                    {
                        e.Handled = true;
                    }
                }
                else
                {
                    e.Handled = true;
                }
            }
        }
        private void LineColorAndOpacityBtn_BrushKeyChangedEvent(ColorAndOpacityButton arg1, string lineBrushKey)
        {
            if (_currentGraph != null)
            {
                _currentGraph.LineBrushKey = lineBrushKey;
                this.RefreshGraphics();
            }
        }


        private void LineColorAndOpacityBtn_OpacityChangedEvent(ColorAndOpacityButton arg1, double lineBrushOpacity)
        {
            if (_currentGraph != null)
            {
                _currentGraph.LineOpacity = lineBrushOpacity;
                this.RefreshGraphics();
            }
        }


        private void LineTypeCtl_LineTypeChangedEvent(LineTypeSelectButton arg1, int lineDashType)
        {
            if (_currentGraph != null)
            {
                _currentGraph.DashLineType = lineDashType;
                this.RefreshGraphics();
            }
        }

        private void LineThicknessCtl_LineThicknessChangedEvent(LineThicknessSelectButton arg1, int LineThickness)
        {
            if (_currentGraph != null)
            {
                _currentGraph.LineThickness = LineThickness;
                this.RefreshGraphics();
            }
        }

        private void LineCb_Checked(object sender, RoutedEventArgs routeEventArgs)
        {
            var cb = routeEventArgs.OriginalSource as CheckBox;
            // If the check box Tag does not parse as an int, the graphic is left unchanged.
            if (_currentGraph != null && int.TryParse(cb.Tag.ToString(), out int res))
            {
                _currentGraph.GetLineConfig(res).IsChecked = true;
                this.RefreshGraphics();
            }
        }

        private void LineCb_Unchecked(object sender, RoutedEventArgs eventArgs)
        {
            var cb = eventArgs.OriginalSource as CheckBox;
            if (_currentGraph != null && int.TryParse(cb.Tag.ToString(), out int res))
            {
                _currentGraph.GetLineConfig(res).IsChecked = false;
                this.RefreshGraphics();
            }
        }

        private void LineTb_TextChanged(object sender, TextChangedEventArgs tbEventArgs)
        {
            var tb = tbEventArgs.OriginalSource as TextBox;
            //内容变化时，通知界面刷新
            if (_currentGraph != null && double.TryParse(tb.Text, out double res) && int.TryParse(tb.Tag.ToString(), out int index))
            {
                bool isChange = false;
                // Clamping example: for a profit-loss graph with MaxPrice 50, typing 60 makes res
                // 50. The text is rewritten to "50" with the caret at the end. Setting Text raises
                // TextChanged again, and that second pass parses 50 and stores it unchanged.
                if (res > this.MaxPrice)
                {
                    res = this.MaxPrice;
                    isChange = true;
                }
                else if (res < this.MinPrice)
                {
                    res = this.MinPrice;
                    isChange = true;
                }
                if (isChange)
                {
                    tb.Text = res.ToString();
                    tb.SelectionStart = tb.Text.Length;
                    tbEventArgs.Handled = true;
                }
                // Profit-loss graphics store the price as a ratio to BasePrice: a price of 110
                // with BasePrice 100 gives Scale 1.1. Other graphics store the typed number as is.
                _currentGraph.GetLineConfig(index).Scale = _currentGraph is GraphicsProfitLossbase ? res / (_currentGraph as GraphicsProfitLossbase).BasePrice : res;
                this.RefreshGraphics();
            }

        }
        private void BackgroundColorBtn_BrushKeyChangedEvent(MosaicColorAndOpacityButton backgourndBtn, string backgroundBrushKey)
        {
            // Both color buttons reach this handler, and the parsed Tag decides which line's brush
            // key changes.
            if (_currentGraph != null && int.TryParse(backgourndBtn.Tag.ToString(), out int res))
            {
                _currentGraph.GetLineConfig(res).Brushkey = backgroundBrushKey;
                this.RefreshGraphics();
            }
        }


        private void BackgroundColorBtn_OpacityChangedEvent(MosaicColorAndOpacityButton backgroundOpacityBtn, double backgroundBrushOpacity)
        {
            if (_currentGraph != null && int.TryParse(backgroundOpacityBtn.Tag.ToString(), out int res))
            {
                _currentGraph.GetLineConfig(res).Opacity = backgroundBrushOpacity;
                this.RefreshGraphics();
            }
        }


        /// <summary>
        /// Does not check for null itself. Every caller tests _currentGraph first.
        /// </summary>
        void RefreshGraphics()
        {
            _currentGraph.ChartFunction.RefreshDrawing();
        }
        #endregion

        public void SetProperties(GraphicsBase graphic)
        {
            // Cleared first so the text and button updates below do not write back to the previous
            // graphic or trigger redraws.
            _currentGraph = null;
            // Regression trends hide the dash type selector and accept negative values. All other
            // graphics show the selector and reject "-".
            if (graphic is GraphicsRegressionTrend)
            {
                this.LineTypeCtl.Visibility = Visibility.Collapsed;
                _allowNegativeValue = true;
            }
            else
            {
                this.LineTypeCtl.Visibility = Visibility.Visible;
                _allowNegativeValue = false;
            }
            // The default "F3" shows three decimals, so a Scale of 1.5 appears as "1.500".
            // Profit-loss graphics use the chart's own format from GetDigit.
            string valueFormat = "F3";
            // Configs are sorted by Index: the first goes to the Line1 controls and the second to
            // the Line2 controls. A graphic with fewer than two configs would throw on the
            // indexing below.
            var updatedPropertyCollection = graphic.LineConfigs.OrderBy(x => x.Index).ToList();
            if (graphic is GraphicsProfitLossbase)
            {
                valueFormat = graphic.ChartFunction.GetDigit();
                var profitLossGraph = graphic as GraphicsProfitLossbase;
                // The price is shown rather than the ratio: a Scale of 1.1 with BasePrice 100
                // shows 110 in the chart's digit format.
                Line1Tb.Text = (updatedPropertyCollection[0].Scale * profitLossGraph.BasePrice).ToString(valueFormat);
                Line2Tb.Text = (updatedPropertyCollection[1].Scale * profitLossGraph.BasePrice).ToString(valueFormat);
            }
            else
            {
                Line1Tb.Text = updatedPropertyCollection[0].Scale.ToString(valueFormat);
                Line2Tb.Text = updatedPropertyCollection[1].Scale.ToString(valueFormat);
            }
            Line1ColorBtn.BrushKey = updatedPropertyCollection[0].Brushkey;
            Line2ColorBtn.BrushKey = updatedPropertyCollection[1].Brushkey;
            Line1ColorBtn.ColorOpacity = updatedPropertyCollection[0].Opacity;
            Line2ColorBtn.ColorOpacity = updatedPropertyCollection[1].Opacity;
            Line1Cb.IsChecked = updatedPropertyCollection[0].IsChecked;
            Line2Cb.IsChecked = updatedPropertyCollection[1].IsChecked;
            Line1Cb.Content = updatedPropertyCollection[0].Content;
            Line2Cb.Content = updatedPropertyCollection[1].Content;

            // These setters push the values into the style controls while _currentGraph is still
            // null, so any change events they raise leave the graphic alone.
            this.LineBrushKey = graphic.LineBrushKey;
            this.LineBrushOpacity = graphic.LineOpacity;
            // The graphic's thickness is cast to int here because the thickness selector takes an
            // int.
            this.DrawLineThickness = (int)graphic.LineThickness;
            this.LineDashType = graphic.DashLineType;
            // Assigned last, so only edits made after loading are written to this graphic.
            _currentGraph = graphic;
        }
    }

}
