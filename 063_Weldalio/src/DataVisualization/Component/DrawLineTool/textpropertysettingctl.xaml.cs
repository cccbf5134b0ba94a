/*
 * Edits the text, border and background settings of one chart drawing (a GraphicsBase) through
 * combo boxes, toggle borders, check boxes and colour buttons. SetProperties loads a graphic's
 * values through the public properties, whose setters copy each value into a backing field and
 * onto its control. Only at the end does it bind the graphic to _currentGraph. After that, each
 * control's change handler writes the new value onto the bound graphic, calls
 * ChartFunction.RefreshDrawing and reports the change through BratenorControl.SendActionInPage.
 * Arrow marker graphics get a reduced layout, in which the background colour also drives the line
 * colour.
 */
namespace Weldalio.DataVisualization.Component.DrawLineTool {
    using Weldalio.Bratenor;
    using Weldalio.CompositeControl;
    using Weldalio.Sdk;
    using Weldalio.UI;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Input;
    using System.Windows.Media;
    
    public partial class TextPropertySettingCtl : System.Windows.Controls.UserControl {
        
        /// <summary>
        /// Page category passed first to each SendActionInPage call in this class, together with a
        /// three-part string label that names the changed setting and the action.
        /// </summary>
        private const int RightColumnPageCategory = 28673;
        
        /// <summary>
        /// Graphic the controls edit. It is null until SetProperties finishes, and every change
        /// handler does nothing while it is null, so programmatic updates of the controls never
        /// write back to a graphic.
        /// </summary>
        private GraphicsBase _currentGraph;
        
        /// <summary>
        /// Backing fields hold the values loaded by SetProperties. The change handlers write to the
        /// graphic rather than here, so apart from _isBold and _underline, which the toggle
        /// handlers flip, these fields keep the loaded value.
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
        /// Font choices for FontFamilyCbb. The keys are what the TextFontFamilyName setter matches
        /// against and assigns as SelectedValue.
        /// </summary>
        private Dictionary<string, string> FontNameDic = new Dictionary<string, string>() {
            { "SimSun", "宋体" },
            { "SimHei", "黑体" },
            { "KaiTi", "楷体" },
            { "FangSong", "仿宋" }
        };
        
        /// <summary>
        /// Offered font sizes, keyed by double so a size read from the graphic is looked up
        /// exactly: 12 matches, while 12.5 or 18 does not. FontSizeCbb_SelectionChanged unboxes
        /// SelectedValue as double, which relies on these keys being doubles.
        /// </summary>
        private Dictionary<double, string> FontSizeDic = new Dictionary<double, string>() {
            { 10d, "10" },
            { 12d, "12" },
            { 14d, "14" },
            { 16d, "16" },
            { 20d, "20" },
            { 24d, "24" },
            { 28d, "28" },
            { 32d, "32" }
        };
        
        public string TextFontFamilyName {
            get {
                return this._textFontFamilyName;
            }
            set {
                // The name is stored even when it is not offered. A null or empty name leaves the
                // combo box untouched. Any SelectionChanged this causes reaches
                // FontFamilyCbb_SelectionChanged, which writes to the graphic only once
                // _currentGraph is set.
                this._textFontFamilyName = value;
                if ((string.IsNullOrEmpty(value) == false)) {
                    if (this.FontNameDic.ContainsKey(value)) {
                        this.FontFamilyCbb.SelectedValue = value;
                    }
                    else {
                        // A name outside FontNameDic, e.g. "Arial", stays "Arial" in the field
                        // while the combo box shows SimSun.
                        this.FontFamilyCbb.SelectedValue = "SimSun";
                    }
                }
            }
        }
        
        public string TextFontBrushKey {
            get {
                return this._textFontBrushKey;
            }
            set {
                this._textFontBrushKey = value;
                this.FontColorSelectCtl.BrushKey = value;
            }
        }
        
        public double TextFontSize {
            get {
                return this._textFontSize;
            }
            set {
                this._textFontSize = value;
                // An unlisted size such as 18 is kept in the field, but the combo box keeps its
                // previous selection.
                if (this.FontSizeDic.ContainsKey(value)) {
                    this.FontSizeCbb.SelectedValue = value;
                }
            }
        }
        
        public bool IsBold {
            get {
                return this._isBold;
            }
            set {
                this._isBold = value;
                // F4 marks bold as on and F1 as off; Border_MouseLeave reads the same field to
                // decide whether to clear the hover highlight. The setter does not touch the
                // graphic; BoldBorder_MouseDown does that.
                if (value) {
                    this.BoldBorder.Background = Theme.Brushes[BrushKeys.F4];
                    this._isBold = true;
                }
                else {
                    this.BoldBorder.Background = Theme.Brushes[BrushKeys.F1];
                    this._isBold = false;
                }
            }
        }
        
        public bool Underline {
            get {
                return this._underline;
            }
            set {
                // Same F4/F1 highlight rule as IsBold, and it likewise leaves the graphic alone.
                if (value) {
                    this.UnderlineBorder.Background = Theme.Brushes[BrushKeys.F4];
                }
                else {
                    this.UnderlineBorder.Background = Theme.Brushes[BrushKeys.F1];
                }
                this._underline = value;
            }
        }
        
        public string BorderBrushKey {
            get {
                return this._brushKey;
            }
            set {
                this._brushKey = value;
                // The border colour shares the graphic's LineBrushKey: SetProperties loads it from
                // there, and LineColorAndOpacityBtn_BrushKeyChangedEvent writes it back there.
                this.LineColorAndOpacityBtn.BrushKey = value;
            }
        }
        
        public double TextBorderOpacity {
            get {
                return this._textBorderOpacity;
            }
            set {
                this._textBorderOpacity = value;
                this.LineColorAndOpacityBtn.BrushOpacity = value;
            }
        }
        
        public int LineThickness {
            get {
                return this._lineThickness;
            }
            set {
                this._lineThickness = value;
                this.LineThicknessCtl.LineThickness = value;
            }
        }
        
        public int DashLineType {
            get {
                return this._dashLineType;
            }
            set {
                this._dashLineType = value;
                this.LineTypeCtl.LineType = value;
            }
        }
        
        public bool BorderVisible {
            get {
                return this._borderVisible;
            }
            set {
                this._borderVisible = value;
                // Assigning a different IsChecked raises the check box's Checked or Unchecked
                // event. The same holds for BackgroundVisible, and those handlers act only once
                // _currentGraph is bound.
                this.BorderCb.IsChecked = value;
            }
        }
        
        public bool BackgroundVisible {
            get {
                return this._backgroundVisible;
            }
            set {
                this._backgroundVisible = value;
                this.BackGroundCb.IsChecked = value;
            }
        }
        
        public string TextBackgroundBurshKey {
            get {
                return this._backgroundBrushKey;
            }
            set {
                this._backgroundBrushKey = value;
                this.MosaicBtn.BrushKey = value;
            }
        }
        
        public double TextBackgroundOpacity {
            get {
                return this._textBackgroundOpacity;
            }
            set {
                this._textBackgroundOpacity = value;
                this.MosaicBtn.ColorOpacity = value;
            }
        }

        public TextPropertySettingCtl() {
            this.InitializeComponent();
            // ItemsSource and the first SelectedIndex are set before any handler is attached, so
            // this initial selection reaches no handler. Later control events do reach the
            // handlers, which stay inert until SetProperties binds a graphic.
            this.FontFamilyCbb.ItemsSource = this.FontNameDic;
            this.FontFamilyCbb.SelectedIndex = 0;
            this.FontSizeCbb.ItemsSource = this.FontSizeDic;
            this.FontSizeCbb.SelectedIndex = 0;
            this.FontColorSelectCtl.FontBrushKeyChangedEvent += FontColorSelectCtl_FontBrushKeyChangedEvent;
            this.FontFamilyCbb.SelectionChanged += FontFamilyCbb_SelectionChanged;
            this.FontSizeCbb.SelectionChanged += FontSizeCbb_SelectionChanged;
            this.LineColorAndOpacityBtn.BrushKeyChangedEvent += LineColorAndOpacityBtn_BrushKeyChangedEvent;
            this.LineColorAndOpacityBtn.OpacityChangedEvent += LineColorAndOpacityBtn_OpacityChangedEvent;
            this.LineThicknessCtl.LineThicknessChangedEvent += LineThicknessCtl_LineThicknessChangedEvent;
            this.LineTypeCtl.LineTypeChangedEvent += LineTypeCtl_LineTypeChangedEvent;
            this.MosaicBtn.BrushKeyChangedEvent += MosaicBtn_BrushKeyChangedEvent;
            this.MosaicBtn.OpacityChangedEvent += MosaicBtn_OpacityChangedEvent;
        }

        /// <summary>
        /// The change handlers share one order: return when no graphic is bound, copy the new value
        /// onto the graphic, redraw through its ChartFunction, then report the change with a label
        /// naming the setting.
        /// </summary>
        private void FontColorSelectCtl_FontBrushKeyChangedEvent(FontColorSelectButton arg1, string brushKey) {
            if((this._currentGraph != null)) {
                this._currentGraph.TextFontBrushKey = brushKey;
                this._currentGraph.ChartFunction.RefreshDrawing();
                BratenorControl.SendActionInPage(RightColumnPageCategory, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, new string[] {
                            "画线",
                            "文本颜色",
                            "修改"});
            }
        }
        
        private void FontFamilyCbb_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            if((this._currentGraph != null)) {
                // Needs a current selection; the selected key's string form becomes the graphic's
                // font name.
                this._currentGraph.TextFontFamilyName = this.FontFamilyCbb.SelectedValue.ToString();
                this._currentGraph.ChartFunction.RefreshDrawing();
                BratenorControl.SendActionInPage(RightColumnPageCategory, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, new string[] {
                            "画线",
                            "字体",
                            "修改"});
            }
        }
        
        private void FontSizeCbb_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            if((this._currentGraph != null)) {
                // The unboxing cast needs a selection whose value is one of FontSizeDic's double
                // keys.
                this._currentGraph.TextFontSize = ((double)(this.FontSizeCbb.SelectedValue));
                this._currentGraph.ChartFunction.RefreshDrawing();
                BratenorControl.SendActionInPage(RightColumnPageCategory, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, new string[] {
                            "画线",
                            "字体大小",
                            "修改"});
            }
        }
        
        private void LineColorAndOpacityBtn_BrushKeyChangedEvent(ColorAndOpacityButton arg1, string brushKey) {
            if((this._currentGraph != null)) {
                // The border colour goes to the graphic's LineBrushKey, and the border opacity
                // handler below writes LineOpacity.
                this._currentGraph.LineBrushKey = brushKey;
                this._currentGraph.ChartFunction.RefreshDrawing();
                BratenorControl.SendActionInPage(RightColumnPageCategory, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, new string[] {
                            "画线",
                            "文本边框颜色",
                            "修改"});
            }
        }
        
        private void LineColorAndOpacityBtn_OpacityChangedEvent(ColorAndOpacityButton arg1, double opacity) {
            if((this._currentGraph != null)) {
                this._currentGraph.LineOpacity = opacity;
                this._currentGraph.ChartFunction.RefreshDrawing();
                BratenorControl.SendActionInPage(RightColumnPageCategory, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, new string[] {
                            "画线",
                            "文本边框透明度",
                            "修改"});
            }
        }
        
        private void LineTypeCtl_LineTypeChangedEvent(LineTypeSelectButton arg1, int lineType) {
            if((this._currentGraph != null)) {
                this._currentGraph.DashLineType = lineType;
                this._currentGraph.ChartFunction.RefreshDrawing();
                BratenorControl.SendActionInPage(RightColumnPageCategory, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, new string[] {
                            "画线",
                            "文本边框虚线类型",
                            "修改"});
            }
        }
        
        private void LineThicknessCtl_LineThicknessChangedEvent(LineThicknessSelectButton arg1, int lineThickness) {
            if((this._currentGraph != null)) {
                this._currentGraph.LineThickness = lineThickness;
                this._currentGraph.ChartFunction.RefreshDrawing();
                BratenorControl.SendActionInPage(RightColumnPageCategory, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, new string[] {
                            "画线",
                            "文本边框粗细",
                            "修改"});
            }
        }
        
        private void MosaicBtn_BrushKeyChangedEvent(MosaicColorAndOpacityButton arg1, string brushKey) {
            if((this._currentGraph != null)) {
                this._currentGraph.BackgroundBrushKey = brushKey;
                // Arrow markers have no border controls in their layout, so their line colour is
                // set equal to the background colour picked here. Other graphics keep a separate
                // line colour.
                if ((this._currentGraph is GraphicsArrowMarkDown) || (this._currentGraph is GraphicsArrowMarker) || (this._currentGraph is GraphicsArrowMarkUp)) {
                    this._currentGraph.LineBrushKey = brushKey;
                }
                this._currentGraph.ChartFunction.RefreshDrawing();
                BratenorControl.SendActionInPage(RightColumnPageCategory, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, new string[] {
                            "画线",
                            "文本背景颜色",
                            "修改"});
            }
        }
        
        private void MosaicBtn_OpacityChangedEvent(MosaicColorAndOpacityButton arg1, double opacity) {
            if((this._currentGraph != null)) {
                this._currentGraph.BackgroundOpacity = opacity;
                this._currentGraph.ChartFunction.RefreshDrawing();
                BratenorControl.SendActionInPage(RightColumnPageCategory, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, new string[] {
                            "画线",
                            "文本背景透明度",
                            "修改"});
            }
        }
        
        private void BoldBorder_MouseDown(object sender, MouseButtonEventArgs e) {
            if((this._currentGraph != null)) {
                // Flips the field directly rather than through IsBold, then updates the graphic
                // and repaints here. Example: with _isBold false, a click sets it true, sets
                // TextBold true, paints F4 and reports the checked label; a second click reverses
                // all three.
                this._isBold = (this._isBold == false);
                this._currentGraph.TextBold = this._isBold;
                if(this._isBold) {
                    this.BoldBorder.Background = Theme.Brushes[BrushKeys.F4];
                    BratenorControl.SendActionInPage(RightColumnPageCategory, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, new string[] {
                                "画线",
                                "文本粗体",
                                "勾选"});
                }
                else {
                    this.BoldBorder.Background = Theme.Brushes[BrushKeys.F1];
                    BratenorControl.SendActionInPage(RightColumnPageCategory, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, new string[] {
                                "画线",
                                "文本粗体",
                                "取消勾选"});
                }
                this._currentGraph.ChartFunction.RefreshDrawing();
            }
        }
        
        private void BackGroundCb_Checked(object sender, RoutedEventArgs e) {
            if((this._currentGraph != null)) {
                this._currentGraph.BackgroundVisible = true;
                this._currentGraph.ChartFunction.RefreshDrawing();
                BratenorControl.SendActionInPage(RightColumnPageCategory, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, new string[] {
                            "画线",
                            "文本背景",
                            "勾选"});
            }
        }
        
        private void BackGroundCb_Unchecked(object sender, RoutedEventArgs e) {
            if((this._currentGraph != null)) {
                this._currentGraph.BackgroundVisible = false;
                this._currentGraph.ChartFunction.RefreshDrawing();
                BratenorControl.SendActionInPage(RightColumnPageCategory, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, new string[] {
                            "画线",
                            "文本背景",
                            "取消勾选"});
            }
        }
        
        private void BorderCb_Checked(object sender, RoutedEventArgs e) {
            if((this._currentGraph != null)) {
                this._currentGraph.BorderVisible = true;
                this._currentGraph.ChartFunction.RefreshDrawing();
                BratenorControl.SendActionInPage(RightColumnPageCategory, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, new string[] {
                            "画线",
                            "文本边框",
                            "勾选"});
            }
        }
        
        private void BorderCb_Unchecked(object sender, RoutedEventArgs e) {
            if((this._currentGraph != null)) {
                this._currentGraph.BorderVisible = false;
                this._currentGraph.ChartFunction.RefreshDrawing();
                BratenorControl.SendActionInPage(RightColumnPageCategory, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, new string[] {
                            "画线",
                            "文本边框",
                            "取消勾选"});
            }
        }
        
        private void UnderlineBorder_MouseDown(object sender, MouseButtonEventArgs e) {
            if((this._currentGraph != null)) {
                // This does not repaint UnderlineBorder. The pointer is over it, so
                // Border_MouseEnter has already painted it F4; when the pointer leaves,
                // Border_MouseLeave keeps F4 if underline is now on, or resets to F1 if it is now
                // off.
                this._underline = (this._underline == false);
                this._currentGraph.TextUnderline = this._underline;
                this._currentGraph.ChartFunction.RefreshDrawing();
                if(this._underline) {
                    BratenorControl.SendActionInPage(RightColumnPageCategory, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, new string[] {
                                "画线",
                                "文本下划线",
                                "勾选"});
                }
                else {
                    BratenorControl.SendActionInPage(RightColumnPageCategory, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, new string[] {
                                "画线",
                                "文本下划线",
                                "取消勾选"});
                }
            }
        }
        
        /// <summary>
        /// Paints the hovered Border with the same F4 brush that marks an active toggle.
        /// </summary>
        private void Border_MouseEnter(object sender, MouseEventArgs e) {
            (sender as Border).Background = Theme.Brushes[BrushKeys.F4];
        }
        
        private void Border_MouseLeave(object sender, MouseEventArgs e) {
            Border itemBorder = (sender as Border);
            // An active toggle keeps F4 so it still reads as on. With _isBold true, leaving
            // BoldBorder changes nothing, while leaving UnderlineBorder with _underline false
            // resets it to F1. Any other border always resets.
            if((((itemBorder == this.BoldBorder) 
                        && this._isBold) 
                        || ((itemBorder == this.UnderlineBorder) 
                        && this._underline))) {
                return;
            }
            (sender as Border).Background = Theme.Brushes[BrushKeys.F1];
        }
        
        /// <summary>
        /// 通过这个方法把值设置给对应的属性
        /// </summary>
        public void SetProperties(GraphicsBase graphic) {
            // Unbinds first, so every setter below, and any selection or check event it triggers,
            // updates only the controls and never writes to the previous graphic or reports an
            // action. graphic must not be null, since its properties are read without a check.
            this._currentGraph = null;
            this.TextFontBrushKey = graphic.TextFontBrushKey;
            this.TextFontFamilyName = graphic.TextFontFamilyName;
            this.TextFontSize = graphic.TextFontSize;
            this.IsBold = graphic.TextBold;
            this.Underline = graphic.TextUnderline;
            // Border opacity is loaded for every graphic, but the other border settings only in
            // the non-arrow branch. For arrows those controls keep whatever the previously loaded
            // graphic left in them.
            this.TextBorderOpacity = graphic.LineOpacity;
            // These three types must match the arrow types checked in
            // MosaicBtn_BrushKeyChangedEvent, which is where their line colour follows the
            // background colour.
            if ((graphic is GraphicsArrowMarkUp) || (graphic is GraphicsArrowMarkDown) || (graphic is GraphicsArrowMarker)) {
                this.BackGroundCb.Visibility = Visibility.Collapsed;
                this.BorderCb.Visibility = Visibility.Collapsed;
                this.BorderDp.Visibility = Visibility.Collapsed;
                this.BackGroundTb.Visibility = Visibility.Visible;
                this.ThirdRow.Height = new GridLength(0);
            }
            else {
                // Restores the full layout, with ThirdRow at 32, so that a panel reused after an
                // arrow marker shows the border controls again.
                this.ThirdRow.Height = new GridLength(32);
                this.BackGroundTb.Visibility = Visibility.Collapsed;
                this.BackGroundCb.Visibility = Visibility.Visible;
                this.BorderCb.Visibility = Visibility.Visible;
                this.BorderDp.Visibility = Visibility.Visible;
                this.BorderVisible = graphic.BorderVisible;
                this.BorderBrushKey = graphic.LineBrushKey;
                this.LineThickness = ((int)(graphic.LineThickness));
                this.DashLineType = graphic.DashLineType;
            }
            // Background settings are loaded for every graphic; for arrows this still sets the
            // collapsed background check box.
            this.BackgroundVisible = graphic.BackgroundVisible;
            this.TextBackgroundBurshKey = graphic.BackgroundBrushKey;
            this.TextBackgroundOpacity = graphic.BackgroundOpacity;
            // Binding last means the handlers become active only after every control shows this
            // graphic's values. A later call repeats the cycle for another graphic.
            this._currentGraph = graphic;
        }
    }
}
