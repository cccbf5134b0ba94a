/*
 * Edits the line colour, opacity, thickness and dash type of one chart graphic. SetProperties
 * loads a graphic's values into the four child selector controls and then binds that graphic.
 * After that, each selector's change event writes the new value to the bound graphic and redraws
 * its chart. Until SetProperties has been called, selector changes alter nothing.
 */
using System;

namespace Weldalio.DataVisualization.Component.UniversalComponent.DrawLineTool
{
    /// <summary>
    /// LinePropertySettingCtl.xaml 的交互逻辑
    /// </summary>
    public partial class LinePropertySettingCtl
    {
        /// <summary>
        /// The graphic being edited; while it is null, the selector event handlers do nothing.
        /// </summary>
        GraphicsBase _currentGraph;
        string _brushKey;
        double _opacity;
        int _lineThickness;
        int _dashLineType;
        /// <summary>
        /// Each of these four properties caches the value and mirrors it into its child control.
        /// The getters return the cached value, which the change handlers below never update, so it
        /// can differ from what the user later picks.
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
        public double BrushOpacity
        {
            get { return _opacity; }
            set
            {
                _opacity = value;
                LineColorAndOpacityBtn.BrushOpacity = value;
            }
        }
        public int LineThickness
        {
            get { return _lineThickness; }
            set
            {
                _lineThickness = value;
                LineThicknessCtl.LineThickness = value;
            }
        }
        public int DashLineType
        {
            get { return _dashLineType; }
            set
            {
                _dashLineType = value;
                LineTypeCtl.LineType = value;
            }
        }
        #region 初始化

        public LinePropertySettingCtl()
        {
            InitializeComponent();
            // Each selector's change event is routed to a handler that pushes the value to the
            // bound graphic.
            LineColorAndOpacityBtn.BrushKeyChangedEvent += new Action<Weldalio.UI.Controls.ColorAndOpacityButton, string>(LineColorAndOpacityBtn_BrushKeyChangedEvent);
            LineColorAndOpacityBtn.OpacityChangedEvent += new Action<Weldalio.UI.Controls.ColorAndOpacityButton, double>(LineColorAndOpacityBtn_OpacityChangedEvent);
            LineThicknessCtl.LineThicknessChangedEvent += new Action<Weldalio.UI.Controls.LineThicknessSelectButton, int>(LineThicknessCtl_LineThicknessChangedEvent);
            LineTypeCtl.LineTypeChangedEvent += new Action<Weldalio.UI.Controls.LineTypeSelectButton, int>(LineTypeCtl_LineTypeChangedEvent);
        }

        #endregion

        #region 事件
        private void LineColorAndOpacityBtn_BrushKeyChangedEvent(Weldalio.UI.Controls.ColorAndOpacityButton arg1, string brushKey)
        {
            // Setting the property alone does not repaint, so RefreshDrawing follows every change;
            // the other three handlers work the same way.
            if (_currentGraph != null)
            {
                _currentGraph.LineBrushKey = brushKey;
                _currentGraph.ChartFunction.RefreshDrawing();
            }

        }

        private void LineColorAndOpacityBtn_OpacityChangedEvent(Weldalio.UI.Controls.ColorAndOpacityButton arg1, double opacity)
        {
            if (_currentGraph != null)
            {
                _currentGraph.LineOpacity = opacity;
                _currentGraph.ChartFunction.RefreshDrawing();
            }
        }

        private void LineTypeCtl_LineTypeChangedEvent(Weldalio.UI.Controls.LineTypeSelectButton arg1, int lineType)
        {
            if (_currentGraph != null)
            {
                _currentGraph.DashLineType = lineType;
                _currentGraph.ChartFunction.RefreshDrawing();
            }
        }

        private void LineThicknessCtl_LineThicknessChangedEvent(Weldalio.UI.Controls.LineThicknessSelectButton arg1, int lineThickness)
        {
            if (_currentGraph != null)
            {
                _currentGraph.LineThickness = lineThickness;
                _currentGraph.ChartFunction.RefreshDrawing();
            }
        }

        #endregion

        #region 方法

        public void SetProperties(GraphicsBase graphic)
        {
            // Unbinding first means that if assigning the child controls raises their change
            // events, the handlers skip writing the same values back and redrawing.
            _currentGraph = null;
            BrushKey = graphic.LineBrushKey;
            BrushOpacity = graphic.LineOpacity;
            // If the graphic's thickness has a fraction, the cast truncates it toward zero, e.g.
            // 2.7 becomes 2.
            LineThickness = (int)graphic.LineThickness;
            DashLineType = graphic.DashLineType;
            // Binding happens last, so only later user changes reach this graphic.
            _currentGraph = graphic;
        }

        #endregion
    }
}
