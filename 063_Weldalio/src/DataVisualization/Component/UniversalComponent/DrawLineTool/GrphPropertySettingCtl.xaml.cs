/*
 * Edits the line and background styling of one drawn graphic. SetProperties loads a graphic's
 * values into the child editors through the public properties, each of which stores the value and
 * pushes it to its editor. After that, change events from the editors write the new value back to
 * that graphic and call its ChartFunction.RefreshDrawing to redraw. Write-back starts only once
 * SetProperties has finished, because every handler does nothing while _currentGraph is null.
 */
using System.Windows;
using System.Windows.Controls;
using Weldalio.UI.Controls;

namespace Weldalio.DataVisualization.Component.UniversalComponent.DrawLineTool
{
    /// <summary>
    /// GrphPropertySettingCtl.xaml 的交互逻辑
    /// </summary>
    public partial class GrphPropertySettingCtl : UserControl
    {
        /// <summary>
        /// 当前图形
        /// </summary>
        private GraphicsBase _currentGraph;

        /// <summary>
        /// Each getter returns the value last assigned through its property. A later edit made in
        /// the child editor updates the graphic but not this field.
        /// </summary>
        private string _brushKey;
        public string BrushKey
        {
            get { return _brushKey; }
            set 
            {
                _brushKey = value;
                LineColorAndOpacityBtn.BrushKey = value;
            }
        }

        private double _opacity;
        public double BrushOpacity
        {
            get { return _opacity; }
            set 
            {
                _opacity = value;
                LineColorAndOpacityBtn.BrushOpacity = value;
            }
        }

        private int _lineThickness;
        public int LineThickness
        {
            get { return _lineThickness; }
            set 
            {
                _lineThickness = value;
                LineThicknessCtl.LineThickness = value;
            }
        }

        private int _dashLineType;
        public int DashLineType
        {
            get { return _dashLineType; }
            set 
            {
                _dashLineType = value;
                LineTypeCtl.LineType = value;
            }
        }

        private bool _backgroundVisible;
        public bool BackgroundVisible
        {
            get { return _backgroundVisible; }
            set 
            {
                _backgroundVisible = value;
                // Setting IsChecked raises the checkbox's Checked or Unchecked event when the
                // value changes. The handlers below ignore it while _currentGraph is null.
                BackGroundCb.IsChecked = value;
            }
        }

        private string _backgroundBrushKey;
        public string BackgroundBurshKey
        {
            get { return _backgroundBrushKey; }
            set 
            {
                _backgroundBrushKey = value;
                MosaicBtn.BrushKey = value;
            }
        }

        private double _backgroundOpacity;
        public double BackgroundOpacity
        {
            get { return _backgroundOpacity; }
            set 
            {
                _backgroundOpacity = value;
                MosaicBtn.ColorOpacity = value;
            }
        }
        

        public GrphPropertySettingCtl()
        {
            this.InitializeComponent();

            // These handlers are subscribed once, in the constructor. They route every editor
            // change to whichever graphic is current at the moment the event fires.
            LineColorAndOpacityBtn.BrushKeyChangedEvent += LineColorAndOpacityBtn_BrushKeyChangedEvent;
            LineColorAndOpacityBtn.OpacityChangedEvent += LineColorAndOpacityBtn_OpacityChangedEvent;
            LineThicknessCtl.LineThicknessChangedEvent += LineThicknessCtl_LineThicknessChangedEvent;
            LineTypeCtl.LineTypeChangedEvent += LineTypeCtl_LineTypeChangedEvent;

            MosaicBtn.BrushKeyChangedEvent += MosaicBtn_BrushKeyChangedEvent;
            MosaicBtn.OpacityChangedEvent += MosaicBtn_OpacityChangedEvent;
        }

        private void LineColorAndOpacityBtn_BrushKeyChangedEvent(ColorAndOpacityButton arg1, string brushKey)
        {
            // Null means no graphic is loaded or one is still being loaded, so the change is
            // ignored and no redraw happens.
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

        private void MosaicBtn_BrushKeyChangedEvent(MosaicColorAndOpacityButton arg1, string brushKey)
        {
            if (_currentGraph != null)
            {
                _currentGraph.BackgroundBrushKey = brushKey;
                _currentGraph.ChartFunction.RefreshDrawing();
            }
        }

        private void MosaicBtn_OpacityChangedEvent(MosaicColorAndOpacityButton arg1, double opacity)
        {
            if (_currentGraph != null)
            {
                _currentGraph.BackgroundOpacity = opacity;
                _currentGraph.ChartFunction.RefreshDrawing();
            }
        }

        /// <summary>
        /// The checkbox handlers compare against the graphic's current flag and redraw only on a
        /// real change. Setting the box to the value already stored causes no redraw.
        /// </summary>
        private void BackGroundCb_Checked(object sender, RoutedEventArgs e)
        {
            if (_currentGraph != null)
            {
                if(!_currentGraph.BackgroundVisible)
                {
                    _currentGraph.BackgroundVisible = true;
                    _currentGraph.ChartFunction.RefreshDrawing();
                }
            }
        }

        private void BackGroundCb_Unchecked(object sender, RoutedEventArgs e)
        {
            if (_currentGraph != null)
            {
                if (_currentGraph.BackgroundVisible)
                {
                    _currentGraph.BackgroundVisible = false;
                    _currentGraph.ChartFunction.RefreshDrawing();
                }
            }
        }

        /// <summary>
        /// graphic must be non-null. Clearing _currentGraph first means any change events raised
        /// while the editors are filled hit the null check and are written back to neither the old
        /// graphic nor the new one. The graphic is assigned only after every value is loaded;
        /// assigning it earlier would make the loads rewrite and redraw it.
        /// </summary>
        public void SetProperties(GraphicsBase graphic)
        {
            _currentGraph = null;
            BrushKey = graphic.LineBrushKey;
            BrushOpacity = graphic.LineOpacity;
            // The cast drops any fractional part of the graphic's thickness, so both the editor
            // and this field hold a whole number.
            LineThickness = (int)graphic.LineThickness;
            BackgroundVisible = graphic.BackgroundVisible;
            BackgroundBurshKey = graphic.BackgroundBrushKey;
            BackgroundOpacity = graphic.BackgroundOpacity;
            // The line-type editor is made visible on every load, whatever the graphic's kind.
            LineTypeCtl.Visibility = Visibility.Visible;
            DashLineType = graphic.DashLineType;
            _currentGraph = graphic;
        }
    }
}
