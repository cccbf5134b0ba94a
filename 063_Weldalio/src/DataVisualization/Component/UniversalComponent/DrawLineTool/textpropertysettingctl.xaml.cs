/*
 * Shows and edits the text, border and background styling of one chart graphic. SetProperties
 * copies a graphic's values into the widgets through the public property setters while
 * _currentGraph is null, and only then stores the graphic. Every change handler checks
 * _currentGraph first, so widget events raised during loading write nothing back. After loading,
 * each handler copies the one changed value onto the stored graphic and calls its
 * ChartFunction.RefreshDrawing to redraw. Arrow-marker graphics get a reduced layout without
 * border settings, and their fill colour is also used as their line colour.
 */
using System;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Collections.Generic;

namespace Weldalio.DataVisualization.Component.UniversalComponent.DrawLineTool
{
    /// <summary>
    /// Interaction logic for TextPropertySettingCtl.xaml
    /// </summary>
    public partial class TextPropertySettingCtl : UserControl
    {
        /// <summary>
        /// Graphic being edited; null before the first SetProperties call and while one is running,
        /// which is what keeps the handlers below from writing to it.
        /// </summary>
        private GraphicsBase _currentGraph;
        /// <summary>
        /// These backing fields hold the values last loaded by SetProperties. Handlers other than
        /// the bold and underline toggles change the graphic directly and leave these fields as
        /// loaded, so the getters can lag behind the widgets.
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

        public string TextFontFamilyName
        {
            get
            {
                return _textFontFamilyName;
            }
            set
            {
                // The field keeps the given name even when the combo cannot show it: "Arial" is
                // stored as-is while the combo falls back to SimSun. Null or empty leaves the
                // combo on its current selection.
                _textFontFamilyName = value;
                if (!String.IsNullOrEmpty(value))
                {
                    if (FontNameDic.ContainsKey(value))
                    {
                        FontFamilyCbb.SelectedValue = value;
                    }
                    else
                    {
                        FontFamilyCbb.SelectedValue = "SimSun";
                    }
                }
            }
        }

        public string TextFontBrushKey
        {
            get
            {
                return _textFontBrushKey;
            }
            set
            {
                _textFontBrushKey = value;
                FontColorSelectCtl.BrushKey = value;
            }
        }

        public double TextFontSize
        {
            get
            {
                return _textFontSize;
            }
            set
            {
                _textFontSize = value;
                // Only sizes listed in FontSizeDic can be selected. For 11.0 the field becomes 11
                // but the combo stays on its previous size, so the combo and the getter disagree.
                if (FontSizeDic.ContainsKey(value))
                    FontSizeCbb.SelectedValue = value;
            }
        }

        public bool IsBold
        {
            get
            {
                return _isBold;
            }
            set
            {
                _isBold = value;
                // F4 marks the toggle as on and F1 as off; Border_MouseLeave relies on the same
                // pairing to keep an active bold toggle highlighted.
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
            get { return _underline; }
            set
            {
                // Same on/off brush pairing as IsBold, which Border_MouseLeave reads through
                // _underline.
                if (value)
                    UnderlineBorder.Background = Theme.Brushes[BrushKeys.F4];
                else
                    UnderlineBorder.Background = Theme.Brushes[BrushKeys.F1];
                _underline = value;
            }
        }

        public string BorderBrushKey
        {
            get { return _brushKey; }
            set
            {
                _brushKey = value;
                // Shares LineColorAndOpacityBtn with TextBorderOpacity; this button edits the
                // graphic's LineBrushKey and LineOpacity.
                LineColorAndOpacityBtn.BrushKey = value;
            }
        }

        public double TextBorderOpacity
        {
            get { return _textBorderOpacity; }
            set
            {
                _textBorderOpacity = value;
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

        public bool BorderVisible
        {
            get { return _borderVisible; }
            set
            {
                _borderVisible = value;
                // Setting IsChecked can reach BorderCb_Checked or BorderCb_Unchecked; during
                // SetProperties those handlers find _currentGraph null and do nothing.
                BorderCb.IsChecked = value;
            }
        }

        public bool BackgroundVisible
        {
            get { return _backgroundVisible; }
            set
            {
                _backgroundVisible = value;
                BackGroundCb.IsChecked = value;
            }
        }

        public string TextBackgroundBurshKey
        {
            get { return _backgroundBrushKey; }
            set
            {
                _backgroundBrushKey = value;
                // Background colour and opacity share MosaicBtn, whose changes arrive in
                // MosaicBtn_BrushKeyChangedEvent and MosaicBtn_OpacityChangedEvent.
                MosaicBtn.BrushKey = value;
            }
        }

        public double TextBackgroundOpacity
        {
            get { return _textBackgroundOpacity; }
            set
            {
                _textBackgroundOpacity = value;
                MosaicBtn.ColorOpacity = value;
            }
        }

        public TextPropertySettingCtl()
        {
            // InitializeComponent must run first so the named elements exist. Items are loaded and
            // the first entry is selected before the SelectionChanged handlers are attached, so
            // this initial selection writes to no graphic.
            InitializeComponent();
            FontFamilyCbb.ItemsSource = FontNameDic;
            FontFamilyCbb.SelectedIndex = 0;
            FontSizeCbb.ItemsSource = FontSizeDic;
            FontSizeCbb.SelectedIndex = 0;

            //上色
            FontColorSelectCtl.FontBrushKeyChangedEvent += FontColorSelectCtl_FontBrushKeyChangedEvent;

            //字体
            FontFamilyCbb.SelectionChanged += FontFamilyCbb_SelectionChanged;

            //大小
            FontSizeCbb.SelectionChanged += FontSizeCbb_SelectionChanged;

            // The line button edits border colour and opacity, and MosaicBtn edits the background.
            // Each event lands in one handler below that changes one property.
            LineColorAndOpacityBtn.BrushKeyChangedEvent += LineColorAndOpacityBtn_BrushKeyChangedEvent;
            LineColorAndOpacityBtn.OpacityChangedEvent += LineColorAndOpacityBtn_OpacityChangedEvent;
            LineThicknessCtl.LineThicknessChangedEvent += LineThicknessCtl_LineThicknessChangedEvent;
            LineTypeCtl.LineTypeChangedEvent += LineTypeCtl_LineTypeChangedEvent;

            MosaicBtn.BrushKeyChangedEvent += MosaicBtn_BrushKeyChangedEvent;
            MosaicBtn.OpacityChangedEvent += MosaicBtn_OpacityChangedEvent;
        }



        /// <summary>
        /// Keys are the font family names stored on the graphic and assigned to SelectedValue;
        /// values are the Chinese display names. As a field initializer it exists before the
        /// constructor body binds it.
        /// </summary>
        Dictionary<string, string> FontNameDic = new Dictionary<string, string>()
        {
            {"SimSun","宋体" },
            {"SimHei","黑体"},
            {"KaiTi","楷体"},
            {"FangSong","仿宋"},
        };

        /// <summary>
        /// Keys are doubles so they compare directly with the graphic's TextFontSize.
        /// FontSizeCbb_SelectionChanged casts SelectedValue to double, so the combo's selected
        /// value must be one of these keys.
        /// </summary>
        Dictionary<double,string> FontSizeDic = new Dictionary<double, string>()
        {
            { 10.0,"10"},
            { 12.0,"12"},
            { 14.0,"14"},
            { 16.0,"16"},
            { 20.0,"20"},
            { 24.0,"24"},
            { 28.0,"28"},
            { 32.0,"32"}
        };
        /// <summary>
        /// Every handler from here on follows one pattern: do nothing until a graphic is loaded,
        /// set one property on it, then call RefreshDrawing so the chart shows the change at once.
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
                // The TextFontFamilyName setter assigns FontNameDic keys to SelectedValue, so the
                // graphic receives the family name rather than the display name.
                _currentGraph.TextFontFamilyName = FontFamilyCbb.SelectedValue.ToString();
                _currentGraph.ChartFunction.RefreshDrawing();
            }
        }

        private void FontSizeCbb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_currentGraph != null)
            {
                // Unboxing requires SelectedValue to hold a double; any other type throws
                // InvalidCastException.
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
            // Opacity is stored apart from the colour key, so changing one leaves the other
            // unchanged on the graphic.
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
                // Arrow markers have no separate border settings in this panel, so their outline
                // colour follows the fill colour chosen here.
                if (_currentGraph is GraphicsArrowMarkDown || _currentGraph is GraphicsArrowMarker || _currentGraph is GraphicsArrowMarkUp)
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
                // The local flag is toggled first and then pushed to the graphic. The background
                // is set here because the pointer is still over the border, and Border_MouseLeave
                // keeps F4 only while bold is on.
                _isBold = !_isBold;

                _currentGraph.TextBold = _isBold;
                if (_isBold)
                {
                    BoldBorder.Background = Theme.Brushes[BrushKeys.F4];
                }
                else
                {
                    BoldBorder.Background = Theme.Brushes[BrushKeys.F1];
                }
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
                // Unlike the bold toggle, the background is not changed here. It stays at the
                // hover brush F4, and Border_MouseLeave then keeps F4 if underline ended up on or
                // resets it to F1 if it is off.
                _underline = !_underline;
                _currentGraph.TextUnderline = _underline;
                _currentGraph.ChartFunction.RefreshDrawing();
            }
        }

        /// <summary>
        /// Hover highlight shared by the bold and underline borders; it uses the same F4 brush that
        /// marks an active toggle.
        /// </summary>
        private void Border_MouseEnter(object sender, MouseEventArgs e)
        {
            (sender as Border).Background = Theme.Brushes[BrushKeys.F4];
        }

        private void Border_MouseLeave(object sender, MouseEventArgs e)
        {
            var border = sender as Border;
            // An active toggle keeps its F4 highlight after the pointer leaves. For example, with
            // bold on, leaving BoldBorder returns here and the border stays highlighted.
            if ((border == BoldBorder && _isBold == true) || (border == UnderlineBorder && _underline==true))
            {
                return;
            }
            (sender as Border).Background = Theme.Brushes[BrushKeys.F1];
        }

        public void SetProperties(GraphicsBase graphic)
        {
            // Clearing _currentGraph first means the setters below, which update widgets and may
            // raise their change events, reach handlers that see null and skip writing; the
            // graphic is attached only at the end.
            _currentGraph = null;
            this.TextFontBrushKey = graphic.TextFontBrushKey;
            this.TextFontFamilyName = graphic.TextFontFamilyName;
            this.TextFontSize = graphic.TextFontSize;
            this.IsBold = graphic.TextBold;
            this.Underline = graphic.TextUnderline;
            this.TextBorderOpacity = graphic.LineOpacity;
            // Arrow markers hide the border and background checkboxes and BorderDp, show
            // BackGroundTb instead, and collapse the third grid row. Their border colour,
            // thickness and dash type are not loaded, so those widgets keep the previous graphic's
            // values.
            if (graphic is GraphicsArrowMarkUp || graphic is GraphicsArrowMarkDown || graphic is GraphicsArrowMarker)
            {
                BackGroundCb.Visibility = Visibility.Hidden;
                BorderCb.Visibility = Visibility.Hidden;
                BorderDp.Visibility = Visibility.Hidden;
                BackGroundTb.Visibility = Visibility.Visible;
                ThirdRow.Height = new GridLength(0);
            }
            else
            {
                ThirdRow.Height = new GridLength(32);
                BackGroundTb.Visibility = Visibility.Hidden;
                BackGroundCb.Visibility = Visibility.Visible;
                BorderCb.Visibility = Visibility.Visible;
                BorderDp.Visibility = Visibility.Visible;
                this.BorderVisible = graphic.BorderVisible;
                this.BorderBrushKey = graphic.LineBrushKey;
                // The cast drops any fractional part of the graphic's thickness.
                this.LineThickness = (int)graphic.LineThickness;
                this.DashLineType = graphic.DashLineType;
            }
            // Background settings load for every kind of graphic, including arrow markers.
            this.BackgroundVisible = graphic.BackgroundVisible;
            this.TextBackgroundBurshKey = graphic.BackgroundBrushKey;
            this.TextBackgroundOpacity = graphic.BackgroundOpacity;
            // From here on, widget changes are written to this graphic.
            _currentGraph = graphic;
        }
    }
}
