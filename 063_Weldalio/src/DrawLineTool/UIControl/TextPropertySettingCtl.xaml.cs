/*
 * Edits the text styling of one GraphicsTextBase drawing and writes each user change straight back
 * to it. SetProperties loads a graphic's values through the public properties, whose setters only
 * push values into the child controls. It clears _currentGraph first and sets it last, so
 * selection and check events raised while loading are ignored. After that, each child-control
 * handler copies the new value onto _currentGraph, redraws through ChartFunction.RefreshDrawing
 * and reports the edit with BratenorControl.SendActionInPage. Arrow-marker graphics get a reduced
 * layout without border controls.
 */
using Weldalio.Bratenor;
using Weldalio.CompositeControl;
using Weldalio.DrawLineTool.Graphics;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Jalsavan.Sdk;


namespace Weldalio.DrawLineTool.UIControl
{
    public partial class TextPropertySettingCtl : UserControl
    {
        /// <summary>
        /// The graphic being edited. It is null before the first load and during SetProperties, and
        /// every handler does nothing while it is null.
        /// </summary>
        private GraphicsTextBase _currentGraph = null;
        /// <summary>
        /// Each backing field below holds the value last loaded or toggled. Its setter also mirrors
        /// that value into the matching child control.
        /// </summary>
        private string _textFontFamilyName;
        private string _textFontBrushKey;

        private double _textFontSize;

        /// <summary>
        /// The click handlers flip these two directly, and Border_MouseLeave reads them to decide
        /// whether a toggle button stays highlighted.
        /// </summary>
        private bool _isBold = false;
        private bool _underline = false;

        private string _brushKey;
        private double _textBorderOpacity;
        private int _lineThickness;

        private int _dashLineType = 0;

        private bool _borderVisible;

        private bool _backgroundVisible;

        private string _backgroundBrushKey;
        private double _textBackgroundOpacity;


        /// <summary>
        /// Selects the name in the font combo box only when it is a FontNameDic key. Any other
        /// non-empty name makes the combo show SimSun while the field keeps the original name. A
        /// null or empty name leaves the combo unchanged.
        /// </summary>
        public string TextFontFamilyName
        {
            get
            {
                return _textFontFamilyName;
            }
            set
            {
                _textFontFamilyName = value;

                if (!string.IsNullOrEmpty(value))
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

        /// <summary>
        /// Passes the key to the font color button so it shows the graphic's current text color.
        /// </summary>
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

        /// <summary>
        /// Only sizes that exactly equal a FontSizeDic key are selected. For 18 the value is
        /// stored, but the combo keeps showing its previous size.
        /// </summary>
        public double TextFontSize
        {
            get
            {
                return _textFontSize;
            }
            set
            {
                _textFontSize = value;

                if (FontSizeDic.ContainsKey(value))
                {
                    FontSizeCbb.SelectedValue = value;
                }
            }
        }

        /// <summary>
        /// Paints BoldBorder F4 when on and F1 when off. These are the same two brushes the hover
        /// handlers use, so the button looks pressed while bold is on.
        /// </summary>
        public bool IsBold
        {
            get
            {
                return _isBold;
            }
            set
            {
                _isBold = value;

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

        /// <summary>
        /// Sets the same pressed and unpressed colors as IsBold, but for the underline button.
        /// </summary>
        public bool Underline
        {
            get
            {
                return _underline;
            }
            set
            {
                if (value)
                {
                    UnderlineBorder.Background = Theme.Brushes[BrushKeys.F4];
                }
                else
                {
                    UnderlineBorder.Background = Theme.Brushes[BrushKeys.F1];
                }
                _underline = value;
            }
        }

        /// <summary>
        /// SetProperties loads BorderBrushKey, LineThickness and DashLineType only for graphics
        /// that aren't arrow markers.
        /// </summary>
        public string BorderBrushKey
        {
            get
            {
                return _brushKey;
            }
            set
            {
                _brushKey = value;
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

        /// <summary>
        /// Changing IsChecked raises BorderCb's Checked or Unchecked handler. That handler writes
        /// back to the graphic unless _currentGraph is null at that moment.
        /// </summary>
        public bool BorderVisible
        {
            get { return _borderVisible; }
            set
            {
                _borderVisible = value;
                BorderCb.IsChecked = value;
            }
        }

        /// <summary>
        /// Behaves like BorderVisible: setting the check state raises the BackGroundCb handlers.
        /// </summary>
        public bool BackgroundVisible
        {
            get { return _backgroundVisible; }
            set
            {
                _backgroundVisible = value;
                BackGroundCb.IsChecked = value;
            }
        }

        /// <summary>
        /// The background color and opacity are shown on MosaicBtn.
        /// </summary>
        public string TextBackgroundBurshKey
        {
            get
            {
                return _backgroundBrushKey;
            }
            set
            {
                _backgroundBrushKey = value;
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

        /// <summary>
        /// Keys are the family names stored on graphics, and values are the Chinese display names.
        /// The constructor's SelectedIndex 0 picks the first entry enumerated.
        /// </summary>
        private Dictionary<string, string> FontNameDic = new Dictionary<string, string>
        {
            {"SimSun", "宋体" },
            {"SimHei", "黑体" },
            {"KaiTi", "楷体" },
            {"FangSong", "仿宋" },
        };

        /// <summary>
        /// Keys are doubles so they compare directly with GraphicsTextBase.TextFontSize and unbox
        /// back as double in FontSizeCbb_SelectionChanged.
        /// </summary>
        private Dictionary<double, string> FontSizeDic = new Dictionary<double, string>
        {
            { 10,"10"},
            { 12,"12"},
            { 14,"14"},
            { 16,"16"},
            { 20,"20"},
            { 24,"24"},
            { 28,"28"},
            { 32,"32"}
        };

        /// <summary>
        /// The initial selections are made before any SelectionChanged handler is attached, and
        /// _currentGraph is still null, so no graphic is touched. The remaining subscriptions route
        /// each child control's change event to the handlers below.
        /// </summary>
        public TextPropertySettingCtl()
        {
            InitializeComponent();

            FontFamilyCbb.ItemsSource = FontNameDic;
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
        }

        /// <summary>
        /// Every edit handler follows the same pattern. It ignores the event when no graphic is
        /// attached, copies the value onto the graphic, redraws the chart, and then reports the
        /// edit with a category, an item label and an action label.
        /// </summary>
        private void FontColorSelectCtl_FontBrushKeyChangedEvent(FontColorSelectButton arg1, string brushKey)
        {
            if (_currentGraph != null)
            {
                _currentGraph.TextFontBrushKey = brushKey;
                _currentGraph.ChartFunction.RefreshDrawing();

                BratenorControl.SendActionInPage(1, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, "画线", "文本颜色", "修改");
            }
        }

        private void FontFamilyCbb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_currentGraph != null)
            {
                // The value read here is the same kind the TextFontFamilyName setter writes: a
                // family name key, not its display name.
                _currentGraph.TextFontFamilyName = FontFamilyCbb.SelectedValue.ToString();
                _currentGraph.ChartFunction.RefreshDrawing();

                BratenorControl.SendActionInPage(1, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, "画线", "字体", "修改");
            }
        }

        private void FontSizeCbb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_currentGraph != null)
            {
                // The value is unboxed as double to match the FontSizeDic keys; a value boxed as
                // any other type would throw here.
                _currentGraph.TextFontSize = (double)FontSizeCbb.SelectedValue;
                _currentGraph.ChartFunction.RefreshDrawing();

                BratenorControl.SendActionInPage(1, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, "画线", "字体大小", "修改");
            }
        }

        private void LineColorAndOpacityBtn_BrushKeyChangedEvent(Weldalio.CompositeControl.ColorAndOpacityButton arg1, string brushKey)
        {
            if (_currentGraph != null)
            {
                _currentGraph.LineBrushKey = brushKey;
                _currentGraph.ChartFunction.RefreshDrawing();

                BratenorControl.SendActionInPage(1, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, "画线", "文本边框颜色", "修改");
            }
        }

        private void LineColorAndOpacityBtn_OpacityChangedEvent(Weldalio.CompositeControl.ColorAndOpacityButton arg1, double opacity)
        {
            if (_currentGraph != null)
            {
                _currentGraph.LineOpacity = opacity;
                _currentGraph.ChartFunction.RefreshDrawing();

                BratenorControl.SendActionInPage(1, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, "画线", "文本边框透明度", "修改");
            }
        }

        private void LineTypeCtl_LineTypeChangedEvent(Weldalio.CompositeControl.LineTypeSelectButton arg1, int lineType)
        {
            if (_currentGraph != null)
            {
                _currentGraph.DashLineType = lineType;
                _currentGraph.ChartFunction.RefreshDrawing();

                BratenorControl.SendActionInPage(1, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, "画线", "文本边框虚线类型", "修改");
            }
        }

        private void LineThicknessCtl_LineThicknessChangedEvent(Weldalio.CompositeControl.LineThicknessSelectButton arg1, int lineThickness)
        {
            if (_currentGraph != null)
            {
                _currentGraph.LineThickness = lineThickness;
                _currentGraph.ChartFunction.RefreshDrawing();

                BratenorControl.SendActionInPage(1, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, "画线", "文本边框粗细", "修改");
            }
        }

        private void MosaicBtn_BrushKeyChangedEvent(Weldalio.CompositeControl.MosaicColorAndOpacityButton arg1, string brushKey)
        {
            if (_currentGraph != null)
            {
                _currentGraph.BackgroundBrushKey = brushKey;

                // Arrow markers have no border controls of their own, so their outline takes the
                // fill color as well.
                if (_currentGraph is GraphicsArrowMarkDown
                    || _currentGraph is GraphicsArrowMarker
                    || _currentGraph is GraphicsArrowMarkUp)
                {
                    _currentGraph.LineBrushKey = brushKey;
                }

                _currentGraph.ChartFunction.RefreshDrawing();

                BratenorControl.SendActionInPage(1, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, "画线", "文本背景颜色", "修改");
            }
        }

        private void MosaicBtn_OpacityChangedEvent(Weldalio.CompositeControl.MosaicColorAndOpacityButton arg1, double opacity)
        {
            if (_currentGraph != null)
            {
                _currentGraph.BackgroundOpacity = opacity;
                _currentGraph.ChartFunction.RefreshDrawing();

                BratenorControl.SendActionInPage(1, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, "画线", "文本背景透明度", "修改");
            }
        }

        private void BoldBorder_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (_currentGraph != null)
            {
                // Flips the field directly instead of going through IsBold, then paints the button
                // and reports a checked or unchecked action to match the new state. With no
                // graphic attached, the click is ignored and the state stays as it was.
                _isBold = !_isBold;
                _currentGraph.TextBold = _isBold;

                if (_isBold)
                {
                    BoldBorder.Background = Theme.Brushes[BrushKeys.F4];
                    BratenorControl.SendActionInPage(1, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, "画线", "文本粗体", "勾选");
                }
                else
                {
                    BoldBorder.Background = Theme.Brushes[BrushKeys.F1];
                    BratenorControl.SendActionInPage(1, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, "画线", "文本粗体", "取消勾选");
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

                BratenorControl.SendActionInPage(1, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, "画线", "文本背景", "勾选");
            }
        }

        private void BackGroundCb_Unchecked(object sender, RoutedEventArgs e)
        {
            if (_currentGraph != null)
            {
                _currentGraph.BackgroundVisible = false;
                _currentGraph.ChartFunction.RefreshDrawing();

                BratenorControl.SendActionInPage(1, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, "画线", "文本背景", "取消勾选");
            }
        }

        private void BorderCb_Checked(object sender, RoutedEventArgs e)
        {
            if (_currentGraph != null)
            {
                _currentGraph.BorderVisible = true;
                _currentGraph.ChartFunction.RefreshDrawing();

                BratenorControl.SendActionInPage(1, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, "画线", "文本边框", "勾选");
            }
        }

        private void BorderCb_Unchecked(object sender, RoutedEventArgs e)
        {
            if (_currentGraph != null)
            {
                _currentGraph.BorderVisible = false;
                _currentGraph.ChartFunction.RefreshDrawing();

                BratenorControl.SendActionInPage(1, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, "画线", "文本边框", "取消勾选");
            }
        }

        private void UnderlineBorder_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (_currentGraph != null)
            {
                // The button color isn't set here. The pointer is over the button, so it already
                // shows the F4 hover color, and Border_MouseLeave keeps F4 while _underline is
                // true.
                _underline = !_underline;
                _currentGraph.TextUnderline = _underline;
                _currentGraph.ChartFunction.RefreshDrawing();


                if (_underline)
                {
                    BratenorControl.SendActionInPage(1, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, "画线", "文本下划线", "勾选");
                }
                else
                {
                    BratenorControl.SendActionInPage(1, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, "画线", "文本下划线", "取消勾选");
                }
            }
        }

        /// <summary>
        /// Hover always highlights a button, whether or not its toggle is on.
        /// </summary>
        private void Border_MouseEnter(object sender, MouseEventArgs e)
        {
            (sender as Border).Background = Theme.Brushes[BrushKeys.F4];
        }

        /// <summary>
        /// A button whose toggle is on keeps F4 when the pointer leaves. For example, with bold on,
        /// leaving BoldBorder keeps it highlighted, while leaving it with bold off returns it to
        /// F1.
        /// </summary>
        private void Border_MouseLeave(object sender, MouseEventArgs e)
        {
            Border border = sender as Border;
            if ((border == BoldBorder && _isBold)
                || (border == UnderlineBorder && _underline))
            {
                return;
            }

            (sender as Border).Background = Theme.Brushes[BrushKeys.F1];
        }

        /// <summary>
        /// Call this whenever another graphic is to be edited. The setters below change selections
        /// and check states, which raise the handlers. With _currentGraph null they return without
        /// writing back, redrawing or reporting, which is why it is assigned only after every value
        /// is loaded.
        /// </summary>
        public void SetProperties(GraphicsTextBase graphic)
        {
            _currentGraph = null;

            this.TextFontBrushKey = graphic.TextFontBrushKey;

            this.TextFontFamilyName = graphic.TextFontFamilyName;
            this.TextFontSize = graphic.TextFontSize;
            this.IsBold = graphic.TextBold;
            this.Underline = graphic.TextUnderline;
            this.TextBorderOpacity = graphic.LineOpacity;

            // Arrow markers hide both checkboxes and the border dropdown, show BackGroundTb and
            // collapse ThirdRow to zero height. Their border values aren't loaded, so those hidden
            // controls keep whatever the previous graphic left.
            if (graphic is GraphicsArrowMarkUp
                || graphic is GraphicsArrowMarkDown
                || graphic is GraphicsArrowMarker)
            {
                BackGroundCb.Visibility = Visibility.Hidden;
                BorderCb.Visibility = Visibility.Hidden;

                BorderDp.Visibility = Visibility.Hidden;
                BackGroundTb.Visibility = Visibility.Visible;
                ThirdRow.Height = new GridLength(0);
            }
            else
            {
                // Restores the 32-pixel row and the border controls, which an earlier arrow marker
                // may have hidden.
                ThirdRow.Height = new GridLength(32);
                BackGroundTb.Visibility = Visibility.Hidden;
                BackGroundCb.Visibility = Visibility.Visible;
                BorderCb.Visibility = Visibility.Visible;

                BorderDp.Visibility = Visibility.Visible;

                this.BorderVisible = graphic.BorderVisible;
                this.BorderBrushKey = graphic.LineBrushKey;
                this.LineThickness = (int)graphic.LineThickness;
                this.DashLineType = graphic.DashLineType;
            }

            // Background values are loaded for every graphic, including arrow markers whose
            // background checkbox is hidden.
            this.BackgroundVisible = graphic.BackgroundVisible;
            this.TextBackgroundBurshKey = graphic.BackgroundBrushKey;
            this.TextBackgroundOpacity = graphic.BackgroundOpacity;

            // Only from here on do control events write to this graphic.
            _currentGraph = graphic;
        }
    }
}
