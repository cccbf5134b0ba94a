/*
 * Binds a property panel to one multi-line chart graphic and writes the user's edits back to it.
 * SetProperties copies the graphic's shared line style and twenty per-line rows into child
 * controls: scale text, a check box, and a colour with opacity. Each change handler writes one
 * value to the bound graphic, redraws it through ChartFunction.RefreshDrawing and then reports the
 * edit with BratenorControl.SendActionInPage. The field _currentGraph is the shared state. While
 * it is null every handler does nothing, and SetProperties clears it before filling the controls
 * and sets it only at the end.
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
using Jalsavan.Sdk;

namespace Weldalio.DrawLineTool.UIControl
{
    /// <summary>
    /// MultiLinesPropertySettingCtl.xaml 的交互逻辑
    /// </summary>
    public partial class MultiLinesPropertySettingCtl : UserControl
    {
        /// <summary>
        /// Colour key shown on the shared line-colour button. The setter writes only to the button,
        /// not to the graphic; the graphic changes through the button's BrushKeyChangedEvent
        /// handler.
        /// </summary>
        public string MultiBrushKey
        {
            get { return _multibrushKey; }
            set
            {
                _multibrushKey = value;
                MultiLineColorAndOpacityBtn.BrushKey = value;
            }
        }

        /// <summary>
        /// The graphic being edited. It is null before the first SetProperties call and for the
        /// whole of each call, which turns every handler below into a no-op during those times.
        /// </summary>
        private GraphicsMultiScaleLinesBase _currentGraph;
        private string _multibrushKey;

        /// <summary>
        /// Opacity shown on the shared line-colour button. As with MultiBrushKey, the setter
        /// updates the display only, and the graphic is changed by
        /// LineColorAndOpacityBtn_OpacityChangedEvent.
        /// </summary>
        public double MultiBrushOpacity
        {
            get { return _multiopacity; }
            set
            {
                _multiopacity = value;
                MultiLineColorAndOpacityBtn.BrushOpacity = value;
            }
        }

        private double _multiopacity;

        /// <summary>
        /// Thickness shown in the shared thickness selector. SetProperties fills it from the
        /// graphic's LineThickness through an int cast, which drops any fraction before display.
        /// </summary>
        public int MultiLineThickness
        {
            get { return _multilineThickness; }
            set
            {
                _multilineThickness = value;
                MultiLineThicknessCtl.LineThickness = value;
            }
        }

        private int _multilineThickness;

        /// <summary>
        /// Dash type shown in the shared line-type selector. The selector itself is collapsed by
        /// SetProperties for some graphic types, but this value is still written to it.
        /// </summary>
        public int MultiDashLineType
        {
            get { return _multidashLineType; }
            set
            {
                _multidashLineType = value;
                MultiLineTypeCtl.LineType = value;
            }
        }

        private int _multidashLineType;

        /// <summary>
        /// The shared-style controls each get their own handler, while the twenty row colour
        /// buttons share two handlers that tell rows apart by each button's Tag. Rows 1 to 10 and
        /// 11 to 20 are wired in two blocks of the same pattern. A new row button needs both
        /// subscriptions and a Tag that parses as an integer, or its edits are dropped.
        /// </summary>
        public MultiLinesPropertySettingCtl()
        {
            InitializeComponent();
            MultiLineColorAndOpacityBtn.BrushKeyChangedEvent += LineColorAndOpacityBtn_BrushKeyChangedEvent;
            MultiLineColorAndOpacityBtn.OpacityChangedEvent += LineColorAndOpacityBtn_OpacityChangedEvent;
            MultiLineThicknessCtl.LineThicknessChangedEvent += LineThicknessCtl_LineThicknessChangedEvent;
            MultiLineTypeCtl.LineTypeChangedEvent += LineTypeCtl_LineTypeChangedEvent;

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
        /// Space is stopped at the key level, so the scale boxes never take a space character even
        /// though the text filter below sees only composed text.
        /// </summary>
        private void LineTb_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Space)
            {
                e.Handled = true;
                return;
            }
        }

        /// <summary>
        /// Accepts at most one decimal point, and otherwise only text that DrawlineUtil.isNumberic
        /// accepts. The point check looks at the whole current text, so with "2.5" in the box a
        /// second "." is refused wherever the caret is.
        /// </summary>
        private void LineTb_PreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            var tb = sender as TextBox;
            if (e.Text == ".")
            {
                if (tb.Text.Contains(".")) //已经是小数
                {
                    e.Handled = true;
                    return;
                }
            }
            else if (!DrawlineUtil.isNumberic(e.Text))
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Shared-style handlers follow one pattern: copy the new value to the graphic, redraw,
        /// then report the edit under a fixed category, item and action label. They run only once
        /// SetProperties has finished and set _currentGraph.
        /// </summary>
        private void LineColorAndOpacityBtn_BrushKeyChangedEvent(ColorAndOpacityButton arg1, string brushKey)
        {
            if (_currentGraph != null)
            {
                _currentGraph.LineBrushKey = brushKey;
                _currentGraph.ChartFunction.RefreshDrawing();
                BratenorControl.SendActionInPage(1, Bratenor.BratenorKeyInput.NoneKey, Bratenor.BratenorMouseInput.LeftButtonDown, "画线", "线条颜色", "修改");
            }
        }
        /// <summary>
        /// Same path as the colour handler, storing the opacity from the shared button in the
        /// graphic's LineOpacity.
        /// </summary>
        private void LineColorAndOpacityBtn_OpacityChangedEvent(ColorAndOpacityButton arg1, double opacity)
        {
            if (_currentGraph != null)
            {
                _currentGraph.LineOpacity = opacity;
                _currentGraph.ChartFunction.RefreshDrawing();
                BratenorControl.SendActionInPage(1, Bratenor.BratenorKeyInput.NoneKey, Bratenor.BratenorMouseInput.LeftButtonDown, "画线", "线条透明度", "修改");
            }
        }
        /// <summary>
        /// Stores the chosen dash type as an int on the graphic. For the graphic types whose
        /// selector SetProperties collapses, the user has no way to reach this handler.
        /// </summary>
        private void LineTypeCtl_LineTypeChangedEvent(LineTypeSelectButton arg1, int lineType)
        {
            if (_currentGraph != null)
            {
                _currentGraph.DashLineType = lineType;
                _currentGraph.ChartFunction.RefreshDrawing();
                BratenorControl.SendActionInPage(1, Bratenor.BratenorKeyInput.NoneKey, Bratenor.BratenorMouseInput.LeftButtonDown, "画线", "虚线类型", "修改");
            }
        }

        /// <summary>
        /// Stores the thickness chosen in the shared selector on the graphic's LineThickness, then
        /// redraws and reports like the other shared handlers.
        /// </summary>
        private void LineThicknessCtl_LineThicknessChangedEvent(LineThicknessSelectButton arg1, int lineThickness)
        {
            if (_currentGraph != null)
            {
                _currentGraph.LineThickness = lineThickness;
                _currentGraph.ChartFunction.RefreshDrawing();
                BratenorControl.SendActionInPage(1, Bratenor.BratenorKeyInput.NoneKey, Bratenor.BratenorMouseInput.LeftButtonDown, "画线", "线条粗细", "修改");
            }
        }

        /// <summary>
        /// The check box's Tag, parsed as an integer, names the row, and GetLineConfig turns it
        /// into that row's config. If the Tag does not parse, GetLineConfig returns null or
        /// ChartFunction is null, nothing changes and nothing is reported.
        /// </summary>
        private void LineCb_Checked(object sender, RoutedEventArgs e)
        {
            if (_currentGraph != null && int.TryParse(((e.OriginalSource as CheckBox).Tag).ToString(), out int num))
            {
                var linePropertyConfig = _currentGraph.GetLineConfig(num);
                if (linePropertyConfig != null && _currentGraph.ChartFunction != null)
                {
                    linePropertyConfig.IsChecked = true;
                    _currentGraph.ChartFunction.RefreshDrawing();
                    BratenorControl.SendActionInPage(1, Bratenor.BratenorKeyInput.NoneKey, Bratenor.BratenorMouseInput.LeftButtonDown, "画线", "配置线", "勾选");
                }
            }
        }

        /// <summary>
        /// Mirrors LineCb_Checked but clears IsChecked and reports a different action label, so
        /// ticking and unticking a row can be told apart in the report.
        /// </summary>
        private void LineCb_Unchecked(object sender, RoutedEventArgs e)
        {
            if (_currentGraph != null && e.OriginalSource is CheckBox cb && int.TryParse(((cb).Tag).ToString(), out int num))
            {
                var linePropertyConfig = _currentGraph.GetLineConfig(num);
                if (linePropertyConfig != null && _currentGraph.ChartFunction != null)
                {
                    linePropertyConfig.IsChecked = false;
                    _currentGraph.ChartFunction.RefreshDrawing();
                    BratenorControl.SendActionInPage(1, Bratenor.BratenorKeyInput.NoneKey, Bratenor.BratenorMouseInput.LeftButtonDown, "画线", "配置线", "取消勾选");
                }
            }
        }
        /// <summary>
        /// Only text that parses as a double is applied, so an empty box or a lone "." leaves the
        /// stored scale as it was. Values above 1000 are cut back: typing 1500 rewrites the box to
        /// "1000", moves the caret to its end and stores 1000 as the row's scale.
        /// </summary>
        private void LineTb_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (_currentGraph != null && e.OriginalSource is TextBox tb && double.TryParse(tb.Text, out double value))
            {
                if (value > 1000)
                {
                    value = 1000;
                    // Writing Text here raises TextChanged again inside this call, where "1000"
                    // parses and passes the bound check unchanged.
                    tb.Text = "1000";
                    tb.SelectionStart = tb.Text.Length;
                    e.Handled = true;
                }
                // The clamp above happens before the Tag check, so a box whose Tag does not parse
                // is still clamped but updates no config.
                if (int.TryParse(((tb).Tag).ToString(), out int num))
                {
                    var linePropertyConfig = _currentGraph.GetLineConfig(num);
                    if (linePropertyConfig != null && _currentGraph.ChartFunction != null)
                    {
                        linePropertyConfig.Scale = value;
                        _currentGraph.ChartFunction.RefreshDrawing();
                        BratenorControl.SendActionInPage(1, Bratenor.BratenorKeyInput.NoneKey, Bratenor.BratenorMouseInput.LeftButtonDown, "画线", "配置线参数", "修改");
                    }
                }
            }
        }
        /// <summary>
        /// Shared by all twenty row colour buttons. The sending button's Tag gives the row number,
        /// so the colour lands on the config that GetLineConfig returns for that number.
        /// </summary>
        private void BackgroundColorBtn_BrushKeyChangedEvent(MosaicColorAndOpacityButton btn, string brushKey)
        {
            if (_currentGraph != null && int.TryParse(((btn).Tag).ToString(), out int num))
            {
                var linePropertyConfig = _currentGraph.GetLineConfig(num);
                if (linePropertyConfig != null && _currentGraph.ChartFunction != null)
                {
                    linePropertyConfig.Brushkey = brushKey;
                    _currentGraph.ChartFunction.RefreshDrawing();
                    BratenorControl.SendActionInPage(1, Bratenor.BratenorKeyInput.NoneKey, Bratenor.BratenorMouseInput.LeftButtonDown, "画线", "配置线背景颜色", "修改");
                }
            }
        }
        /// <summary>
        /// Same lookup as the row colour handler, storing the opacity instead and reporting it
        /// under its own item label.
        /// </summary>
        private void BackgroundColorBtn_OpacityChangedEvent(MosaicColorAndOpacityButton btn, double opacity)
        {
            if (_currentGraph != null && int.TryParse(((btn).Tag).ToString(), out int num))
            {
                var linePropertyConfig = _currentGraph.GetLineConfig(num);
                if (linePropertyConfig != null && _currentGraph.ChartFunction != null)
                {
                    linePropertyConfig.Opacity = opacity;
                    _currentGraph.ChartFunction.RefreshDrawing();
                    BratenorControl.SendActionInPage(1, Bratenor.BratenorKeyInput.NoneKey, Bratenor.BratenorMouseInput.LeftButtonDown, "画线", "配置线背景透明度", "修改");
                }
            }
        }
        /// <summary>
        /// Loads a graphic into the panel. Clearing _currentGraph first means the text, check-box
        /// and button values written below, and any change events they raise, reach handlers that
        /// return at once. graphic itself must not be null, since its members are read directly.
        /// </summary>
        public void SetProperties(GraphicsMultiScaleLinesBase graphic)
        {
            _currentGraph = null;
            // These six graphic types get no dash-type selector; every other type, including a
            // wave ruler, shows it.
            if (graphic is GraphicsGoldenSectionLine || graphic is GraphicsSpeedResistance || graphic is GraphicsTargetMeasureLine || graphic is GraphicsAndrewPichForkLine || graphic is GraphicsRegressionTrend || graphic is GraphicsPercentageLine)
            {
                MultiLineTypeCtl.Visibility = Visibility.Collapsed;
            }
            else
            {
                MultiLineTypeCtl.Visibility = Visibility.Visible;
            }
            // A graphic with fewer than 20 configs is reset to its defaults before the rows are
            // filled.
            if (graphic.LineConfigs.Count < 20)
            {
                graphic.ResetDefaultValue();
            }
            // Rows follow ascending Index, not list order: the config with the lowest Index fills
            // row 1 wherever it sits in LineConfigs. The code below reads configs[0] to
            // configs[19], so the list needs at least 20 entries at this point.
            List<LinePropertyConfig> configs = graphic.LineConfigs.OrderBy(x => x.Index).ToList();
            // The F3 format shows three decimal places, so a scale of 1 appears with three zeros
            // after the separator. TextChanged raised by these writes stores nothing, because
            // _currentGraph is still null.
            Line1Tb.Text = configs[0].Scale.ToString("F3");
            Line2Tb.Text = configs[1].Scale.ToString("F3");
            Line3Tb.Text = configs[2].Scale.ToString("F3");
            Line4Tb.Text = configs[3].Scale.ToString("F3");
            Line5Tb.Text = configs[4].Scale.ToString("F3");
            Line6Tb.Text = configs[5].Scale.ToString("F3");
            Line7Tb.Text = configs[6].Scale.ToString("F3");
            Line8Tb.Text = configs[7].Scale.ToString("F3");
            Line9Tb.Text = configs[8].Scale.ToString("F3");
            Line10Tb.Text = configs[9].Scale.ToString("F3");
            Line11Tb.Text = configs[10].Scale.ToString("F3");
            Line12Tb.Text = configs[11].Scale.ToString("F3");
            Line13Tb.Text = configs[12].Scale.ToString("F3");
            Line14Tb.Text = configs[13].Scale.ToString("F3");
            Line15Tb.Text = configs[14].Scale.ToString("F3");
            Line16Tb.Text = configs[15].Scale.ToString("F3");
            Line17Tb.Text = configs[16].Scale.ToString("F3");
            Line18Tb.Text = configs[17].Scale.ToString("F3");
            Line19Tb.Text = configs[18].Scale.ToString("F3");
            Line20Tb.Text = configs[19].Scale.ToString("F3");
            // Any Checked or Unchecked handler run by these assignments finds _currentGraph null
            // and leaves the configs as they are.
            Line1Cb.IsChecked = configs[0].IsChecked;
            Line2Cb.IsChecked = configs[1].IsChecked;
            Line3Cb.IsChecked = configs[2].IsChecked;
            Line4Cb.IsChecked = configs[3].IsChecked;
            Line5Cb.IsChecked = configs[4].IsChecked;
            Line6Cb.IsChecked = configs[5].IsChecked;
            Line7Cb.IsChecked = configs[6].IsChecked;
            Line8Cb.IsChecked = configs[7].IsChecked;
            Line9Cb.IsChecked = configs[8].IsChecked;
            Line10Cb.IsChecked = configs[9].IsChecked;
            Line11Cb.IsChecked = configs[10].IsChecked;
            Line12Cb.IsChecked = configs[11].IsChecked;
            Line13Cb.IsChecked = configs[12].IsChecked;
            Line14Cb.IsChecked = configs[13].IsChecked;
            Line15Cb.IsChecked = configs[14].IsChecked;
            Line16Cb.IsChecked = configs[15].IsChecked;
            Line17Cb.IsChecked = configs[16].IsChecked;
            Line18Cb.IsChecked = configs[17].IsChecked;
            Line19Cb.IsChecked = configs[18].IsChecked;
            Line20Cb.IsChecked = configs[19].IsChecked;
            if (graphic is Graphics.GraphicsWaveRuler) //波浪尺要隐藏颜色结果
            {
                // In this branch the buttons are only hidden; their BrushKey and ColorOpacity are
                // not loaded from configs and keep whatever an earlier call set.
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
                // Visibility is set back explicitly, so buttons hidden for a wave ruler reappear
                // when another graphic is loaded into the same panel.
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
                // Each row button receives its config's colour key and opacity, matched by the
                // same sorted position used for the text boxes and check boxes above.
                Line1ColorBtn.BrushKey = configs[0].Brushkey;
                Line2ColorBtn.BrushKey = configs[1].Brushkey;
                Line3ColorBtn.BrushKey = configs[2].Brushkey;
                Line4ColorBtn.BrushKey = configs[3].Brushkey;
                Line5ColorBtn.BrushKey = configs[4].Brushkey;
                Line6ColorBtn.BrushKey = configs[5].Brushkey;
                Line7ColorBtn.BrushKey = configs[6].Brushkey;
                Line8ColorBtn.BrushKey = configs[7].Brushkey;
                Line9ColorBtn.BrushKey = configs[8].Brushkey;
                Line10ColorBtn.BrushKey = configs[9].Brushkey;
                Line11ColorBtn.BrushKey = configs[10].Brushkey;
                Line12ColorBtn.BrushKey = configs[11].Brushkey;
                Line13ColorBtn.BrushKey = configs[12].Brushkey;
                Line14ColorBtn.BrushKey = configs[13].Brushkey;
                Line15ColorBtn.BrushKey = configs[14].Brushkey;
                Line16ColorBtn.BrushKey = configs[15].Brushkey;
                Line17ColorBtn.BrushKey = configs[16].Brushkey;
                Line18ColorBtn.BrushKey = configs[17].Brushkey;
                Line19ColorBtn.BrushKey = configs[18].Brushkey;
                Line20ColorBtn.BrushKey = configs[19].Brushkey;
                Line1ColorBtn.ColorOpacity = configs[0].Opacity;
                Line2ColorBtn.ColorOpacity = configs[1].Opacity;
                Line3ColorBtn.ColorOpacity = configs[2].Opacity;
                Line4ColorBtn.ColorOpacity = configs[3].Opacity;
                Line5ColorBtn.ColorOpacity = configs[4].Opacity;
                Line6ColorBtn.ColorOpacity = configs[5].Opacity;
                Line7ColorBtn.ColorOpacity = configs[6].Opacity;
                Line8ColorBtn.ColorOpacity = configs[7].Opacity;
                Line9ColorBtn.ColorOpacity = configs[8].Opacity;
                Line10ColorBtn.ColorOpacity = configs[9].Opacity;
                Line11ColorBtn.ColorOpacity = configs[10].Opacity;
                Line12ColorBtn.ColorOpacity = configs[11].Opacity;
                Line13ColorBtn.ColorOpacity = configs[12].Opacity;
                Line14ColorBtn.ColorOpacity = configs[13].Opacity;
                Line15ColorBtn.ColorOpacity = configs[14].Opacity;
                Line16ColorBtn.ColorOpacity = configs[15].Opacity;
                Line17ColorBtn.ColorOpacity = configs[16].Opacity;
                Line18ColorBtn.ColorOpacity = configs[17].Opacity;
                Line19ColorBtn.ColorOpacity = configs[18].Opacity;
                Line20ColorBtn.ColorOpacity = configs[19].Opacity;
            }
            // These setters push the graphic's shared style into the four shared controls; any
            // change events they cause are ignored because _currentGraph is not yet set.
            MultiBrushKey = graphic.LineBrushKey;
            MultiBrushOpacity = graphic.LineOpacity;
            MultiLineThickness = (int)graphic.LineThickness;
            MultiDashLineType = graphic.DashLineType;

            // Assigned last, after every control holds the graphic's values; from here on, edits
            // in any control go to this graphic.
            _currentGraph = graphic;
        }
    }
}
