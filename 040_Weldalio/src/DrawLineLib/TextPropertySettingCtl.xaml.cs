/*
 * A WPF panel that shows and edits the text, border and background styling of one drawn graphic.
 * SetProperties copies the graphic's values into the public properties, whose setters push each
 * value into a child picker or toggle. While it loads, _currentGraph is null, so any change events
 * raised by those setters are ignored by the handlers' null checks. After loading, each picker
 * event or click writes one property back to the graphic and calls ChartFunction.RefreshDrawing.
 * Arrow marker graphics get a smaller layout without border controls.
 */
using Weldalio.DrawLineLib.Graphics;
using Weldalio.DrawLineLib.Interfaces;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Weldalio.UI;
using System.Collections.Generic;
using Weldalio.UI.Controls;

namespace Weldalio.DrawLineLib
{
    /// <summary>
    /// TextPropertySettingCtl.xaml 的交互逻辑
    /// </summary>
    public partial class TextPropertySettingCtl : UserControl
    {
        /// <summary>
        /// The graphic being edited. It is null until SetProperties finishes and while it runs, and
        /// every handler does nothing while it is null.
        /// </summary>
        private GraphicsBase _currentGraph = null;
        /// <summary>
        /// The backing fields hold the values last pushed into the panel. Only _isBold and
        /// _underline are also flipped by the panel's own clicks and read by the hover logic.
        /// </summary>
        private string _textFontFamilyName;
        private string _textFontBrushKey;
        private double _textFontSize;
        private bool _isBold;
        private bool _underline;
        private string _brushKey;
        private double _textBorderOpacity;
        private int _lineThickness;
        private int _dashLineType;
        private bool _borderVisible;
        private bool _backgroundVisible;
        private string _backgroundBrushKey;
        private double _textBackgroundOpacity;
        /// <summary>
        /// Keys are the family names passed to and from the graphic as SelectedValue, and values
        /// are the labels listed in the combo.
        /// </summary>
        private Dictionary<string, string> FontNameDic = new Dictionary<string, string>()
        { {"SimSun", "宋体" }, { "SimHei", "黑体" }, { "KaiTi", "楷体" }, { "FangSong", "仿宋" } };
        /// <summary>
        /// These are the only sizes the combo offers. Keys are doubles, so SelectedValue comes back
        /// as a boxed double.
        /// </summary>
        private Dictionary<double, string> FontSizeDic = new Dictionary<double, string>()
        { { 10, "10" }, { 12, "12" }, { 14, "14" }, { 16, "16" }, { 20, "20" }, { 24, "24" }, { 28, "28" }, { 32, "32" } };

        public string TextFontFamilyName
        {
            get => _textFontFamilyName;
            set
            {
                _textFontFamilyName = value;
                if (!string.IsNullOrEmpty(value))
                {
                    // An unknown family falls back to "SimSun" in the combo, but the field keeps
                    // the given name. For example, "Arial" shows SimSun while TextFontFamilyName
                    // still returns "Arial". A null or empty name leaves the combo unchanged.
                    FontFamilyCbb.SelectedValue = FontNameDic.ContainsKey(value) ? value : "SimSun";
                }
            }
        }
        public string TextFontBrushKey
        {
            get => _textFontBrushKey;
            set
            {
                _textFontBrushKey = value;
                FontColorSelectCtl.BrushKey = value;
            }
        }
        public double TextFontSize
        {
            get => _textFontSize;
            set
            {
                _textFontSize = value;
                // A size outside the dictionary, such as 18, leaves the combo on its previous
                // entry while TextFontSize reports 18.
                if (FontSizeDic.ContainsKey(value)) {
                    FontSizeCbb.SelectedValue = value;
                }
            }
        }
        public bool IsBold
        {
            get => _isBold;
            set
            {
                _isBold = value;
                // F4 is the active background and F1 the inactive one. It is the same pair the
                // hover handlers use, so Border_MouseLeave must know the bold state to restore the
                // right one.
                if (value)
                {
                    BoldBorder.Background = Theme.Brushes[BrushKeys.F4];
                    _isBold = true;
                }
                else
                {
                    BoldBorder.Background = Theme.Brushes[BrushKeys.F1];
                    _isBold = false;
                }
            }
        }
        public bool Underline
        {
            get => _underline;
            set
            {
                // This uses the same active and inactive pair as IsBold.
                UnderlineBorder.Background = value ? Theme.Brushes[BrushKeys.F4]: Theme.Brushes[BrushKeys.F1];
                _underline = value;
            }
        }
        public string BorderBrushKey
        {
            get => _brushKey;
            set
            {
                _brushKey = value;
                LineColorAndOpacityBtn.BrushKey = value;
            }
        }
        public double TextBorderOpacity
        {
            get => _textBorderOpacity;
            set
            {
                _textBorderOpacity = value;
                LineColorAndOpacityBtn.BrushOpacity = value;
            }
        }
        public int LineThickness
        {
            get => _lineThickness;
            set
            {
                _lineThickness = value;
                LineThicknessCtl.LineThickness = value;
            }
        }
        public int DashLineType
        {
            get => _dashLineType;
            set
            {
                _dashLineType = value;
                LineTypeCtl.LineType = value;
            }
        }
        public bool BorderVisible
        {
            get => _borderVisible;
            set
            {
                _borderVisible = value;
                BorderCb.IsChecked = value;
            }
        }
        public bool BackgroundVisible
        {
            get => _backgroundVisible;
            set
            {
                _backgroundVisible = value;
                BackGroundCb.IsChecked = value;
            }
        }
        public string TextBackgroundBurshKey
        {
            get => _backgroundBrushKey;
            set
            {
                _backgroundBrushKey = value;
                MosaicBtn.BrushKey = value;
            }
        }
        public double TextBackgroundOpacity
        {
            get => _textBackgroundOpacity;
            set
            {
                _textBackgroundOpacity = value;
                MosaicBtn.ColorOpacity = value;
            }
        }

        public TextPropertySettingCtl()
        {
            InitializeComponent();
            FontFamilyCbb.ItemsSource = FontNameDic;
            // Selecting the first entries keeps the combos from being empty before SetProperties
            // runs. The handlers are attached only afterwards, and _currentGraph is still null.
            FontFamilyCbb.SelectedIndex = 0;
            FontSizeCbb.ItemsSource = FontSizeDic;
            FontSizeCbb.SelectedIndex = 0;

            FontColorSelectCtl.FontBrushKeyChangedEvent += FontColorSelectCtl_FontBrushKeyChangedEvent;
            FontFamilyCbb.SelectionChanged += FontFamilyCbb_SelectionChanged;
            FontSizeCbb.SelectionChanged += FontSizeCbb_SelectionChanged;
            LineColorAndOpacityBtn.BrushKeyChangedEvent += LineColorAndOpacityBtn_BrushKeyChangedEvent;
            LineColorAndOpacityBtn.OpacityChangedEvent += LineColorAndOpacityBtn_OpacityChangedEvent;
            LineThicknessCtl.LineThicknessChangedEvent += LineThicknessCtl_LineThicknessChangedEvent;
            LineTypeCtl.LineTypeChangedEvent += LineTypeCtl_LineTypeChangedEvent;

            MosaicBtn.BrushKeyChangedEvent += MosaicBtn_BrushKeyChangedEvent;
            MosaicBtn.OpacityChangedEvent += MosaicBtn_OpacityChangedEvent;

            // The font family picker is shown only under the Weldalio app style. It is collapsed in
            // every other style, and the note's family is then never changed from here.
            FontFamilyCbb.Visibility = DrawLineControler.Current.Theme.AppStyle ==
                                       AppStyleFlg.Weldalio ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Every handler below follows one pattern: with a graphic loaded, set one of its
        /// properties from the event value, then redraw the chart.
        /// </summary>
        private void FontColorSelectCtl_FontBrushKeyChangedEvent(FontColorSelectButton arg1, string brushKey)
        {
            if (_currentGraph != null)
            { 
                _currentGraph.TextFontBrushKey = brushKey;
                _currentGraph.ChartFunction.RefreshDrawing();
            }
        }
        private void FontFamilyCbb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_currentGraph != null)
            {
                // This relies on the combo having a selection. The constructor selects index 0, so
                // SelectedValue is not expected to be null here.
                _currentGraph.TextFontFamilyName = FontFamilyCbb.SelectedValue.ToString();
                _currentGraph.ChartFunction.RefreshDrawing();
            }
        }
        private void FontSizeCbb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_currentGraph != null)
            {
                // The unboxing cast only works because FontSizeDic keys are double. Keys of
                // another numeric type would throw here.
                _currentGraph.TextFontSize = (double)FontSizeCbb.SelectedValue;
                _currentGraph.ChartFunction.RefreshDrawing();
            }
        }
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
        private void MosaicBtn_BrushKeyChangedEvent(MosaicColorAndOpacityButton arg1, string brushKey)
        {
            if (_currentGraph != null)
            {
                _currentGraph.BackgroundBrushKey = brushKey;
                // Arrow markers have no border controls in this panel, because SetProperties hides
                // them. Their line colour therefore follows the background colour chosen here.
                if (_currentGraph is GraphicsArrowMarkDown ||
                    _currentGraph is GraphicsArrowMarker ||
                    _currentGraph is GraphicsArrowMarkUp)
                {
                    _currentGraph.LineBrushKey = brushKey;
                }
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
        private void BoldBorder_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (_currentGraph != null)
            { 
                // The toggle is done on the field rather than through IsBold, and the border is
                // repainted here directly. With no graphic loaded, the click changes nothing, not
                // even the highlight.
                _isBold = !_isBold;
                _currentGraph.TextBold = _isBold;
                BoldBorder.Background = _isBold ?  Theme.Brushes[BrushKeys.F4] :  Theme.Brushes[BrushKeys.F1];
                _currentGraph.ChartFunction.RefreshDrawing();
            }
        }
        private void BackGroundCb_Checked(object sender, RoutedEventArgs e)
        {
            if (_currentGraph != null)
            {
                _currentGraph.BackgroundVisible = true;
                _currentGraph.ChartFunction.RefreshDrawing();
            }
        }
        private void BackGroundCb_Unchecked(object sender, RoutedEventArgs e)
        {
            if (_currentGraph != null)
            {
                _currentGraph.BackgroundVisible = false;
                _currentGraph.ChartFunction.RefreshDrawing();
            }
        }
        private void BorderCb_Checked(object sender, RoutedEventArgs e)
        {
            if (_currentGraph != null)
            {
                _currentGraph.BorderVisible = true;
                _currentGraph.ChartFunction.RefreshDrawing();
            }
        }
        private void BorderCb_Unchecked(object sender, RoutedEventArgs e)
        {
            if (_currentGraph != null)
            {
                _currentGraph.BorderVisible = false;
                _currentGraph.ChartFunction.RefreshDrawing();
            }
        }
        private void UnderlineBorder_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (_currentGraph != null)
            { 
                // The underline button is not repainted here. It stays F4 from hovering, and
                // Border_MouseLeave later keeps F4 only if _underline is now true, otherwise it
                // resets to F1.
                _underline = !_underline;  
                _currentGraph.TextUnderline = _underline; 
                _currentGraph.ChartFunction.RefreshDrawing();
            }
        }
        /// <summary>
        /// This is the hover highlight. It paints whichever Border raised the event with the active
        /// brush.
        /// </summary>
        private void Border_MouseEnter(object sender, MouseEventArgs e)
        {
            (sender as Border).Background = Theme.Brushes[BrushKeys.F4];
        }
        private void Border_MouseLeave(object sender, MouseEventArgs e)
        {
            var border = sender as Border;
            // && binds tighter than ||, so the highlight stays when the bold border is left while
            // bold is on, or the underline border is left while underline is on.
            if (border == BoldBorder && _isBold || border == UnderlineBorder && _underline)
            {
                return; 
            }
            (sender as Border).Background = Theme.Brushes[BrushKeys.F1];
        }

        /// <summary>
        /// This loads a graphic into the panel: it fills every picker from the graphic, adjusts the
        /// layout for arrow markers, and only then makes the graphic editable.
        /// </summary>
        public void SetProperties( GraphicsBase graphic)
        {
            // Clearing the graphic first makes the handlers ignore changes caused by the setters
            // below, so loading never writes values back or redraws.
            _currentGraph = null;
            TextFontBrushKey = graphic.TextFontBrushKey;
            TextFontFamilyName = graphic.TextFontFamilyName;
            TextFontSize = graphic.TextFontSize;
            IsBold = graphic.TextBold;
            Underline = graphic.TextUnderline;
            TextBorderOpacity = graphic.LineOpacity;

            // For arrow markers, the background checkbox is replaced by a text label, and border
            // controls and the third row are hidden. Border values are not loaded, so the hidden
            // pickers keep whatever the previous graphic set.
            if (graphic is GraphicsArrowMarkUp || graphic is GraphicsArrowMarkDown || graphic is GraphicsArrowMarker)
            {
                BackGroundCb.Visibility = Visibility.Collapsed;
                BorderCb.Visibility = Visibility.Collapsed;
                BorderDp.Visibility = Visibility.Collapsed;
                BackGroundTb.Visibility = Visibility.Visible;
                ThirdRow.Height = new GridLength(0);
            }
            else
            {
                // The third row is restored to 32 units for non-arrow graphics, undoing a previous
                // arrow marker layout.
                ThirdRow.Height = new GridLength(32);
                BackGroundTb.Visibility = Visibility.Collapsed;
                BackGroundCb.Visibility = Visibility.Visible;
                BorderCb.Visibility = Visibility.Visible;
                BorderDp.Visibility = Visibility.Visible;
                BorderVisible = graphic.BorderVisible;
                BorderBrushKey = graphic.LineBrushKey;
                // These casts drop any fraction. For example, a thickness of 2.7 would show as 2
                // in the picker.
                LineThickness = (int)graphic.LineThickness;
                DashLineType = (int)graphic.DashLineType;
            } 
            // Background settings are loaded for every kind of graphic, including arrow markers
            // whose checkbox is hidden.
            BackgroundVisible = graphic.BackgroundVisible;
            TextBackgroundBurshKey = graphic.BackgroundBrushKey;
            TextBackgroundOpacity = graphic.BackgroundOpacity;
            // This is assigned last so that only user edits made from now on reach the graphic.
            _currentGraph = graphic;
        }
    }
}
