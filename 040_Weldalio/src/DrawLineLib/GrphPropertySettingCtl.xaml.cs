/*
 * This panel keeps one graphic in sync with the child pickers that edit it: line colour and
 * opacity, thickness, dash type, background visibility, and background colour and opacity. Public
 * property setters store a value and push it into the matching child control. In the other
 * direction, each child's change event writes the new value into _currentGraph and calls
 * ChartFunction.RefreshDrawing to redraw. SetProperties links the two directions. It clears
 * _currentGraph while loading the pickers and sets the graphic only at the end, so handlers fired
 * during loading have no target.
 */
using Weldalio.DrawLineLib.Graphics;

namespace Weldalio.DrawLineLib
{
  /// <summary>
  /// GrphPropertySettingCtl.xaml 的交互逻辑
  /// </summary>
  public partial class GrphPropertySettingCtl
  {
     /// <summary>
     /// This is the graphic being edited. While it is null, every change handler does nothing, so
     /// no graphic is modified or redrawn.
     /// </summary>
     private GraphicsBase _currentGraph;

     private string _brushKey;
     private double _opacity;
     private int _lineThickness;
     private int _dashLineType;

     private bool _backgroundVisible;
     private string _backgroundBrushKey;
     private double _backgroundOpacity;

     /// <summary>
     /// The getter returns the value last set through this property, not the button's current
     /// selection. Picks made on the button go straight to the graphic and never update _brushKey.
     /// </summary>
     public string BrushKey
     {
            get {
                return _brushKey;
            }
            set {
                _brushKey = value;
                LineColorAndOpacityBtn.BrushKey = value;
            }
     }

     public double BrushOpacity { get {
                return _opacity;
            }
        set {
                _opacity = value;
                LineColorAndOpacityBtn.BrushOpacity = value;
         }
     }

     public int LineThickness
     {
        get {
                return _lineThickness;
            }
        set {
                _lineThickness = value;
                LineThicknessCtl.LineThickness = value;
            }
     }

     public int DashLineType
     {
        get {
                return _dashLineType;
            }
        set {
                _dashLineType = value;
                LineTypeCtl.LineType = value;
            }
     }

     public bool BackgroundVisible
     {
        get {
                return _backgroundVisible;
            }
        set {
                _backgroundVisible = value;
                BackGroundCb.IsChecked = value;
            }
     }

     /// <summary>
     /// This feeds MosaicBtn, the same button whose events write BackgroundBrushKey back to the
     /// graphic.
     /// </summary>
     public string BackgroundBurshKey
     {
        get {
                return _backgroundBrushKey;
            }
        set {
                _backgroundBrushKey = value;
                MosaicBtn.BrushKey = value;
            }
     }

     public double BackgroundOpacity
     {
        get {
                return _backgroundOpacity;
            }
        set {
                _backgroundOpacity = value;
                MosaicBtn.ColorOpacity = value;
            }
     }

     public GrphPropertySettingCtl()
     {
            this.InitializeComponent();
            LineColorAndOpacityBtn.BrushKeyChangedEvent += LineColorAndOpacityBtn_BrushKeyChangedEvent;
            LineColorAndOpacityBtn.OpacityChangedEvent += LineColorAndOpacityBtn_OpacityChangedEvent;
            LineThicknessCtl.LineThicknessChangedEvent += LineThicknessCtl_LineThicknessChangedEvent;
            LineTypeCtl.LineTypeChangedEvent += LineTypeCtl_LineTypeChangedEvent;

            MosaicBtn.BrushKeyChangedEvent += MosaicBtn_BrushKeyChangedEvent;
            MosaicBtn.OpacityChangedEvent += MosaicBtn_OpacityChangedEvent;
     }

     /// <summary>
     /// Every picker handler below follows one pattern: write a single property to the graphic,
     /// then redraw it. The null check makes the handlers do nothing before SetProperties has run,
     /// and while it is running.
     /// </summary>
     private void LineColorAndOpacityBtn_BrushKeyChangedEvent(Weldalio.UI.Controls.ColorAndOpacityButton arg1, string brushKey)
     {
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

     private void MosaicBtn_BrushKeyChangedEvent(Weldalio.UI.Controls.MosaicColorAndOpacityButton arg1, string brushKey)
     {
            if (_currentGraph != null)
            {
                _currentGraph.BackgroundBrushKey = brushKey;
                _currentGraph.ChartFunction.RefreshDrawing();
            }
     }

     private void MosaicBtn_OpacityChangedEvent(Weldalio.UI.Controls.MosaicColorAndOpacityButton arg1, double opacity)
     {
            if (_currentGraph != null)
            {
                _currentGraph.BackgroundOpacity = opacity;
                _currentGraph.ChartFunction.RefreshDrawing();
            }
     }

     /// <summary>
     /// The handler writes and redraws only when the graphic's flag actually differs. Checking the
     /// box to match a graphic that is already visible therefore causes no redraw.
     /// </summary>
     private void BackGroundCb_Checked(object sender, System.Windows.RoutedEventArgs e)
     {
            if (_currentGraph != null && _currentGraph.BackgroundVisible == false)
            {
                _currentGraph.BackgroundVisible = true;
                _currentGraph.ChartFunction.RefreshDrawing();
            }
     }

     /// <summary>
     /// This mirrors the Checked handler. It redraws only when the graphic's background is
     /// currently visible.
     /// </summary>
     private void BackGroundCb_Unchecked(object sender, System.Windows.RoutedEventArgs e)
     {
            if (_currentGraph != null && _currentGraph.BackgroundVisible == true)
            {
                _currentGraph.BackgroundVisible = false;
                _currentGraph.ChartFunction.RefreshDrawing();
            }
     }


    /// <summary>
    /// graphic must not be null, because its members are read without a check. The (int) cast on
    /// LineThickness truncates a fractional value; for example, 2.7 becomes 2.
    /// </summary>
    public void SetProperties(GraphicsBase graphic)
    {
            // The field is cleared first. If a setter below makes a child control raise its change
            // event, the handler finds null and does not write the value back or redraw.
            _currentGraph = null;

            BrushKey = graphic.LineBrushKey;
            BrushOpacity = graphic.LineOpacity;
            LineThickness = (int)graphic.LineThickness;
            BackgroundVisible = graphic.BackgroundVisible;
            BackgroundBurshKey = graphic.BackgroundBrushKey;
            BackgroundOpacity = graphic.BackgroundOpacity;

            // The dash-type picker is made visible on every load, whatever state it was left in
            // before.
            LineTypeCtl.Visibility = System.Windows.Visibility.Visible;
            DashLineType = graphic.DashLineType;

            // The graphic is attached last. Only user edits made after this point reach it.
            _currentGraph = graphic;
    }



  }
}
