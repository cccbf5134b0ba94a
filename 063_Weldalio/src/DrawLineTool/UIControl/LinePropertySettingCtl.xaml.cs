/*
 * Edits the colour, opacity, thickness and dash type of a single GraphicsBase line, with no
 * background options. SetProperties loads a graphic's values into the child selectors while the
 * current graphic is null, then makes it current. Afterwards, each selector's change event writes
 * its value to that graphic, redraws through ChartFunction.RefreshDrawing and reports the edit via
 * BratenorControl.SendActionInPage.
 */
using System.Windows;
using System.Windows.Controls;
using Weldalio.Bratenor;
using Weldalio.DrawLineTool.Graphics;
using Jalsavan.Sdk;

namespace Weldalio.DrawLineTool.UIControl
{
    /// <summary>
    /// LinePropertySettingCtl.xaml 的交互逻辑
    /// </summary>
    public partial class LinePropertySettingCtl : UserControl
    {
        #region 属性
        /// <summary>
        /// Null until SetProperties finishes; every handler returns early while it is null, so
        /// nothing is edited or reported before a graphic is loaded or during loading.
        /// </summary>
        private GraphicsBase _currentLineGraphic = null;

        /// <summary>
        /// Holds the values of the public properties; user edits go straight to the graphic without
        /// updating these fields, so the two can drift apart.
        /// </summary>
        private string _brushKey;
        private double _opacity;
        private int _lineThickness;
        private int _dashLineType;
        /// <summary>
        /// 线条颜色
        /// </summary>
        public string BrushKey
        {
            get
            {
                return _brushKey;
            }
            set
            {
                _brushKey = value;
                // Forwarding keeps the child button showing the same colour as the cached value.
                LineColorAndOpacityBtn.BrushKey = value;
            }
        }

        /// <summary>
        /// 线条透明度
        /// </summary>
        public double BrushOpacity
        {
            get
            {
                return _opacity;
            }
            set
            {
                _opacity = value;
                LineColorAndOpacityBtn.BrushOpacity = value;
            }
        }

        /// <summary>
        /// 线条粗细
        /// </summary>
        public int LineThickness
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

        /// <summary>
        /// 虚实类型
        /// </summary>
        public int DashLineType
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
        #endregion

        /// <summary>
        /// Subscribes to the change events of the three child controls; the handlers act on
        /// whichever graphic is current when an event fires.
        /// </summary>
        public LinePropertySettingCtl()
        {
            InitializeComponent();

            LineColorAndOpacityBtn.BrushKeyChangedEvent += LineColorAndOpacityBtn_BrushKeyChangedEvent;
            LineColorAndOpacityBtn.OpacityChangedEvent += LineColorAndOpacityBtn_OpacityChangedEvent;
            LineThicknessCtl.LineThicknessChangedEvent += LineThicknessCtl_LineThicknessChangedEvent;
            LineTypeCtl.LineTypeChangedEvent += LineTypeCtl_LineTypeChangedEvent;
        }
        /// <summary>
        /// Order matters: the graphic is updated before RefreshDrawing so the redraw shows the new
        /// colour, and the report is sent only after both.
        /// </summary>
        private void LineColorAndOpacityBtn_BrushKeyChangedEvent(CompositeControl.ColorAndOpacityButton arg1, string brushKey)
        {
            if (_currentLineGraphic == null)
            {
                return;
            }
            _currentLineGraphic.LineBrushKey = brushKey;
            _currentLineGraphic.ChartFunction.RefreshDrawing();
            // Reports with page 1, no key, left button down and a label array whose second entry
            // names the changed property; every handler uses the same call shape.
            BratenorControl.SendActionInPage(1, Weldalio.Bratenor.BratenorKeyInput.NoneKey, Weldalio.Bratenor.BratenorMouseInput.LeftButtonDown,
                new[] { "画线", "线条颜色", "修改" });
        }
        private void LineColorAndOpacityBtn_OpacityChangedEvent(CompositeControl.ColorAndOpacityButton arg1, double opacity)
        {
            if (_currentLineGraphic == null)
            {
                return;
            }
            _currentLineGraphic.LineOpacity = opacity;
            _currentLineGraphic.ChartFunction.RefreshDrawing();
            BratenorControl.SendActionInPage(1, Weldalio.Bratenor.BratenorKeyInput.NoneKey, Weldalio.Bratenor.BratenorMouseInput.LeftButtonDown,
                new[] { "画线", "线条透明度", "修改" });
        }

        private void LineTypeCtl_LineTypeChangedEvent(CompositeControl.LineTypeSelectButton arg1, int lineType)
        {
            if (_currentLineGraphic == null)
            {
                return;
            }
            _currentLineGraphic.DashLineType = lineType;
            _currentLineGraphic.ChartFunction.RefreshDrawing();
            BratenorControl.SendActionInPage(1, Weldalio.Bratenor.BratenorKeyInput.NoneKey, Weldalio.Bratenor.BratenorMouseInput.LeftButtonDown,
                new[] { "画线", "虚线类型", "修改" });
        }

        /// <summary>
        /// The int from the selector is assigned directly to the graphic's LineThickness.
        /// </summary>
        private void LineThicknessCtl_LineThicknessChangedEvent(CompositeControl.LineThicknessSelectButton arg1, int lineThickness)
        {
            if (_currentLineGraphic == null)
            {
                return;
            }
            _currentLineGraphic.LineThickness = lineThickness;
            _currentLineGraphic.ChartFunction.RefreshDrawing();
            BratenorControl.SendActionInPage(1, Weldalio.Bratenor.BratenorKeyInput.NoneKey, Weldalio.Bratenor.BratenorMouseInput.LeftButtonDown,
                new[] { "画线", "线条粗细", "修改" });
        }


        /// <summary>
        /// 设置图形为当前操作图形
        /// </summary>
        /// <param name="graphic"></param>
        public void SetProperties(GraphicsBase graphic)
        {
            // graphic must not be null, since its properties are read at once. Clearing the
            // current graphic first keeps change events raised by the assignments below from
            // writing the loaded values back or reporting them.
            _currentLineGraphic = null;
            this.BrushKey = graphic.LineBrushKey;
            this.BrushOpacity = graphic.LineOpacity;
            // If LineThickness holds a fraction, the cast drops it only for the selector, e.g. 2.7
            // shows as 2.
            this.LineThickness = (int)graphic.LineThickness;
            this.DashLineType = graphic.DashLineType;
            // Set last, so the new graphic receives edits only once every selector shows its
            // values.
            _currentLineGraphic = graphic;
        }
    }
}
