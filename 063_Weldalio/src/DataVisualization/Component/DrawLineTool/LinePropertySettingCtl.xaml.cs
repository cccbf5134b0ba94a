/*
 * Property panel for a line graphic that covers only line colour, opacity, thickness and dash
 * type. SetProperties loads a graphic's values into the child controls and then makes it the edit
 * target. Each child control's change event writes back to that graphic, redraws through
 * ChartFunction, and reports the edit with BratenorControl.SendActionInPage. While no target is
 * set, every handler does nothing.
 */
using Weldalio.CompositeControl;
using Weldalio.DataVisualization.Component.DrawLineTool.Graph;
using Weldalio.Sdk;
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.DataVisualization.Component.DrawLineTool
{
    /// <summary>
    /// LinePropertySettingCtl.xaml 的交互逻辑
    /// </summary>
    public partial class LinePropertySettingCtl : UserControl
    {
        /// <summary>
        /// Edit target for the handlers. It is null until SetProperties completes and during each
        /// reload.
        /// </summary>
        private GraphicsBase _currentLineGraphic;

        private string _brushKey;
        private double _opacity;
        private int _lineThickness;
        private int _dashLineType;

        /// <summary>
        /// As with the other properties, the setter stores the value and shows it in the child
        /// control. User edits do not flow back into these fields.
        /// </summary>
        public string BrushKey
        {
            set
            {
                _brushKey = value;
                this.LineColorAndOpacityBtn.BrushKey = value;
            }

            get
            {
                return _brushKey;
            }
        }

        public double BrushOpacity
        {
            set
            {
                this._opacity = value;
                this.LineColorAndOpacityBtn.BrushOpacity = value;
            }

            get
            {
                return this._opacity;
            }
        }

        public int LineThickness
        {
            set
            {
                this._lineThickness = value;
                this.LineThicknessCtl.LineThickness = value;
            }

            get
            {
                return _lineThickness;
            }
        }

        public int DashLineType
        {
            set
            {
                this._dashLineType = value;
                this.LineTypeCtl.LineType = value;
            }

            get
            {
                return _dashLineType;
            }
        }

        /// <summary>
        /// Child change events can only be subscribed after InitializeComponent has created the
        /// controls.
        /// </summary>
        public LinePropertySettingCtl()
        {
            InitializeComponent();
            this.LineColorAndOpacityBtn.BrushKeyChangedEvent += LineColorAndOpacityBtn_BrushKeyChangedEvent;
            this.LineColorAndOpacityBtn.OpacityChangedEvent += LineColorAndOpacityBtn_OpacityChangedEvent;
            this.LineThicknessCtl.LineThicknessChangedEvent += LineThicknessCtl_LineThicknessChangedEvent;
            this.LineTypeCtl.LineTypeChangedEvent += LineTypeCtl_LineTypeChangedEvent;
        }

        /// <summary>
        /// Applies the colour key to the target, redraws its chart, then reports the edit with a
        /// fixed code and a tool/property/action label. The next three handlers follow the same
        /// steps for opacity, dash type and thickness.
        /// </summary>
        private void LineColorAndOpacityBtn_BrushKeyChangedEvent(ColorAndOpacityButton arg1, string brushKey)
        {
            if (this._currentLineGraphic != null)
            {
                this._currentLineGraphic.LineBrushKey = brushKey;
                this._currentLineGraphic.ChartFunction.RefreshDrawing();

                BratenorControl.SendActionInPage(28673, Weldalio.Bratenor.BratenorKeyInput.NoneKey, Weldalio.Bratenor.BratenorMouseInput.LeftButtonDown,
                    new string[] { "画线", "线条颜色", "修改" });
            }
        }

        private void LineColorAndOpacityBtn_OpacityChangedEvent(ColorAndOpacityButton arg1, double opacity)
        {
            if (this._currentLineGraphic != null)
            {
                this._currentLineGraphic.LineOpacity = opacity;
                this._currentLineGraphic.ChartFunction.RefreshDrawing();

                BratenorControl.SendActionInPage(28673, Weldalio.Bratenor.BratenorKeyInput.NoneKey, Weldalio.Bratenor.BratenorMouseInput.LeftButtonDown,
                    new string[] { "画线", "线条透明度", "修改" });
            }
        }

        private void LineTypeCtl_LineTypeChangedEvent(LineTypeSelectButton arg1, int lineType)
        {
            if (this._currentLineGraphic != null)
            {
                this._currentLineGraphic.DashLineType = lineType;
                this._currentLineGraphic.ChartFunction.RefreshDrawing();

                BratenorControl.SendActionInPage(28673, Weldalio.Bratenor.BratenorKeyInput.NoneKey, Weldalio.Bratenor.BratenorMouseInput.LeftButtonDown,
                    new string[] { "画线", "虚线类型", "修改" });
            }
        }

        private void LineThicknessCtl_LineThicknessChangedEvent(LineThicknessSelectButton arg1, int lineThickness)
        {
            if (this._currentLineGraphic != null)
            {
                this._currentLineGraphic.LineThickness = lineThickness;
                this._currentLineGraphic.ChartFunction.RefreshDrawing();

                BratenorControl.SendActionInPage(28673, Weldalio.Bratenor.BratenorKeyInput.NoneKey, Weldalio.Bratenor.BratenorMouseInput.LeftButtonDown,
                    new string[] { "画线", "线条粗细", "修改" });
            }
        }

        /// <summary>
        /// The graphic must not be null, since its properties are read before it is stored.
        /// </summary>
        public void SetProperties(GraphicsBase graphic)
        {
            // With the target cleared, any change event raised while loading the values below
            // finds no target and does not write back or report.
            this._currentLineGraphic = null;

            this.BrushKey = graphic.LineBrushKey;
            this.BrushOpacity = graphic.LineOpacity;
            // The int cast truncates a fractional thickness, for example 3.9 becomes 3.
            this.LineThickness = (int)graphic.LineThickness;
            this.DashLineType = graphic.DashLineType;

            // From here on, user changes in the child controls are applied to this graphic.
            this._currentLineGraphic = graphic;
        }
    }
}
