/*
 * Lets the user edit the line style and per-line settings of a multi-line drawing graphic.
 * SetProperties copies a graphic's values into ten rows of scale text boxes, check boxes and color
 * buttons, and into shared color, opacity, thickness and dash controls, then keeps the graphic in
 * _currentGraph. Each change handler writes the new value either onto that graphic or onto the
 * line config picked by the sender's Tag, then calls ChartFunction.RefreshDrawing. Every handler
 * does nothing while _currentGraph is null, so change events raised while SetProperties fills the
 * controls are not written back.
 */
using Weldalio.Sdk.Misc;
using Weldalio.UI.Controls;
using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;

namespace Weldalio.DataVisualization.Component.UniversalComponent.DrawLineTool {
    /// <summary>
    /// MultiLinesPropertySettingCtl.xaml 的交互逻辑
    /// </summary>
    public partial class MultiLinesPropertySettingCtl : UserControl {
        /// <summary>
        /// Graphic being edited. Null means every handler ignores input, and SetProperties sets it
        /// only after all controls are filled.
        /// </summary>
        private GraphicsBase _currentGraph = null;
        /// <summary>
        /// The setter stores the key and pushes it into the shared color button without touching
        /// the graphic. The same pattern holds for BrushOpacity, LineThickness and DashLineType
        /// below.
        /// </summary>
        public string BrushKey {
            get { return _brushKey; }
            set {
                _brushKey = value;
                LineColorAndOpacityBtn.BrushKey = value;
            }
        }
        private string _brushKey;
        public double BrushOpacity {
            get { return _opacity; }
            set {
                _opacity = value;
                LineColorAndOpacityBtn.BrushOpacity = value;
            }
        }
        private double _opacity;
        public int LineThickness {
            get { return _lineThickness; }
            set {
                _lineThickness = value;
                LineThicknessCtl.LineThickness = value;
            }
        }
        private int _lineThickness;
        public int DashLineType {
            get { return _dashLineType; }
            set {
                _dashLineType = value;
                LineTypeCtl.LineType = value;
            }
        }
        private int _dashLineType;

        /// <summary>
        /// All ten per-line color buttons share one brush handler and one opacity handler. Those
        /// handlers tell the lines apart only by each button's Tag, so each button's Tag must hold
        /// its line number.
        /// </summary>
        public MultiLinesPropertySettingCtl() {
            InitializeComponent();
            LineColorAndOpacityBtn.BrushKeyChangedEvent += LineColorAndOpacityBtn_BrushKeyChangedEvent;
            LineColorAndOpacityBtn.OpacityChangedEvent += LineColorAndOpacityBtn_OpacityChangedEvent;
            LineThicknessCtl.LineThicknessChangedEvent += LineThicknessCtl_LineThicknessChangedEvent;
            LineTypeCtl.LineTypeChangedEvent += LineTypeCtl_LineTypeChangedEvent;
            Line1ColorBtn.BrushKeyChangedEvent += BackgroundColorBtn_BrushKeyChangedEvent;
            Line2ColorBtn.BrushKeyChangedEvent += BackgroundColorBtn_BrushKeyChangedEvent;
            Line3ColorBtn.BrushKeyChangedEvent += BackgroundColorBtn_BrushKeyChangedEvent;
            Line4ColorBtn.BrushKeyChangedEvent += BackgroundColorBtn_BrushKeyChangedEvent;
            Line5ColorBtn.BrushKeyChangedEvent += BackgroundColorBtn_BrushKeyChangedEvent;
            Line6ColorBtn.BrushKeyChangedEvent += BackgroundColorBtn_BrushKeyChangedEvent;
            Line7ColorBtn.BrushKeyChangedEvent += BackgroundColorBtn_BrushKeyChangedEvent;
            Line8ColorBtn.BrushKeyChangedEvent += BackgroundColorBtn_BrushKeyChangedEvent;
            Line9ColorBtn.BrushKeyChangedEvent += BackgroundColorBtn_BrushKeyChangedEvent;
            Line10ColorBtn.BrushKeyChangedEvent += BackgroundColorBtn_BrushKeyChangedEvent;
            Line1ColorBtn.OpacityChangedEvent += BackgroundColorBtn_OpacityChangedEvent;
            Line2ColorBtn.OpacityChangedEvent += BackgroundColorBtn_OpacityChangedEvent;
            Line3ColorBtn.OpacityChangedEvent += BackgroundColorBtn_OpacityChangedEvent;
            Line4ColorBtn.OpacityChangedEvent += BackgroundColorBtn_OpacityChangedEvent;
            Line5ColorBtn.OpacityChangedEvent += BackgroundColorBtn_OpacityChangedEvent;
            Line6ColorBtn.OpacityChangedEvent += BackgroundColorBtn_OpacityChangedEvent;
            Line7ColorBtn.OpacityChangedEvent += BackgroundColorBtn_OpacityChangedEvent;
            Line8ColorBtn.OpacityChangedEvent += BackgroundColorBtn_OpacityChangedEvent;
            Line9ColorBtn.OpacityChangedEvent += BackgroundColorBtn_OpacityChangedEvent;
            Line10ColorBtn.OpacityChangedEvent += BackgroundColorBtn_OpacityChangedEvent;
        }
        /// <summary>
        /// Filters typed text before it reaches a scale box. A "." is let through only when the box
        /// has no "." yet, and it returns before the numeric check. For example, "." typed into
        /// "15" is accepted, while "." typed into "1.5" is blocked. Any other input passes only if
        /// formulas.isNumberic accepts it.
        /// </summary>
        private void LineTb_PreviewTextInput(object sender, TextCompositionEventArgs e) {
            TextBox tb = sender as TextBox;
            //允许输入小数点，但是只能一个
            if (e.Text == ".") {
                if (tb.Text.Contains(".")) {
                    e.Handled = true;
                }
                return;
            }
            // 只允许输入数字
            if (!formulas.isNumberic(e.Text)) {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Shared line color for the whole graphic, as opposed to the per-line colors handled by
        /// BackgroundColorBtn_BrushKeyChangedEvent.
        /// </summary>
        private void LineColorAndOpacityBtn_BrushKeyChangedEvent(ColorAndOpacityButton arg1, string brushKey) {
            if (_currentGraph != null) {
                _currentGraph.LineBrushKey = brushKey;
                _currentGraph.ChartFunction.RefreshDrawing();
            }
        }
        private void LineColorAndOpacityBtn_OpacityChangedEvent(ColorAndOpacityButton arg1, double opacity) {
            if (_currentGraph != null) {
                _currentGraph.LineOpacity = opacity;
                _currentGraph.ChartFunction.RefreshDrawing();
            }
        }
        private void LineTypeCtl_LineTypeChangedEvent(LineTypeSelectButton arg1, int lineType) {
            if (_currentGraph != null) {
                _currentGraph.DashLineType = lineType;
                _currentGraph.ChartFunction.RefreshDrawing();
            }
        }
        private void LineThicknessCtl_LineThicknessChangedEvent(LineThicknessSelectButton arg1, int lineThickness) {
            if (_currentGraph != null) {
                _currentGraph.LineThickness = lineThickness;
                _currentGraph.ChartFunction.RefreshDrawing();
            }
        }

        /// <summary>
        /// The check box's Tag text is parsed as the line number passed to GetLineConfig. If the
        /// Tag is not an integer, the change is dropped without any redraw.
        /// </summary>
        private void LineCb_Checked(object sender, System.Windows.RoutedEventArgs e) {
            //使用TAG表示Line编号
            int lineNumber;
            // OriginalSource is used rather than sender, so the Tag comes from the check box that
            // raised the event.
            if (_currentGraph != null && int.TryParse((e.OriginalSource as CheckBox).Tag.ToString(), out lineNumber)) {
                _currentGraph.GetLineConfig(lineNumber).IsChecked = true;
                _currentGraph.ChartFunction.RefreshDrawing();
            }
        }

        private void LineCb_Unchecked(object sender, System.Windows.RoutedEventArgs e) {
            //使用TAG表示Line编号
            int lineNumber;
            if (_currentGraph != null && int.TryParse((e.OriginalSource as CheckBox).Tag.ToString(), out lineNumber)) {
                _currentGraph.GetLineConfig(lineNumber).IsChecked = false;
                _currentGraph.ChartFunction.RefreshDrawing();
            }
        }
        /// <summary>
        /// Writes a typed scale into the line config named by the box's Tag. Text that does not
        /// parse as a double, such as an empty box, is ignored, so the config keeps its last value.
        /// </summary>
        private void LineTb_TextChanged(object sender, TextChangedEventArgs e) {
            TextBox tb = e.OriginalSource as TextBox;
            double scaleValue;
            if (_currentGraph != null && double.TryParse(tb.Text, out scaleValue)) {
                //限制最大值为1000
                if (scaleValue > 1000) {
                    scaleValue = 1000;
                    tb.Text = "1000";
                    tb.SelectionStart = tb.Text.Length;
                    e.Handled = true;
                }
                //使用TAG表示Line编号
                int lineNumber;
                if (int.TryParse(tb.Tag.ToString(), out lineNumber)) {
                    _currentGraph.GetLineConfig(lineNumber).Scale = scaleValue;
                    _currentGraph.ChartFunction.RefreshDrawing();
                }
            }
        }

        /// <summary>
        /// Per-line color. The button's Tag selects the config that receives the new key, and a Tag
        /// that is not an integer drops the change.
        /// </summary>
        private void BackgroundColorBtn_BrushKeyChangedEvent(MosaicColorAndOpacityButton btn, string brushKey) {
            //使用TAG表示Line编号
            int lineNumber;
            if (_currentGraph != null && int.TryParse(btn.Tag.ToString(), out lineNumber)) {
                _currentGraph.GetLineConfig(lineNumber).Brushkey = brushKey;
                _currentGraph.ChartFunction.RefreshDrawing();
            }
        }
        private void BackgroundColorBtn_OpacityChangedEvent(MosaicColorAndOpacityButton btn, double opacity) {
            //使用TAG表示Line编号
            int lineNumber;
            if (_currentGraph != null && int.TryParse(btn.Tag.ToString(), out lineNumber)) {
                _currentGraph.GetLineConfig(lineNumber).Opacity = opacity;
                _currentGraph.ChartFunction.RefreshDrawing();
            }
        }

        /// <summary>
        /// Loads a graphic into the panel. _currentGraph is cleared first so the handlers ignore
        /// the text, check and color changes made here, and it is set again only at the end. The
        /// line type selector is hidden for four graphic types and shown for all others.
        /// </summary>
        public void SetProperties(GraphicsBase graphic) {
            _currentGraph = null;
            if (graphic is GraphicsGoldenSectionLine || graphic is GraphicsSpeedResistance || graphic is GraphicsTargetMeasureLine || graphic is GraphicsAndrewPichForkLine) {
                this.LineTypeCtl.Visibility = System.Windows.Visibility.Collapsed;
            }
            else {
                this.LineTypeCtl.Visibility = System.Windows.Visibility.Visible;
            }
            // The row loading below reads positions 0 through 9. A graphic with fewer than ten
            // configs is first reset to its defaults through GraphicsMultiScaleLinesBase.
            if (graphic.LineConfigs.Count < 10) {
                (graphic as GraphicsMultiScaleLinesBase).ResetDefaultValue();
            }
            // Rows follow ascending Index, so row k shows the config with the k-th smallest Index.
            // The handlers instead look configs up by the Tag number through GetLineConfig.
            var lineConfigs = graphic.LineConfigs.OrderBy(x => x.Index).ToList();
            // Scales are shown with three decimals. For example, 1 becomes "1.000" and 0.618
            // becomes "0.618".
            Line1Tb.Text = lineConfigs[0].Scale.ToString("F3");
            Line2Tb.Text = lineConfigs[1].Scale.ToString("F3");
            Line3Tb.Text = lineConfigs[2].Scale.ToString("F3");
            Line4Tb.Text = lineConfigs[3].Scale.ToString("F3");
            Line5Tb.Text = lineConfigs[4].Scale.ToString("F3");
            Line6Tb.Text = lineConfigs[5].Scale.ToString("F3");
            Line7Tb.Text = lineConfigs[6].Scale.ToString("F3");
            Line8Tb.Text = lineConfigs[7].Scale.ToString("F3");
            Line9Tb.Text = lineConfigs[8].Scale.ToString("F3");
            Line10Tb.Text = lineConfigs[9].Scale.ToString("F3");
            // A wave ruler hides the per-line color buttons and skips loading their keys and
            // opacities. The hidden buttons therefore keep whatever the previously loaded graphic
            // set.
            if (graphic is GraphicsWaveRuler) {
                Line1ColorBtn.Visibility = System.Windows.Visibility.Collapsed;
                Line2ColorBtn.Visibility = System.Windows.Visibility.Collapsed;
                Line3ColorBtn.Visibility = System.Windows.Visibility.Collapsed;
                Line4ColorBtn.Visibility = System.Windows.Visibility.Collapsed;
                Line5ColorBtn.Visibility = System.Windows.Visibility.Collapsed;
                Line6ColorBtn.Visibility = System.Windows.Visibility.Collapsed;
                Line7ColorBtn.Visibility = System.Windows.Visibility.Collapsed;
                Line8ColorBtn.Visibility = System.Windows.Visibility.Collapsed;
                Line9ColorBtn.Visibility = System.Windows.Visibility.Collapsed;
                Line10ColorBtn.Visibility = System.Windows.Visibility.Collapsed;
            }
            else {
                Line1ColorBtn.Visibility = System.Windows.Visibility.Visible;
                Line2ColorBtn.Visibility = System.Windows.Visibility.Visible;
                Line3ColorBtn.Visibility = System.Windows.Visibility.Visible;
                Line4ColorBtn.Visibility = System.Windows.Visibility.Visible;
                Line5ColorBtn.Visibility = System.Windows.Visibility.Visible;
                Line6ColorBtn.Visibility = System.Windows.Visibility.Visible;
                Line7ColorBtn.Visibility = System.Windows.Visibility.Visible;
                Line8ColorBtn.Visibility = System.Windows.Visibility.Visible;
                Line9ColorBtn.Visibility = System.Windows.Visibility.Visible;
                Line10ColorBtn.Visibility = System.Windows.Visibility.Visible;

                Line1ColorBtn.BrushKey = lineConfigs[0].Brushkey;
                Line2ColorBtn.BrushKey = lineConfigs[1].Brushkey;
                Line3ColorBtn.BrushKey = lineConfigs[2].Brushkey;
                Line4ColorBtn.BrushKey = lineConfigs[3].Brushkey;
                Line5ColorBtn.BrushKey = lineConfigs[4].Brushkey;
                Line6ColorBtn.BrushKey = lineConfigs[5].Brushkey;
                Line7ColorBtn.BrushKey = lineConfigs[6].Brushkey;
                Line8ColorBtn.BrushKey = lineConfigs[7].Brushkey;
                Line9ColorBtn.BrushKey = lineConfigs[8].Brushkey;
                Line10ColorBtn.BrushKey = lineConfigs[9].Brushkey;

                Line1ColorBtn.ColorOpacity = lineConfigs[0].Opacity;
                Line2ColorBtn.ColorOpacity = lineConfigs[1].Opacity;
                Line3ColorBtn.ColorOpacity = lineConfigs[2].Opacity;
                Line4ColorBtn.ColorOpacity = lineConfigs[3].Opacity;
                Line5ColorBtn.ColorOpacity = lineConfigs[4].Opacity;
                Line6ColorBtn.ColorOpacity = lineConfigs[5].Opacity;
                Line7ColorBtn.ColorOpacity = lineConfigs[6].Opacity;
                Line8ColorBtn.ColorOpacity = lineConfigs[7].Opacity;
                Line9ColorBtn.ColorOpacity = lineConfigs[8].Opacity;
                Line10ColorBtn.ColorOpacity = lineConfigs[9].Opacity;
            }

            // Check box states are loaded for every graphic type, including the wave ruler.
            Line1Cb.IsChecked = lineConfigs[0].IsChecked;
            Line2Cb.IsChecked = lineConfigs[1].IsChecked;
            Line3Cb.IsChecked = lineConfigs[2].IsChecked;
            Line4Cb.IsChecked = lineConfigs[3].IsChecked;
            Line5Cb.IsChecked = lineConfigs[4].IsChecked;
            Line6Cb.IsChecked = lineConfigs[5].IsChecked;
            Line7Cb.IsChecked = lineConfigs[6].IsChecked;
            Line8Cb.IsChecked = lineConfigs[7].IsChecked;
            Line9Cb.IsChecked = lineConfigs[8].IsChecked;
            Line10Cb.IsChecked = lineConfigs[9].IsChecked;


            this.BrushKey = graphic.LineBrushKey;
            this.BrushOpacity = graphic.LineOpacity;
            // The int cast drops any fractional part of the graphic's thickness before it is shown
            // in the thickness selector.
            this.LineThickness = (int)graphic.LineThickness;
            this.DashLineType = graphic.DashLineType;
            // Assigned last, so user edits reach the graphic only once every control reflects its
            // current values.
            _currentGraph = graphic;
        }
    }
}
