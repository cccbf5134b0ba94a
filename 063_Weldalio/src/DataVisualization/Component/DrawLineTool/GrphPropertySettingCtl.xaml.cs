/*
 * Property panel for a drawn graphic that covers line colour, opacity, thickness, dash type and an
 * optional background with its own colour and opacity. SetProperties copies a graphic's values
 * into the child controls and then keeps that graphic as the edit target. Each child control's
 * change event writes the new value back to that graphic, redraws through its ChartFunction, and
 * reports the edit with BratenorControl.SendActionInPage. Until SetProperties has finished at
 * least once, no handler touches anything, because every handler first checks that the target is
 * not null.
 */
using Weldalio.CompositeControl;
using Weldalio.DataVisualization.Component.DrawLineTool.Graph;
using Weldalio.Sdk;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.DataVisualization.Component.DrawLineTool
{
    /// <summary>
    /// GrphPropertySettingCtl.xaml 的交互逻辑
    /// </summary>
    public partial class GrphPropertySettingCtl : UserControl
    {
        /// <summary>
        /// The graphic being edited. It stays null while SetProperties is loading values, so
        /// handlers fired during loading do nothing.
        /// </summary>
        private GraphicsBase _currentGraph;
        /// <summary>
        /// These backing fields hold only the values last set through the public properties. The
        /// change handlers write to the graphic, not here, so after a user edit the getters still
        /// return the loaded value.
        /// </summary>
        private String _graphicBrushKey;
        private double _graphicOpacity;
        private int _graphicLineThickness;
        private int _graphicDashLineType;

        private bool _graphicBackgroundVisible;
        private String _graphicBackgroundBrushKey;
        private double _graphicBackgroundOpacity;

        /// <summary>
        /// Each public setter updates its backing field and pushes the same value into the matching
        /// child control, so the panel shows it.
        /// </summary>
        public String GraphicBrushKey
        {
            set
            {
                _graphicBrushKey = value;
                this.LineColorAndOpacityBtn.BrushKey = value;
            }

            get
            {
                return _graphicBrushKey;
            }
        }

        public double GraphicOpacity
        {
            set
            {
                _graphicOpacity = value;
                this.LineColorAndOpacityBtn.BrushOpacity = value;
            }

            get
            {
                return _graphicOpacity;
            }
        }

        public int GraphicLineThickness
        {
            set
            {
                this._graphicLineThickness = value;
                this.LineThicknessCtl.LineThickness = value;
            }

            get
            {
                return _graphicLineThickness;
            }
        }

        public int GraphicsDashLineType
        {
            set
            {
                this._graphicDashLineType = value;
                this.LineTypeCtl.LineType = value;
            }

            get
            {
                return _graphicDashLineType;
            }
        }

        public bool GraphicBackgroundVisible
        {
            set
            {
                this._graphicBackgroundVisible = value;
                this.BackGroundCb.IsChecked = value;
            }

            get
            {
                return _graphicBackgroundVisible;
            }
        }

        public String GraphicBackgroundBurshKey
        {
            set
            {
                this._graphicBackgroundBrushKey = value;
                this.MosaicBtn.BrushKey = value;
            }

            get
            {
                return _graphicBackgroundBrushKey;
            }
        }

        public double GraphicBackgroundOpacity
        {
            set
            {
                this._graphicBackgroundOpacity = value;
                this.MosaicBtn.ColorOpacity = value;
            }

            get
            {
                return _graphicBackgroundOpacity;
            }
        }

        /// <summary>
        /// The XAML creates the child controls, so the handlers can be wired only after
        /// InitializeComponent. The background checkbox is not wired here.
        /// </summary>
        public GrphPropertySettingCtl()
        {
            InitializeComponent();
            this.LineColorAndOpacityBtn.BrushKeyChangedEvent += LineColorAndOpacityBtn_BrushKeyChangedEvent;
            this.LineColorAndOpacityBtn.OpacityChangedEvent += LineColorAndOpacityBtn_OpacityChangedEvent;
            this.LineThicknessCtl.LineThicknessChangedEvent += LineThicknessCtl_LineThicknessChangedEvent;
            this.LineTypeCtl.LineTypeChangedEvent += LineTypeCtl_LineTypeChangedEvent;
            this.MosaicBtn.BrushKeyChangedEvent += MosaicBtn_BrushKeyChangedEvent;
            this.MosaicBtn.OpacityChangedEvent += MosaicBtn_OpacityChangedEvent;
        }

        /// <summary>
        /// The pattern is to apply the new colour key to the target graphic, redraw its chart so
        /// the change is visible at once, then report the edit. It is skipped entirely when there
        /// is no target yet.
        /// </summary>
        private void LineColorAndOpacityBtn_BrushKeyChangedEvent(ColorAndOpacityButton arg1, string brushKey)
        {
            if (this._currentGraph != null)
            {
                this._currentGraph.LineBrushKey = brushKey;
                this._currentGraph.ChartFunction.RefreshDrawing();

                // Reports the edit with a fixed code, no key, a left-button-down mouse input, and
                // a three-part label naming the tool, the property and the action. The other
                // handlers differ only in the label.
                BratenorControl.SendActionInPage(28673, Weldalio.Bratenor.BratenorKeyInput.NoneKey, Weldalio.Bratenor.BratenorMouseInput.LeftButtonDown,
                    new string[] { "画线", "线条颜色", "修改" });
            }
        }

        /// <summary>
        /// Same flow as the colour handler, applied to the line opacity.
        /// </summary>
        private void LineColorAndOpacityBtn_OpacityChangedEvent(ColorAndOpacityButton arg1, double opacity)
        {
            if (this._currentGraph != null)
            {
                this._currentGraph.LineOpacity = opacity;
                this._currentGraph.ChartFunction.RefreshDrawing();

                BratenorControl.SendActionInPage(28673, Weldalio.Bratenor.BratenorKeyInput.NoneKey, Weldalio.Bratenor.BratenorMouseInput.LeftButtonDown,
                    new string[] { "画线", "线条透明度", "修改" });
            }
        }

        /// <summary>
        /// Same flow, applied to the dash type index chosen in LineTypeCtl.
        /// </summary>
        private void LineTypeCtl_LineTypeChangedEvent(LineTypeSelectButton arg1, int lineType)
        {
            if (this._currentGraph != null)
            {
                this._currentGraph.DashLineType = lineType;
                this._currentGraph.ChartFunction.RefreshDrawing();

                BratenorControl.SendActionInPage(28673, Weldalio.Bratenor.BratenorKeyInput.NoneKey, Weldalio.Bratenor.BratenorMouseInput.LeftButtonDown,
                    new string[] { "画线", "虚线类型", "修改" });
            }
        }

        /// <summary>
        /// Same flow, applied to the line thickness chosen in LineThicknessCtl.
        /// </summary>
        private void LineThicknessCtl_LineThicknessChangedEvent(LineThicknessSelectButton arg1, int lineThickness)
        {
            if (this._currentGraph != null)
            {
                this._currentGraph.LineThickness = lineThickness;
                this._currentGraph.ChartFunction.RefreshDrawing();

                BratenorControl.SendActionInPage(28673, Weldalio.Bratenor.BratenorKeyInput.NoneKey, Weldalio.Bratenor.BratenorMouseInput.LeftButtonDown,
                    new string[] { "画线", "线条粗细", "修改" });
            }
        }

        /// <summary>
        /// Same flow for the background colour key from MosaicBtn. It runs whether or not the
        /// background is currently visible.
        /// </summary>
        private void MosaicBtn_BrushKeyChangedEvent(MosaicColorAndOpacityButton arg1, string brushKey)
        {
            if (this._currentGraph != null)
            {
                this._currentGraph.BackgroundBrushKey = brushKey;
                this._currentGraph.ChartFunction.RefreshDrawing();

                BratenorControl.SendActionInPage(28673, Weldalio.Bratenor.BratenorKeyInput.NoneKey, Weldalio.Bratenor.BratenorMouseInput.LeftButtonDown,
                    new string[] { "画线", "背景颜色", "修改" });
            }
        }

        /// <summary>
        /// Same flow for the background opacity from MosaicBtn.
        /// </summary>
        private void MosaicBtn_OpacityChangedEvent(MosaicColorAndOpacityButton arg1, double opacity)
        {
            if (this._currentGraph != null)
            {
                this._currentGraph.BackgroundOpacity = opacity;
                this._currentGraph.ChartFunction.RefreshDrawing();

                BratenorControl.SendActionInPage(28673, Weldalio.Bratenor.BratenorKeyInput.NoneKey, Weldalio.Bratenor.BratenorMouseInput.LeftButtonDown,
                    new string[] { "画线", "背景透明度", "修改" });
            }
        }

        /// <summary>
        /// The extra BackgroundVisible == false check means setting the checkbox to match a graphic
        /// that already shows its background neither redraws nor reports. For example, loading a
        /// graphic with a visible background sets IsChecked = true, and this handler exits.
        /// </summary>
        private void BackGroundCb_Checked(object sender, RoutedEventArgs e)
        {
            if (this._currentGraph != null && this._currentGraph.BackgroundVisible == false)
            {
                this._currentGraph.BackgroundVisible = true;
                this._currentGraph.ChartFunction.RefreshDrawing();

                BratenorControl.SendActionInPage(28673, Weldalio.Bratenor.BratenorKeyInput.NoneKey, Weldalio.Bratenor.BratenorMouseInput.LeftButtonDown,
                    new string[] { "画线", "图形背景", "勾选" });
            }
        }

        /// <summary>
        /// This mirrors the Checked handler, acting only when the graphic's background is currently
        /// visible.
        /// </summary>
        private void BackGroundCb_Unchecked(object sender, RoutedEventArgs e)
        {
            if (this._currentGraph != null && this._currentGraph.BackgroundVisible == true)
            {
                this._currentGraph.BackgroundVisible = false;
                this._currentGraph.ChartFunction.RefreshDrawing();

                BratenorControl.SendActionInPage(28673, Weldalio.Bratenor.BratenorKeyInput.NoneKey, Weldalio.Bratenor.BratenorMouseInput.LeftButtonDown,
                    new string[] { "画线", "图形背景", "取消勾选" });
            }
        }

        /// <summary>
        /// The caller must pass a non-null graphic, because its members are read before any check.
        /// </summary>
        public void SetProperties(GraphicsBase graphic)
        {
            // Clearing the target first means that if a child control raises its change event
            // while the values below are pushed into it, the handler finds no target and neither
            // writes back, redraws nor reports.
            this._currentGraph = null;
            this.GraphicBrushKey = graphic.LineBrushKey;
            this.GraphicOpacity = graphic.LineOpacity;
            // The cast to int drops any fractional part. For example, a thickness of 2.5 would be
            // shown as 2.
            this.GraphicLineThickness = (int)graphic.LineThickness;
            this.GraphicBackgroundVisible = graphic.BackgroundVisible;
            this.GraphicBackgroundBurshKey = graphic.BackgroundBrushKey;
            this.GraphicBackgroundOpacity = graphic.BackgroundOpacity;

            // The dash type selector is made visible before its value is set.
            this.LineTypeCtl.Visibility = Visibility.Visible;
            this.GraphicsDashLineType = graphic.DashLineType;

            // Only now do user changes in the child controls start editing this graphic.
            this._currentGraph = graphic;
        }
    }
}
