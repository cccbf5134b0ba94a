/*
 * Edits the line colour, opacity, thickness and dash type of one chart graphic through four child
 * controls. SetProperties loads a GraphicsBase's values into the children and then attaches it.
 * After that, each change event from a child writes that one value to the graphic and asks its
 * ChartFunction to redraw. Until SetProperties has run, child events change nothing.
 */
using Weldalio.UI.Controls;
using Weldalio.DrawLineLib.Graphics;

namespace Weldalio.DrawLineLib
{
    public partial class LinePropertySettingCtl
    {
        #region Fields
        /// <summary>
        /// Null until SetProperties finishes; every handler checks it, so edits made with no
        /// graphic attached are dropped.
        /// </summary>
        GraphicsBase _currentGraph;
        private string _brushKey;
        private double _opacity;
        private int _lineThickness;
        private int _dashLineType;
        #endregion

        #region Constructs
        public LinePropertySettingCtl()
        {
            InitializeComponent();

            this.LineColorAndOpacityBtn.BrushKeyChangedEvent += new System.Action<ColorAndOpacityButton, string>(LineColorAndOpacityBtn_BrushKeyChangedEvent);
            this.LineColorAndOpacityBtn.OpacityChangedEvent += new System.Action<ColorAndOpacityButton, double>(LineColorAndOpacityBtn_OpacityChangedEvent);
            this.LineThicknessCtl.LineThicknessChangedEvent += new System.Action<LineThicknessSelectButton, int>(LineThicknessCtl_LineThicknessChangedEvent);
            this.LineTypeCtl.LineTypeChangedEvent += new System.Action<LineTypeSelectButton, int>(LineTypeCtl_LineTypeChangedEvent);
        }

        /// <summary>
        /// Each handler applies a single value and redraws at once, so the chart shows every pick
        /// without a separate apply step.
        /// </summary>
        private void LineColorAndOpacityBtn_BrushKeyChangedEvent(ColorAndOpacityButton arg1, string brushKey)
        {
            if (_currentGraph != null)
            {
                _currentGraph.LineBrushKey = brushKey;
                _currentGraph.ChartFunction.RefreshDrawing();
            }
        }
        private void LineColorAndOpacityBtn_OpacityChangedEvent(ColorAndOpacityButton arg1, double opacity)
        {
            if (_currentGraph != null)
            {
                _currentGraph.LineOpacity = opacity;
                _currentGraph.ChartFunction.RefreshDrawing();
            }
        }

        private void LineTypeCtl_LineTypeChangedEvent(LineTypeSelectButton arg1, int lineType)
        {
            if (_currentGraph != null)
            {
                _currentGraph.DashLineType = lineType;
                _currentGraph.ChartFunction.RefreshDrawing();
            }
        }

        private void LineThicknessCtl_LineThicknessChangedEvent(LineThicknessSelectButton arg1, int lineThickness)
        {
            if (_currentGraph != null)
            {
                _currentGraph.LineThickness = lineThickness;
                _currentGraph.ChartFunction.RefreshDrawing();
            }

        }
        #endregion

        #region Public Methods
        /// <summary>
        /// These properties keep their own copy and push it into the child control. The handlers
        /// above never update the copies, so a getter returns the last value set here, not a later
        /// pick made in the child.
        /// </summary>
        public string BrushKey
        {
            get { return _brushKey; }
            set 
            { 
                _brushKey = value;
                this.LineColorAndOpacityBtn.BrushKey = value;
            }
        }
        public double BrushOpacity
        {
            get { return _opacity; }
            set 
            { 
                _opacity = value;
                this.LineColorAndOpacityBtn.BrushOpacity = value;
            }
        }
        public int LineThickness
        {
            get { return _lineThickness; }
            set 
            { 
                _lineThickness = value;
                this.LineThicknessCtl.LineThickness = value;
            }
        }
        public int DashLineType
        {
            get { return _dashLineType; }
            set 
            { 
                _dashLineType = value;
                this.LineTypeCtl.LineType = value;
            }
        }

        /// <summary>
        /// _currentGraph is cleared first so that, if the child setters raise change events, the
        /// handlers find no graphic and nothing is written back or redrawn while the values are
        /// loaded.
        /// </summary>
        public void SetProperties(GraphicsBase graphic)
        {
            _currentGraph = null;
            this.BrushKey = graphic.LineBrushKey;
            this.BrushOpacity = graphic.LineOpacity;
            // The cast truncates toward zero, so a thickness of 1.5 shows as 1.
            this.LineThickness = (int)graphic.LineThickness;
            this.DashLineType = graphic.DashLineType;

            // Attaching only after all four values are loaded makes the next child event the first
            // one that changes this graphic.
            _currentGraph = graphic;
        }
        #endregion
    }
}
