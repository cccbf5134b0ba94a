/*
 * Edits the shared line style and twenty per-line settings of a chart drawing, and writes each
 * change straight back to it. SetProperties loads a graphic. It fills the twenty scale boxes,
 * check boxes and colour buttons from the graphic's line configs sorted by Index, copies the
 * shared style into the four public properties, and only then stores the graphic in _currentGraph.
 * Each change handler writes to that stored graphic, asks its ChartFunction to redraw, and reports
 * the edit through BratenorControl.SendActionInPage. Every handler does nothing while
 * _currentGraph is null, so events raised while SetProperties fills the controls are not written
 * back into the graphic.
 */
using Weldalio.Bratenor;
using Weldalio.Sdk;
using Weldalio.Sdk.Misc;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Weldalio.CompositeControl;

namespace Weldalio.DataVisualization.Component.DrawLineTool
{
    public partial class MultiLinesPropertySettingCtl : UserControl
    {
        /// <summary>
        /// The graphic being edited. It is set to null at the start of each SetProperties call and
        /// assigned again only at its end, and every change handler checks it before touching the
        /// graphic.
        /// </summary>
        private GraphicsBase _currentGraph;
        /// <summary>
        /// Cached copies of the shared line style, written only through the public property setters
        /// below. Changes the user makes in the child controls go to the graphic and leave these
        /// fields as SetProperties last set them.
        /// </summary>
        private string _brushKey;
        private double _opacity;
        private int _lineThickness;
        private int _dashLineType;

        /// <summary>
        /// The setter stores the key and also pushes it into the colour button, so the button shows
        /// what SetProperties loaded; the getter returns the cached field, not the button's current
        /// value.
        /// </summary>
        public string BrushKey
        {
            get { return _brushKey; }
            set
            {
                _brushKey = value;
                LineColorAndOpacityBtn.BrushKey = value;
            }
        }

        /// <summary>
        /// Same pattern for opacity: the setter keeps the value and forwards it to the shared
        /// colour button.
        /// </summary>
        public double BrushOpacity
        {
            get { return _opacity; }
            set
            {
                _opacity = value;
                LineColorAndOpacityBtn.BrushOpacity = value;
            }
        }
        /// <summary>
        /// Forwards the thickness to LineThicknessCtl as well as caching it.
        /// </summary>
        public int LineThickness
        {
            get { return _lineThickness; }
            set { _lineThickness = value;
                LineThicknessCtl.LineThickness = value;
            }
        }

        /// <summary>
        /// Forwards to LineTypeCtl even when SetProperties has collapsed that control for the six
        /// graphic types that have no dash choice.
        /// </summary>
        public int DashLineType
        {
            get { return _dashLineType; }
            set
            {
                _dashLineType = value;
                LineTypeCtl.LineType = value;
            }
        }
        /// <summary>
        /// The four shared-style controls each get their own handler. All twenty row colour buttons
        /// share one brush handler and one opacity handler, which tell rows apart by the button's
        /// Tag.
        /// </summary>
        public MultiLinesPropertySettingCtl()
        {
            InitializeComponent();
            LineColorAndOpacityBtn.BrushKeyChangedEvent += LineColorAndOpacityBtn_BrushKeyChangedEvent;
            LineColorAndOpacityBtn.OpacityChangedEvent += LineColorAndOpacityBtn_OpacityChangedEvent;
            LineThicknessCtl.LineThicknessChangedEvent += LineThicknessCtl_LineThicknessChangedEvent;
            LineTypeCtl.LineTypeChangedEvent += LineTypeCtl_LineTypeChangedEvent;

            // Each row button needs a Tag whose text parses as an int, or the shared handler drops
            // its changes without any update.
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
            Line11ColorBtn.BrushKeyChangedEvent += BackgroundColorBtn_BrushKeyChangedEvent;
            Line12ColorBtn.BrushKeyChangedEvent += BackgroundColorBtn_BrushKeyChangedEvent;
            Line13ColorBtn.BrushKeyChangedEvent += BackgroundColorBtn_BrushKeyChangedEvent;
            Line14ColorBtn.BrushKeyChangedEvent += BackgroundColorBtn_BrushKeyChangedEvent;
            Line15ColorBtn.BrushKeyChangedEvent += BackgroundColorBtn_BrushKeyChangedEvent;
            Line16ColorBtn.BrushKeyChangedEvent += BackgroundColorBtn_BrushKeyChangedEvent;
            Line17ColorBtn.BrushKeyChangedEvent += BackgroundColorBtn_BrushKeyChangedEvent;
            Line18ColorBtn.BrushKeyChangedEvent += BackgroundColorBtn_BrushKeyChangedEvent;
            Line19ColorBtn.BrushKeyChangedEvent += BackgroundColorBtn_BrushKeyChangedEvent;
            Line20ColorBtn.BrushKeyChangedEvent += BackgroundColorBtn_BrushKeyChangedEvent;

            // Opacity changes from the row buttons go through the same Tag lookup as their brush
            // changes.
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
            Line11ColorBtn.OpacityChangedEvent += BackgroundColorBtn_OpacityChangedEvent;
            Line12ColorBtn.OpacityChangedEvent += BackgroundColorBtn_OpacityChangedEvent;
            Line13ColorBtn.OpacityChangedEvent += BackgroundColorBtn_OpacityChangedEvent;
            Line14ColorBtn.OpacityChangedEvent += BackgroundColorBtn_OpacityChangedEvent;
            Line15ColorBtn.OpacityChangedEvent += BackgroundColorBtn_OpacityChangedEvent;
            Line16ColorBtn.OpacityChangedEvent += BackgroundColorBtn_OpacityChangedEvent;
            Line17ColorBtn.OpacityChangedEvent += BackgroundColorBtn_OpacityChangedEvent;
            Line18ColorBtn.OpacityChangedEvent += BackgroundColorBtn_OpacityChangedEvent;
            Line19ColorBtn.OpacityChangedEvent += BackgroundColorBtn_OpacityChangedEvent;
            Line20ColorBtn.OpacityChangedEvent += BackgroundColorBtn_OpacityChangedEvent;
        }

        /// <summary>
        /// Filters typed text before it reaches a scale box. A decimal point is refused when the
        /// box already contains one, and any other input that formulas.isNumberic rejects is
        /// refused too. For example, with "0.6" in the box, a further "." is swallowed while "1"
        /// goes through. Text set from code, as in SetProperties, does not pass through this
        /// handler.
        /// </summary>
        private void LineTb_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            var tb = sender as TextBox;
            if (e.Text == ".")
            {
                if (tb.Text.Contains("."))
                {
                    e.Handled = true;
                    return;
                }
            }
            else if (!formulas.isNumberic(e.Text))
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Shared line colour: writes the key to the graphic's LineBrushKey, redraws, then reports
        /// the edit. With no graphic loaded, the change stays only in the button.
        /// </summary>
        private void LineColorAndOpacityBtn_BrushKeyChangedEvent(ColorAndOpacityButton arg1, string brushKey)
        {
            if (_currentGraph != null)
            {
                _currentGraph.LineBrushKey = brushKey;
                _currentGraph.ChartFunction.RefreshDrawing();
                // The action is labelled by a three-string array. Every handler in this class
                // sends the same numeric code, key input and mouse input, and differs only in
                // these labels.
                BratenorControl.SendActionInPage(28673, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, new string[] { "画线", "线条颜色", "修改" });
            }
        }

        /// <summary>
        /// Shared opacity takes the same write, redraw and report path, setting the graphic's
        /// LineOpacity.
        /// </summary>
        private void LineColorAndOpacityBtn_OpacityChangedEvent(ColorAndOpacityButton arg1, double opacity)
        {
            if (_currentGraph != null)
            {
                _currentGraph.LineOpacity = opacity;
                _currentGraph.ChartFunction.RefreshDrawing();
                BratenorControl.SendActionInPage(28673, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, new string[] { "画线", "线条透明度", "修改" });
            }
        }

        /// <summary>
        /// The int from LineTypeSelectButton is stored unchanged as the graphic's DashLineType.
        /// </summary>
        private void LineTypeCtl_LineTypeChangedEvent(LineTypeSelectButton arg1, int lineType)
        {
            if (_currentGraph != null)
            {
                _currentGraph.DashLineType = lineType;
                _currentGraph.ChartFunction.RefreshDrawing();
                BratenorControl.SendActionInPage(28673, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, new string[] { "画线", "虚线类型", "修改" });
            }
        }

        /// <summary>
        /// The thickness chosen in LineThicknessSelectButton replaces the graphic's LineThickness,
        /// followed by a redraw and a report.
        /// </summary>
        private void LineThicknessCtl_LineThicknessChangedEvent(LineThicknessSelectButton arg1, int lineThickness)
        {
            if (_currentGraph != null)
            {
                _currentGraph.LineThickness = lineThickness;
                _currentGraph.ChartFunction.RefreshDrawing();
                BratenorControl.SendActionInPage(28673, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, new string[] { "画线", "线条粗细", "修改" });
            }
        }

        /// <summary>
        /// Ticks one line on. The check box's Tag picks the config through GetLineConfig, and
        /// OriginalSource is the check box that raised the routed event. This handler also runs
        /// when SetProperties sets IsChecked to true; _currentGraph is null at that point, so
        /// nothing is written.
        /// </summary>
        private void LineCb_Checked(object sender, RoutedEventArgs e)
        {
            if (_currentGraph != null)
            {
                var cb = e.OriginalSource as CheckBox;
                int tag;
                // A Tag whose text is not an integer skips the update and the report.
                if (int.TryParse(cb.Tag.ToString(), out tag))
                {
                    _currentGraph.GetLineConfig(tag).IsChecked = true;
                    _currentGraph.ChartFunction.RefreshDrawing();
                    BratenorControl.SendActionInPage(28673, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, new string[] { "画线", "配置线", "勾选" });
                }
            }
        }

        /// <summary>
        /// Counterpart of LineCb_Checked that clears the flag. Both handlers are needed because WPF
        /// raises Checked and Unchecked as separate events.
        /// </summary>
        private void LineCb_Unchecked(object sender, RoutedEventArgs e)
        {
            if (_currentGraph != null)
            {
                var cb = e.OriginalSource as CheckBox;
                int tag;
                if (int.TryParse(cb.Tag.ToString(), out tag))
                {
                    _currentGraph.GetLineConfig(tag).IsChecked = false;
                    _currentGraph.ChartFunction.RefreshDrawing();
                    BratenorControl.SendActionInPage(28673, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, new string[] { "画线", "配置线", "取消勾选" });
                }
            }
        }

        /// <summary>
        /// Writes a scale value to the row picked by the box's Tag. Text that fails to parse, such
        /// as an empty box or a lone ".", leaves the graphic's scale unchanged. Text set by
        /// SetProperties arrives while _currentGraph is null, so it is not written back.
        /// </summary>
        private void LineTb_TextChanged(object sender, TextChangedEventArgs e)
        {
            var tb = e.OriginalSource as TextBox;
            double output;
            if (_currentGraph != null && double.TryParse(tb.Text, out output))
            {
                // Values above 1000 are clamped, and there is no lower clamp here. Typing "1500"
                // ends with the box showing "1000" and Scale set to 1000. Writing tb.Text raises
                // TextChanged again with "1000", and that call takes the normal path. Moving
                // SelectionStart to the end keeps the caret after the digits.
                if (output > 1000)
                {
                    output = 1000;
                    tb.Text = "1000";
                    tb.SelectionStart = tb.Text.Length;
                    e.Handled = true;
                }

                int tag;
                // The row is found from the box's Tag, not from the box's name, so each scale box
                // must carry its row number as an integer Tag.
                if (int.TryParse(tb.Tag.ToString(), out tag))
                {
                    _currentGraph.GetLineConfig(tag).Scale = output;
                    _currentGraph.ChartFunction.RefreshDrawing();
                    BratenorControl.SendActionInPage(28673, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, new string[] { "画线", "配置线参数", "修改" });
                }
            }
        }

        /// <summary>
        /// All twenty colour buttons share this handler, with the row found from the button's
        /// Tag.
        /// </summary>
        private void BackgroundColorBtn_BrushKeyChangedEvent(MosaicColorAndOpacityButton btn, string brushKey)
        {
            if (_currentGraph != null)
            {
                int tag;
                // The Tag picks the config, and the brush goes to that config's own Brushkey, not
                // to the shared LineBrushKey.
                if (int.TryParse(btn.Tag.ToString(), out tag))
                {
                    _currentGraph.GetLineConfig(tag).Brushkey = brushKey;
                    _currentGraph.ChartFunction.RefreshDrawing();
                    BratenorControl.SendActionInPage(28673, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, new string[] { "画线", "配置线背景颜色", "修改" });
                }
            }
        }

        /// <summary>
        /// Opacity counterpart of the shared row colour handler. It sets the per-line Opacity,
        /// which SetProperties later loads into the button's ColorOpacity.
        /// </summary>
        private void BackgroundColorBtn_OpacityChangedEvent(MosaicColorAndOpacityButton btn, double opacity)
        {
            if (_currentGraph != null)
            {
                int tag;
                if (int.TryParse(btn.Tag.ToString(), out tag))
                {
                    // An unparsable Tag skips this write as well as the redraw and the report.
                    _currentGraph.GetLineConfig(tag).Opacity = opacity;
                    _currentGraph.ChartFunction.RefreshDrawing();
                    BratenorControl.SendActionInPage(28673, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, new string[] { "画线", "配置线背景透明度", "修改" });
                }
            }
        }

        /// <summary>
        /// Loads a graphic into the panel. _currentGraph is cleared first, so events raised while
        /// the controls are filled find no graphic and write nothing back; such events include
        /// Checked from IsChecked and TextChanged from Text. The graphic is stored again only on
        /// the last line, so an exception on the way leaves the panel with no graphic and every
        /// handler inert.
        /// </summary>
        public void SetProperties(GraphicsBase graphic)
        {
            _currentGraph = null;
            // These six graphic types hide the dash-type selector, and every other type shows it.
            // Visibility is set on each call, so the panel can switch between graphic types.
            if (graphic is GraphicsGoldenSectionLine || graphic is GraphicsSpeedResistance
                || graphic is GraphicsTargetMeasureLine || graphic is GraphicsAndrewPichForkLine
                || graphic is GraphicsRegressionTrend || graphic is GraphicsPercentageLine)
            {
                LineTypeCtl.Visibility = Visibility.Collapsed;
            }
            else
            {
                LineTypeCtl.Visibility = Visibility.Visible;
            }
            // Fewer than twenty configs triggers a reset through the multi-scale base type. The cast
            // gives null for any other type, and the call then throws. The reads below index up to
            // 19, so after this point the list must hold at least twenty entries.
            if (graphic.LineConfigs.Count < 20)
            {
                (graphic as GraphicsMultiScaleLinesBase).ResetDefaultValue();
            }

            // Rows follow Index order, not list order: the lowest Index fills row 1, the next
            // fills row 2, and so on for the first twenty. Entries past the twentieth are not
            // shown. Scale is shown with three decimals, so 0.618 shows as "0.618" and 1 as
            // "1.000".
            var lineCfgs = graphic.LineConfigs.OrderBy(x => x.Index).ToList();
            Line1Tb.Text = lineCfgs[0].Scale.ToString("F3");
            Line2Tb.Text = lineCfgs[1].Scale.ToString("F3");
            Line3Tb.Text = lineCfgs[2].Scale.ToString("F3");
            Line4Tb.Text = lineCfgs[3].Scale.ToString("F3");
            Line5Tb.Text = lineCfgs[4].Scale.ToString("F3");
            Line6Tb.Text = lineCfgs[5].Scale.ToString("F3");
            Line7Tb.Text = lineCfgs[6].Scale.ToString("F3");
            Line8Tb.Text = lineCfgs[7].Scale.ToString("F3");
            Line9Tb.Text = lineCfgs[8].Scale.ToString("F3");
            Line10Tb.Text = lineCfgs[9].Scale.ToString("F3");
            Line11Tb.Text = lineCfgs[10].Scale.ToString("F3");
            Line12Tb.Text = lineCfgs[11].Scale.ToString("F3");
            Line13Tb.Text = lineCfgs[12].Scale.ToString("F3");
            Line14Tb.Text = lineCfgs[13].Scale.ToString("F3");
            Line15Tb.Text = lineCfgs[14].Scale.ToString("F3");
            Line16Tb.Text = lineCfgs[15].Scale.ToString("F3");
            Line17Tb.Text = lineCfgs[16].Scale.ToString("F3");
            Line18Tb.Text = lineCfgs[17].Scale.ToString("F3");
            Line19Tb.Text = lineCfgs[18].Scale.ToString("F3");
            Line20Tb.Text = lineCfgs[19].Scale.ToString("F3");

            // Each check box takes its config's IsChecked flag. The Checked and Unchecked events
            // this raises find _currentGraph still null.
            Line1Cb.IsChecked = lineCfgs[0].IsChecked;
            Line2Cb.IsChecked = lineCfgs[1].IsChecked;
            Line3Cb.IsChecked = lineCfgs[2].IsChecked;
            Line4Cb.IsChecked = lineCfgs[3].IsChecked;
            Line5Cb.IsChecked = lineCfgs[4].IsChecked;
            Line6Cb.IsChecked = lineCfgs[5].IsChecked;
            Line7Cb.IsChecked = lineCfgs[6].IsChecked;
            Line8Cb.IsChecked = lineCfgs[7].IsChecked;
            Line9Cb.IsChecked = lineCfgs[8].IsChecked;
            Line10Cb.IsChecked = lineCfgs[9].IsChecked;
            Line11Cb.IsChecked = lineCfgs[10].IsChecked;
            Line12Cb.IsChecked = lineCfgs[11].IsChecked;
            Line13Cb.IsChecked = lineCfgs[12].IsChecked;
            Line14Cb.IsChecked = lineCfgs[13].IsChecked;
            Line15Cb.IsChecked = lineCfgs[14].IsChecked;
            Line16Cb.IsChecked = lineCfgs[15].IsChecked;
            Line17Cb.IsChecked = lineCfgs[16].IsChecked;
            Line18Cb.IsChecked = lineCfgs[17].IsChecked;
            Line19Cb.IsChecked = lineCfgs[18].IsChecked;
            Line20Cb.IsChecked = lineCfgs[19].IsChecked;

            if (graphic is GraphicsWaveRuler)  // 波段尺单独处理，不让修改颜色和透明度
            {
                // For this type the buttons are only collapsed. Their brush and opacity keep
                // whatever the previously loaded graphic set.
                Line1ColorBtn.Visibility = Visibility.Collapsed;
                Line2ColorBtn.Visibility = Visibility.Collapsed;
                Line3ColorBtn.Visibility = Visibility.Collapsed;
                Line4ColorBtn.Visibility = Visibility.Collapsed;
                Line5ColorBtn.Visibility = Visibility.Collapsed;
                Line6ColorBtn.Visibility = Visibility.Collapsed;
                Line7ColorBtn.Visibility = Visibility.Collapsed;
                Line8ColorBtn.Visibility = Visibility.Collapsed;
                Line9ColorBtn.Visibility = Visibility.Collapsed;
                Line10ColorBtn.Visibility = Visibility.Collapsed;

                Line11ColorBtn.Visibility = Visibility.Collapsed;
                Line12ColorBtn.Visibility = Visibility.Collapsed;
                Line13ColorBtn.Visibility = Visibility.Collapsed;
                Line14ColorBtn.Visibility = Visibility.Collapsed;
                Line15ColorBtn.Visibility = Visibility.Collapsed;
                Line16ColorBtn.Visibility = Visibility.Collapsed;
                Line17ColorBtn.Visibility = Visibility.Collapsed;
                Line18ColorBtn.Visibility = Visibility.Collapsed;
                Line19ColorBtn.Visibility = Visibility.Collapsed;
                Line20ColorBtn.Visibility = Visibility.Collapsed;
            }
            else
            {
                // All other types show all twenty buttons and load each row's brush and opacity
                // from the sorted configs.
                Line1ColorBtn.Visibility = Visibility.Visible;
                Line2ColorBtn.Visibility = Visibility.Visible;
                Line3ColorBtn.Visibility = Visibility.Visible;
                Line4ColorBtn.Visibility = Visibility.Visible;
                Line5ColorBtn.Visibility = Visibility.Visible;
                Line6ColorBtn.Visibility = Visibility.Visible;
                Line7ColorBtn.Visibility = Visibility.Visible;
                Line8ColorBtn.Visibility = Visibility.Visible;
                Line9ColorBtn.Visibility = Visibility.Visible;
                Line10ColorBtn.Visibility = Visibility.Visible;

                Line11ColorBtn.Visibility = Visibility.Visible;
                Line12ColorBtn.Visibility = Visibility.Visible;
                Line13ColorBtn.Visibility = Visibility.Visible;
                Line14ColorBtn.Visibility = Visibility.Visible;
                Line15ColorBtn.Visibility = Visibility.Visible;
                Line16ColorBtn.Visibility = Visibility.Visible;
                Line17ColorBtn.Visibility = Visibility.Visible;
                Line18ColorBtn.Visibility = Visibility.Visible;
                Line19ColorBtn.Visibility = Visibility.Visible;
                Line20ColorBtn.Visibility = Visibility.Visible;

                // Row n's button takes the Brushkey of the config at sorted position n-1, matching
                // the order used for the scale boxes.
                Line1ColorBtn.BrushKey = lineCfgs[0].Brushkey;
                Line2ColorBtn.BrushKey = lineCfgs[1].Brushkey;
                Line3ColorBtn.BrushKey = lineCfgs[2].Brushkey;
                Line4ColorBtn.BrushKey = lineCfgs[3].Brushkey;
                Line5ColorBtn.BrushKey = lineCfgs[4].Brushkey;
                Line6ColorBtn.BrushKey = lineCfgs[5].Brushkey;
                Line7ColorBtn.BrushKey = lineCfgs[6].Brushkey;
                Line8ColorBtn.BrushKey = lineCfgs[7].Brushkey;
                Line9ColorBtn.BrushKey = lineCfgs[8].Brushkey;
                Line10ColorBtn.BrushKey = lineCfgs[9].Brushkey;
                Line11ColorBtn.BrushKey = lineCfgs[10].Brushkey;
                Line12ColorBtn.BrushKey = lineCfgs[11].Brushkey;
                Line13ColorBtn.BrushKey = lineCfgs[12].Brushkey;
                Line14ColorBtn.BrushKey = lineCfgs[13].Brushkey;
                Line15ColorBtn.BrushKey = lineCfgs[14].Brushkey;
                Line16ColorBtn.BrushKey = lineCfgs[15].Brushkey;
                Line17ColorBtn.BrushKey = lineCfgs[16].Brushkey;
                Line18ColorBtn.BrushKey = lineCfgs[17].Brushkey;
                Line19ColorBtn.BrushKey = lineCfgs[18].Brushkey;
                Line20ColorBtn.BrushKey = lineCfgs[19].Brushkey;

                // The config's Opacity goes into ColorOpacity, the same value the row opacity
                // handler writes back.
                Line1ColorBtn.ColorOpacity = lineCfgs[0].Opacity;
                Line2ColorBtn.ColorOpacity = lineCfgs[1].Opacity;
                Line3ColorBtn.ColorOpacity = lineCfgs[2].Opacity;
                Line4ColorBtn.ColorOpacity = lineCfgs[3].Opacity;
                Line5ColorBtn.ColorOpacity = lineCfgs[4].Opacity;
                Line6ColorBtn.ColorOpacity = lineCfgs[5].Opacity;
                Line7ColorBtn.ColorOpacity = lineCfgs[6].Opacity;
                Line8ColorBtn.ColorOpacity = lineCfgs[7].Opacity;
                Line9ColorBtn.ColorOpacity = lineCfgs[8].Opacity;
                Line10ColorBtn.ColorOpacity = lineCfgs[9].Opacity;
                Line11ColorBtn.ColorOpacity = lineCfgs[10].Opacity;
                Line12ColorBtn.ColorOpacity = lineCfgs[11].Opacity;
                Line13ColorBtn.ColorOpacity = lineCfgs[12].Opacity;
                Line14ColorBtn.ColorOpacity = lineCfgs[13].Opacity;
                Line15ColorBtn.ColorOpacity = lineCfgs[14].Opacity;
                Line16ColorBtn.ColorOpacity = lineCfgs[15].Opacity;
                Line17ColorBtn.ColorOpacity = lineCfgs[16].Opacity;
                Line18ColorBtn.ColorOpacity = lineCfgs[17].Opacity;
                Line19ColorBtn.ColorOpacity = lineCfgs[18].Opacity;
                Line20ColorBtn.ColorOpacity = lineCfgs[19].Opacity;
            }
            // The shared style goes through the public setters, which update both the cached field
            // and the matching child control.
            BrushKey = graphic.LineBrushKey;
            BrushOpacity = graphic.LineOpacity;
            // If the graphic holds a fractional thickness, the cast to int truncates toward zero,
            // so 2.7 would show as 2.
            LineThickness = (int)graphic.LineThickness;
            DashLineType = graphic.DashLineType;

            // Assigned last, so only changes made after loading reach this graphic.
            _currentGraph = graphic;
        }
    }
}
