/*
 * Edits the line and background appearance of one GraphicsBase through child selector controls.
 * SetProperties copies the graphic's values into the child controls while the current graphic is
 * null, then stores the graphic. From then on, each change event from a child control writes the
 * new value onto that graphic, redraws it through its ChartFunction, and reports the edit through
 * BratenorControl.SendActionInPage with a three-part label. Until SetProperties has been called,
 * every change handler returns without doing anything.
 */
using Weldalio.Bratenor;
using System.Windows;
using System.Windows.Controls;
using Weldalio.DrawLineTool.Graphics;
using Jalsavan.Sdk;

namespace Weldalio.DrawLineTool.UIControl
{
    /// <summary>
    /// GrphPropertySettingCtl.xaml 的交互逻辑
    /// </summary>
    public partial class GrphPropertySettingCtl : UserControl
    {
        #region 属性方法
        /// <summary>
        /// Null before the first SetProperties call and while SetProperties pushes values into the
        /// child controls; each handler returns early on null, so values loaded from a graphic are
        /// not written back to it or reported as user edits.
        /// </summary>
        private GraphicsBase _currentGraph = null;
        /// <summary>
        /// These fields hold what was last assigned through the public properties; the change
        /// handlers update only the graphic and not these fields, so after a user edit they can
        /// differ from the graphic's actual values.
        /// </summary>
        private string _graphicBrushKey;
        private double _graphicOpacity;
        private int _graphicLineThickness;
        private int _graphicDashLineType;
        private bool _graphicBackgroundVisible;
        private string _graphicBackgroundBrushKey;
        private double _graphicBackgroundOpacity;
        /// <summary>
        /// 线条颜色
        /// </summary>
        public string GraphicBrushKey
        {
            get
            {
                return _graphicBrushKey;
            }
            set
            {
                _graphicBrushKey = value;
                // Forwarding to the child button keeps the on-screen selector in step with the
                // cached value.
                LineColorAndOpacityBtn.BrushKey = value;
            }
        }


        /// <summary>
        /// 线条透明度
        /// </summary>
        public double GraphicOpacity
        {
            get
            {
                return _graphicOpacity;
            }
            set
            {
                _graphicOpacity = value;
                LineColorAndOpacityBtn.BrushOpacity = value;
            }
        }

        /// <summary>
        /// 线条粗细
        /// </summary>
        public int GraphicLineThickness
        {
            get
            {
                return _graphicLineThickness;
            }
            set
            {
                _graphicLineThickness = value;
                LineThicknessCtl.LineThickness = value;
            }
        }

        /// <summary>
        /// 虚线类型
        /// </summary>
        public int GraphicsDashLineType
        {
            get
            {
                return _graphicDashLineType;
            }
            set
            {
                _graphicDashLineType = value;
                LineTypeCtl.LineType = value;
            }
        }

        /// <summary>
        /// 是否有背景色
        /// </summary>
        public bool GraphicBackgroundVisible
        {
            get
            {
                return _graphicBackgroundVisible;
            }
            set
            {
                _graphicBackgroundVisible = value;
                // In WPF, changing IsChecked raises the CheckBox's Checked or Unchecked event; the
                // background handlers below meet such calls with their null and same-state checks.
                BackGroundCb.IsChecked = value;
            }
        }

        /// <summary>
        /// 背景颜色
        /// </summary>
        public string GraphicBackgroundBurshKey
        {
            get
            {
                return _graphicBackgroundBrushKey;
            }
            set
            {
                _graphicBackgroundBrushKey = value;
                // Background colour and opacity share the mosaic button, whose opacity property is
                // ColorOpacity rather than BrushOpacity.
                MosaicBtn.BrushKey = value;
            }
        }
        /// <summary>
        /// 背景透明度
        /// </summary>
        public double GraphicBackgroundOpacity
        {
            get
            {
                return _graphicBackgroundOpacity;
            }
            set
            {
                _graphicBackgroundOpacity = value;
                MosaicBtn.ColorOpacity = value;
            }
        }
        #endregion

        /// <summary>
        /// Only the line and background events of the child buttons are subscribed here;
        /// BackGroundCb_Checked and BackGroundCb_Unchecked are not attached in this constructor.
        /// </summary>
        public GrphPropertySettingCtl()
        {
            InitializeComponent();

            LineColorAndOpacityBtn.BrushKeyChangedEvent += LineColorAndOpacityBtn_BrushKeyChangedEvent;
            LineColorAndOpacityBtn.OpacityChangedEvent += LineColorAndOpacityBtn_OpacityChangedEvent;
            LineThicknessCtl.LineThicknessChangedEvent += LineThicknessCtl_LineThicknessChangedEvent;
            LineTypeCtl.LineTypeChangedEvent += LineTypeCtl_LineTypeChangedEvent;

            MosaicBtn.BrushKeyChangedEvent += MosaicBtn_BrushKeyChangedEvent;
            MosaicBtn.OpacityChangedEvent += MosaicBtn_OpacityChangedEvent;
        }


        /// <summary>
        /// Each handler follows the same steps in order: assign the value to the graphic, call
        /// RefreshDrawing so the chart shows it, then send an action with page 1, no key, a
        /// left-button-down mouse input and a label array whose second entry names the edited
        /// property.
        /// </summary>
        private void LineColorAndOpacityBtn_BrushKeyChangedEvent(CompositeControl.ColorAndOpacityButton arg1, string brushKey)
        {
            if (_currentGraph == null)
            {
                return;
            }
            _currentGraph.LineBrushKey = brushKey;
            _currentGraph.ChartFunction.RefreshDrawing();
            BratenorControl.SendActionInPage(1, Weldalio.Bratenor.BratenorKeyInput.NoneKey, Weldalio.Bratenor.BratenorMouseInput.LeftButtonDown,
                new[] { "画线", "线条颜色","修改" });
        }
        private void LineColorAndOpacityBtn_OpacityChangedEvent(CompositeControl.ColorAndOpacityButton arg1, double opacity)
        {
            if (_currentGraph == null)
            {
                return;
            }
            _currentGraph.LineOpacity = opacity;
            _currentGraph.ChartFunction.RefreshDrawing();
            BratenorControl.SendActionInPage(1, Weldalio.Bratenor.BratenorKeyInput.NoneKey, Weldalio.Bratenor.BratenorMouseInput.LeftButtonDown,
                new[] { "画线", "线条透明度", "修改" });
        }

        private void LineTypeCtl_LineTypeChangedEvent(CompositeControl.LineTypeSelectButton arg1, int lineType)
        {
            if (_currentGraph == null)
            {
                return;
            }
            _currentGraph.DashLineType = lineType;
            _currentGraph.ChartFunction.RefreshDrawing();
            BratenorControl.SendActionInPage(1, Weldalio.Bratenor.BratenorKeyInput.NoneKey, Weldalio.Bratenor.BratenorMouseInput.LeftButtonDown,
                new[] { "画线", "虚线类型", "修改" });
        }

        private void LineThicknessCtl_LineThicknessChangedEvent(CompositeControl.LineThicknessSelectButton arg1, int lineThickness)
        {
            if (_currentGraph == null)
            {
                return;
            }
            _currentGraph.LineThickness = lineThickness;
            _currentGraph.ChartFunction.RefreshDrawing();
            BratenorControl.SendActionInPage(1, Weldalio.Bratenor.BratenorKeyInput.NoneKey, Weldalio.Bratenor.BratenorMouseInput.LeftButtonDown,
                new[] { "画线", "线条粗细", "修改" });
        }

        /// <summary>
        /// The colour is stored on the graphic whether or not its BackgroundVisible is set.
        /// </summary>
        private void MosaicBtn_BrushKeyChangedEvent(CompositeControl.MosaicColorAndOpacityButton arg1, string brushKey)
        {
            if (_currentGraph == null)
            {
                return;
            }
            _currentGraph.BackgroundBrushKey = brushKey;
            _currentGraph.ChartFunction.RefreshDrawing();
            BratenorControl.SendActionInPage(1, Weldalio.Bratenor.BratenorKeyInput.NoneKey, Weldalio.Bratenor.BratenorMouseInput.LeftButtonDown,
                new[] { "画线", "背景颜色", "修改" });
        }

        private void MosaicBtn_OpacityChangedEvent(CompositeControl.MosaicColorAndOpacityButton arg1, double opacity)
        {
            if (_currentGraph == null)
            {
                return;
            }
            _currentGraph.BackgroundOpacity = opacity;
            _currentGraph.ChartFunction.RefreshDrawing();
            BratenorControl.SendActionInPage(1, Weldalio.Bratenor.BratenorKeyInput.NoneKey, Weldalio.Bratenor.BratenorMouseInput.LeftButtonDown,
                new[] { "画线", "背景透明度", "修改" });
        }

        private void BackGroundCb_Checked(object sender, RoutedEventArgs e)
        {
            // The extra BackgroundVisible test skips the redraw and the report when the graphic
            // already has a background, so a checkbox state that already matches the graphic sends
            // nothing.
            if (_currentGraph == null || _currentGraph.BackgroundVisible == true)
            {
                return;
            }
            _currentGraph.BackgroundVisible = true;
            _currentGraph.ChartFunction.RefreshDrawing();
            BratenorControl.SendActionInPage(1, Weldalio.Bratenor.BratenorKeyInput.NoneKey, Weldalio.Bratenor.BratenorMouseInput.LeftButtonDown,
                new[] { "画线", "图形背景", "勾选" });
        }
        private void BackGroundCb_Unchecked(object sender, RoutedEventArgs e)
        {
            // Mirror of the checked case; only the last label differs, marking the unchecking.
            if (_currentGraph == null || _currentGraph.BackgroundVisible == false)
            {
                return;
            }
            _currentGraph.BackgroundVisible = false;
            _currentGraph.ChartFunction.RefreshDrawing();
            BratenorControl.SendActionInPage(1, Weldalio.Bratenor.BratenorKeyInput.NoneKey, Weldalio.Bratenor.BratenorMouseInput.LeftButtonDown,
                new[] { "画线", "图形背景", "取消勾选" });
        }


        /// <summary>
        /// 设置图形为当前操作图形
        /// </summary>
        /// <param name="graphic"></param>
        public void SetProperties(GraphicsBase graphic)
        {
            // graphic must not be null, since its properties are read at once. Clearing the
            // current graphic first makes any handler fired by the assignments below return early;
            // any previous graphic stops receiving edits from this point.
            _currentGraph = null;
            this.GraphicBrushKey = graphic.LineBrushKey;
            this.GraphicOpacity = graphic.LineOpacity;
            // If LineThickness holds a fractional value, the cast drops the fraction, so 2.7 shows
            // as 2 in the selector while the graphic keeps 2.7.
            this.GraphicLineThickness = (int)graphic.LineThickness;
            this.GraphicBackgroundVisible = graphic.BackgroundVisible;
            this.GraphicBackgroundBurshKey = graphic.BackgroundBrushKey;
            this.GraphicBackgroundOpacity = graphic.BackgroundOpacity;
            // The line type selector is made visible on every load, whatever its visibility was
            // before.
            LineTypeCtl.Visibility = Visibility.Visible;
            this.GraphicsDashLineType = graphic.DashLineType;

            // Assigned last, so only edits made after every selector shows the loaded values reach
            // the new graphic.
            _currentGraph = graphic;
        }
    }
}
