/*
 * Property panel for a drawing made of up to ten scaled lines. Each line has a row with a scale
 * text box, a check box and a color/opacity button, and the panel also has shared controls for
 * line color, opacity, thickness and dash type. SetProperties copies a graphic's settings into
 * these controls and only then stores the graphic in _currentGraph. Every change handler writes
 * the new value to that graphic and calls ChartFunction.RefreshDrawing, and does nothing while
 * _currentGraph is null. Handlers for a single line parse the sending control's Tag as an integer
 * and pass it to GetLineConfig.
 */
using Weldalio.DrawLineLib.Graphics;
using Weldalio.UI.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.DrawLineLib
{
    /// <summary>
    /// MultiLinesPropertySettingCtl.xaml 的交互逻辑
    /// </summary>
    public partial class MultiLinesPropertySettingCtl : UserControl
    {
        /// <summary>
        /// Graphic being edited. It is null until SetProperties has filled every control, so
        /// handlers ignore any events raised while the panel is being loaded.
        /// </summary>
        private GraphicsBase _currentGraph;

        /// <summary>
        /// 画图画笔
        /// </summary>
        private string _brushKey;

        /// <summary>
        /// 透明度 画图透明度
        /// </summary>
        private double _opacity;

        /// <summary>
        /// 线宽
        /// </summary>
        private int _lineThickness;

        /// <summary>
        /// 线型
        /// </summary>
        private int _dashLineType;

        #region Binding Property

        /// <summary>
        /// Gets or sets line BrushKey
        /// </summary>
        public string BrushKey
        {
            get { return _brushKey; }
            // Setters for the binding properties only store the value and mirror it into the child
            // control; the graphic changes only through the matching change handler.
            set { _brushKey = value; LineColorAndOpacityBtn.BrushKey = value; }
        }

        /// <summary>
        /// Gets or sets the opacity of the line
        /// </summary>
        public double BrushOpacity
        {
            get { return _opacity; }
            set { _opacity = value; LineColorAndOpacityBtn.BrushOpacity = value; }
        }

        /// <summary>
        /// Gets or sets line Thickness
        /// </summary>
        public int LineThickness
        {
            get { return _lineThickness; }
            set { _lineThickness = value; LineThicknessCtl.LineThickness = value; }
        }

        /// <summary>
        /// Gets or sets DashLineType
        /// </summary>
        public int DashLineType
        {
            get { return _dashLineType; }
            set { _dashLineType = value; LineTypeCtl.LineType = value; }
        }

        #endregion Binding Property

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="MultiLinesPropertySettingCtl"/> class.
        /// </summary>
        public MultiLinesPropertySettingCtl()
        {
            // InitializeComponent has to run first, because the named child controls it creates
            // must exist before handlers can be attached to them.
            this.InitializeComponent();
            LineColorAndOpacityBtn.BrushKeyChangedEvent += LineColorAndOpacityBtn_BrushKeyChangedEvent;
            LineColorAndOpacityBtn.OpacityChangedEvent += LineColorAndOpacityBtn_OpacityChangedEvent;
            LineThicknessCtl.LineThicknessChangedEvent += LineThicknessCtl_LineThicknessChangedEvent;
            LineTypeCtl.LineTypeChangedEvent += LineTypeCtl_LineTypeChangedEvent;
            // All ten per-line color buttons share one handler, which tells them apart by each
            // button's Tag rather than by the sender's name.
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
            // The opacity events of the ten per-line buttons share one handler in the same way,
            // and it also uses the Tag as the line index.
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

        #endregion Constructor

        #region UI changed

        /// <summary>
        /// 处理LineColorAndOpacityBtn事件
        /// </summary>
        /// <param name="arg1">The sender</param>
        /// <param name="brushKey">Brush key value</param>
        private void LineColorAndOpacityBtn_BrushKeyChangedEvent(ColorAndOpacityButton arg1, string brushKey)
        {
            // A null graphic means no graphic has been loaded yet or one is being loaded, so the
            // change is dropped rather than applied.
            if (_currentGraph != null)
            {
                _currentGraph.LineBrushKey = brushKey;
                _currentGraph.ChartFunction.RefreshDrawing();
            }
        }

        /// <summary>
        /// 透明度改变委托
        /// </summary>
        /// <param name="arg1">触发透明度改变的Sender</param>
        /// <param name="opacity">透明度</param>
        private void LineColorAndOpacityBtn_OpacityChangedEvent(ColorAndOpacityButton arg1, double opacity)
        {
            if (_currentGraph != null)
            {
                _currentGraph.LineOpacity = opacity;
                _currentGraph.ChartFunction.RefreshDrawing();
            }
        }

        /// <summary>
        /// 处理LineTypeCtl事件
        /// </summary>
        /// <param name="arg1">The sender</param>
        /// <param name="lineType">线型</param>
        private void LineTypeCtl_LineTypeChangedEvent(LineTypeSelectButton arg1, int lineType)
        {
            if (_currentGraph != null)
            {
                _currentGraph.DashLineType = lineType;
                _currentGraph.ChartFunction.RefreshDrawing();
            }
        }

        /// <summary>
        /// 处理线宽改变事件
        /// </summary>
        /// <param name="arg1">LineThicknessSelectButton</param>
        /// <param name="lineThickness">线宽</param>
        private void LineThicknessCtl_LineThicknessChangedEvent(LineThicknessSelectButton arg1, int lineThickness)
        {
            if (_currentGraph != null)
            {
                _currentGraph.LineThickness = lineThickness;
                _currentGraph.ChartFunction.RefreshDrawing();
            }
        }

        /// <summary>
        /// line CheckBox Changed
        /// </summary>
        /// <param name="sender">The sender</param>
        /// <param name="e">event data of all event</param>
        private void LineCb_Checked(object sender, RoutedEventArgs e)
        {
            // The line index comes from the check box's Tag. For example, Tag "3" marks
            // GetLineConfig(3) as checked. A Tag that is not an integer leaves the graphic
            // unchanged.
            if ( _currentGraph != null  &&  int.TryParse((e.OriginalSource as CheckBox).Tag.ToString() , out int lineIndex))
            {
               _currentGraph.GetLineConfig(lineIndex).IsChecked = true ;
                _currentGraph.ChartFunction.RefreshDrawing();
            }
        }

        /// <summary>
        /// line CheckBox Unchecked事件
        /// </summary>
        /// <param name="sender">The sender</param>
        /// <param name="e">event data of all event</param>
        private void LineCb_Unchecked(object sender, RoutedEventArgs e)
        {
            // Mirrors LineCb_Checked and clears IsChecked on the config chosen by the same Tag
            // lookup.
            if (_currentGraph != null && int.TryParse((e.OriginalSource as CheckBox).Tag.ToString(), out int lineIndex))
            {
                _currentGraph.GetLineConfig(lineIndex).IsChecked = false;
                _currentGraph.ChartFunction.RefreshDrawing();
            }
        }

        /// <summary>
        /// 比例 textChanged 事件
        /// </summary>
        /// <param name="sender">The sender</param>
        /// <param name="e">event data of all event</param>
        private void LineTb_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Text that does not parse as a double, such as an empty box or "abc", is ignored, and
            // the last valid scale stays on the graphic.
            var tb = e.OriginalSource as TextBox;
            if (_currentGraph != null && double.TryParse( tb.Text, out double result))
            {
                // Scales are capped at 1000. Typing 1500 rewrites the box to "1000" and stores
                // 1000. Setting Text raises TextChanged again, and that second pass parses 1000,
                // skips this branch and stores the same value.
                if (result > 1000)
                {
                    result = 1000;
                    tb.Text = "1000";
                    // Moves the caret to the end of the rewritten text so that further typing
                    // continues after it.
                    tb.SelectionStart = tb.Text.Length;
                    e.Handled = true;
                }
                // The text box's Tag selects the line, as with the check boxes. The clamp above
                // still runs even when the Tag is not an integer.
                if (int.TryParse(tb.Tag.ToString(), out int lineIndex))
                {
                    _currentGraph.GetLineConfig(lineIndex).Scale = result;
                    _currentGraph.ChartFunction.RefreshDrawing();
                }
            }
        }

        /// <summary>
        /// 处理颜色button改变事件
        /// </summary>
        /// <param name="btn">MosaicColorAndOpacityButton</param>
        /// <param name="brushKey">brushKey</param>
        private void BackgroundColorBtn_BrushKeyChangedEvent(MosaicColorAndOpacityButton btn, string brushKey)
        {
            // The button's Tag picks the line config whose brush key is replaced. Buttons whose
            // Tag does not parse change nothing.
            if (_currentGraph != null && int.TryParse(btn.Tag.ToString(), out int lineIndex))
            {
                _currentGraph.GetLineConfig(lineIndex).Brushkey = brushKey;
                _currentGraph.ChartFunction.RefreshDrawing();
            }
        }

        /// <summary>
        /// 透明度改变委托
        /// </summary>
        /// <param name="btn">MosaicColorAndOpacityButton</param>
        /// <param name="opacity">透明度</param>
        private void BackgroundColorBtn_OpacityChangedEvent(MosaicColorAndOpacityButton btn, double opacity)
        {
            if (_currentGraph != null && int.TryParse(btn.Tag.ToString(), out int lineIndex))
            {
                // Only this one line's opacity changes; the shared line opacity is set separately
                // by LineColorAndOpacityBtn_OpacityChangedEvent.
                _currentGraph.GetLineConfig(lineIndex).Opacity = opacity;
                _currentGraph.ChartFunction.RefreshDrawing();
            }
        }

        #endregion UI changed

        /// <summary>
        /// 当前使用的画线类
        /// </summary>
        /// <param name="graphic">当前使用的画线类</param>
        public void SetProperties(GraphicsBase graphic)
        {
            // Clearing the field first means that change events raised while the controls are
            // filled below find it null. They then leave both the previous and the new graphic
            // untouched.
            _currentGraph = null;
            // These four graphic types hide the dash line type selector; every other type shows
            // it.
            if(graphic is GraphicsGoldenSectionLine || graphic is GraphicsSpeedResistance ||
                graphic is GraphicsTargetMeasureLine || graphic is GraphicsAndrewPichForkLine)
            {
                LineTypeCtl.Visibility = Visibility.Collapsed;
            }
            else
            {
                LineTypeCtl.Visibility = Visibility.Visible;
            }
            // The rows below read configs[0] to configs[9]. A graphic with fewer than ten line
            // configs is therefore first reset through
            // GraphicsMultiScaleLinesBase.ResetDefaultValue.
            if (graphic.LineConfigs.Count < 10)
            {
                (graphic as GraphicsMultiScaleLinesBase).ResetDefaultValue();
            }
            // Sorting by Index makes row n show the config at sorted position n-1, whatever order
            // the list has. Handlers reach configs through GetLineConfig and the control's Tag
            // instead.
            List<LinePropertyConfig> configs  = graphic.LineConfigs.OrderBy(x => x.Index).ToList();
            // Scales are shown with three decimals. For example, 0.618 becomes "0.618" and 1
            // becomes "1.000".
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
            // For a wave ruler the per-line color buttons are hidden, and their brush and opacity
            // are not loaded. The buttons therefore keep whatever values they showed for the
            // previous graphic.
            if (graphic is GraphicsWaveRuler)
            {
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
            }
            else
            {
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
                // The brush keys and opacities of each line are copied into the color buttons only
                // for graphic types that show them.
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
            }
            // Check boxes are filled for every graphic type, including the wave ruler, in the same
            // sorted order as the scales.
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

            // The shared values go through the property setters, so each one updates both the
            // backing field and its child control.
            BrushKey = graphic.LineBrushKey;
            BrushOpacity = graphic.LineOpacity;
            // Casting to int drops any fraction, so a thickness of 1.5 is shown as 1.
            LineThickness = (int)graphic.LineThickness;    
            DashLineType = graphic.DashLineType;
            // Stored last so that the handlers start writing to this graphic only after every
            // control shows its values.
            _currentGraph = graphic;
        }
    }
}
