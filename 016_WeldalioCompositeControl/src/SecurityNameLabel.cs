/*
 * Shows a security's name in a table cell, with a right-hand strip holding a bell, an optional
 * mark and an optional memo tag. Everything is driven by CellDataText: its change callback writes
 * and measures the name, passes the security on to the bell, shows or hides the mark and the memo
 * tag, then calls AjustShow and raises CellDataTextChanged. The mark grid and the memo tag are
 * built lazily on first need and added to ChildrenDockPanel, which sits in MainGrid's auto-width
 * column beside the name. One static popup is shared by every label and opens while the pointer is
 * over a memo tag. The Set*Property pairs let callers style the inner parts, either with a fixed
 * value or with a resource key.
 */
using Weldalio.Core;
using GalvoLin;
using GalvoLin.Abstractions;
using Weldalio.Sdk;
using Weldalio.Sdk.StockWarn;
using PageNames = Weldalio.Context.Misc.PageNames;
using Weldalio.UI;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media.Animation;
using System.Windows.Shapes;

namespace Weldalio.CompositeControl
{
    [ContentProperty("VisualTree")]
    public class SecurityNameLabel : UserControl
    {
        private double _nameLength = 67;//名字长度
        /// <summary>
        /// Width of the memo tag as counted in NameLabelVirtualWidth. It is re-measured from the
        /// title text, or fixed at 14 when the title is empty.
        /// </summary>
        private double _noteLenth = 14;

        /// <summary>Raised after a new CellDataText is shown (its name and note measured).</summary>
        public event Action CellDataTextChanged;

        /// <summary>
        /// The width the name needs to show whole: its left margin, the measured name and, while
        /// shown, the memo tag.
        /// </summary>
        public double NameLabelVirtualWidth
        {
            // Example: margin 7, a measured name of 60 and a shown memo tag of 14 give 81. With
            // the tag hidden, the result is 67.
            get { return ParentSecurityNamePanel.Margin.Left + _nameLength + (_isShowNote ? _noteLenth : 0); }
        }

        /// <summary>
        /// One star row. Column 0 is star-sized for the name and column 1 is auto-sized for the
        /// right-hand strip.
        /// </summary>
        public Grid MainGrid = new Grid();
        public AnimatableBell bell = new AnimatableBell() { HorizontalAlignment = HorizontalAlignment.Right, Visibility = Visibility.Collapsed };

        
        /// <summary>
        /// Every child docks right, so each child added later sits left of the earlier ones. The
        /// bell, added first, stays outermost.
        /// </summary>
        private DockPanel ChildrenDockPanel = new DockPanel() { HorizontalAlignment = HorizontalAlignment.Right, VerticalAlignment = VerticalAlignment.Center};
        private DockPanel NameDockPanel = new DockPanel() { HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Center, LastChildFill = true };
        /// <summary>
        /// The 7 left margin counts in NameLabelVirtualWidth. WordEllipsis trims the name when
        /// column 0 is narrower than the text.
        /// </summary>
        private TextBlock ParentSecurityNamePanel = new TextBlock() { VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(7, 0, 0, 0), TextTrimming = TextTrimming.WordEllipsis };
        /// <summary>
        /// Inner content of txt_Note: either the memo title text or a fallback glyph grid.
        /// InitTxtNotesBorder places it inside txt_Note.
        /// </summary>
        private Label lbl_Note = new Label() { HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center, VerticalContentAlignment = System.Windows.VerticalAlignment.Center, Padding = ThickNessHelper.zero };

        private Grid check_label_border_item;
        private Label check_text_item;
        /// <summary>
        /// Static, so every label shares one popup. The first InitTxtNotesBorder call creates it,
        /// and each hover re-targets it at the hovered tag.
        /// </summary>
        private static DiyToolTipPopup ToolTipPopup;
        private Path path;
        private Label txt_Note;

        /// <summary>
        /// WPF runs the callback only when a different value is set, so assigning the same CellData
        /// instance again does not refresh the label.
        /// </summary>
        public static DependencyProperty CellDataTextProperty=
            DependencyProperty.Register("CellDataText", typeof(CellData), typeof(SecurityNameLabel), new FrameworkPropertyMetadata(new CellData("",BrushKeys.Transparent), new PropertyChangedCallback(OnCellDataTextPropertyChanged)));
        public CellData CellDataText
        {
            get
            {
                return (CellData)GetValue(CellDataTextProperty);
            }

            set
            {
                SetValue(CellDataTextProperty, value);
            }
        }

        
        public static DependencyProperty IsSecurityHeaderProperty;
        public bool IsSecurityHeader { get; set; }

        public static DependencyProperty IsMiniAppProperty = DependencyProperty.Register("IsMiniApp", typeof(bool), typeof(SecurityNameLabel), new FrameworkPropertyMetadata(false, new PropertyChangedCallback(OnIsSecurityHeaderPropertyChanged)));
        public bool IsMiniApp
        {
            get
            {
                return (bool)GetValue(IsMiniAppProperty);
            }

            set
            {
                SetValue(IsMiniAppProperty, value);
                OnIsSecurityHeaderPropertyChanged(this, new DependencyPropertyChangedEventArgs());
            }
        }

        private bool _isMainContractor = false;
        public bool IsMainContractor
        {
            get
            {
                return _isMainContractor;
            }

            set
            {
                _isMainContractor = value;
            }
        }

        /// <summary>
        /// Resizes and bell warning changes both lead to AjustShow. The name panel gets the higher
        /// z-index, so where the two panels overlap, the name draws over the strip.
        /// </summary>
        public SecurityNameLabel():base()
        {

            this.SizeChanged += SecurityNameLabel_SizeChanged;
            bell.WarningShowChanged += Bell_WarningShowChanged;

            NameDockPanel.Children.Add(ParentSecurityNamePanel);
            DockPanel.SetDock(ParentSecurityNamePanel, Dock.Left);

            MainGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(100,  GridUnitType.Star) });
            MainGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(100,  GridUnitType.Star) });
            // For Auto the 100 is ignored: column 1 sizes to the strip's content and column 0
            // takes the rest.
            MainGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(100,  GridUnitType.Auto) });
            MainGrid.Children.Add(NameDockPanel);

            DockPanel.SetDock(bell, Dock.Right);
            ChildrenDockPanel.Children.Add(bell);
            Grid.SetRow(ChildrenDockPanel, 0);
            Grid.SetColumn(ChildrenDockPanel, 1);
            MainGrid.Children.Add(ChildrenDockPanel);

            Panel.SetZIndex(ChildrenDockPanel, 1);
            Panel.SetZIndex(NameDockPanel, 2);
            Grid.SetRow(NameDockPanel, 0);
            Grid.SetColumn(NameDockPanel, 0);

            this.Content = MainGrid;
            
            bell.FromPage = PageNames.FavouritesPage;
            bell.WarningShowChanged += Bell_WarningShowChanged;
        }

        private bool _isShowMark = false;
        private bool _isShowNote = false;
        private void Bell_WarningShowChanged(bool obj)
        {
            AjustShow();
        }

        private void SecurityNameLabel_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            AjustShow();
        }

        /// <summary>
        /// Runs after resizes, bell warning changes and every CellDataText update, and leaves the
        /// right-hand strip visible each time.
        /// </summary>
        private void AjustShow()
        {
            ChildrenDockPanel.Visibility = Visibility.Visible;

        }
        
        public Security _security = Security.BadSecurity;
        /// <summary>
        /// The setter forwards the value to the bell so the bell tracks the same security; it
        /// starts as Security.BadSecurity.
        /// </summary>
        public Security security
        {
            get { return _security; }
            set {
                _security = value;
                bell.Security = _security;
            }
        }
        
        
        // section  属性设置-------------------------------------------------------
        public void SetSecurityNameValueProperty(DependencyProperty dependencyProperty, object name)
        {
            if (this.ParentSecurityNamePanel == null)
            {
                ParentSecurityNamePanel = new TextBlock() { VerticalAlignment = VerticalAlignment.Center};
            }
            ParentSecurityNamePanel.SetValue(dependencyProperty, name);
        }
        public void SetSecurityNameResourceProperty(DependencyProperty dependencyProperty, object name)
        {
            if (this.ParentSecurityNamePanel == null)
            {
                ParentSecurityNamePanel = new TextBlock() { VerticalAlignment = VerticalAlignment.Center, TextTrimming = TextTrimming.WordEllipsis};
            }
            ParentSecurityNamePanel.SetResourceReference(dependencyProperty, name);
        }
        public void SetMainContractorValueProperty(DependencyProperty dependencyProperty, object name)
        {
        }
        public void SetMainContractorTextValueProperty(DependencyProperty dependencyProperty, object name)
        {
        }
        public void SetBellValueProperty(DependencyProperty dependencyProperty, object name)
        {
            if (this.bell == null)
            {
                bell = new AnimatableBell()
                {
                    HorizontalAlignment = HorizontalAlignment.Right, Visibility = Visibility.Collapsed
                };
            }

            bell.SetValue(dependencyProperty, name);
        }
        public void SetBellResourceProperty(DependencyProperty dependencyProperty, object name)
        {
            if (this.bell == null)
            {
                bell = new AnimatableBell()
                {
                    HorizontalAlignment = HorizontalAlignment.Right,
                    Visibility = Visibility.Collapsed
                };
            }
            bell.SetResourceReference(dependencyProperty, name);
        }
        /// <summary>
        /// InitTxtNotesBorder runs first, so this can be called before any CellDataText arrives;
        /// the memo tag is then created collapsed.
        /// </summary>
        public void SetTxtNoteResourceProperty(DependencyProperty dependencyProperty, object name)
        {
            InitTxtNotesBorder();
            txt_Note.SetResourceReference(dependencyProperty, name);
        }
        public void SetTxtNoteValueProperty(DependencyProperty dependencyProperty, object name)
        {
            InitTxtNotesBorder();
            txt_Note.SetValue(dependencyProperty, name);
        }
        public void SetChildrenPanelResourceProperty(DependencyProperty dependencyProperty,object name)
        {
            ChildrenDockPanel.SetResourceReference(dependencyProperty, name);
        }
        public void SetChildrenPanelValueProperty(DependencyProperty dependencyProperty, object name)
        {
            ChildrenDockPanel.SetValue(dependencyProperty, name);
        }
        public void SetCheckNumBorderResourceProperty(DependencyProperty dependencyProperty, object name)
        {
            // InitCheckNumBorder runs first, so the mark grid exists, still collapsed, even if no
            // CellData has asked for a mark yet.
            InitCheckNumBorder();
            check_label_border_item.SetResourceReference(dependencyProperty, name);
        }
        public void SetCheckNumBorderValueProperty(DependencyProperty dependencyProperty, object name)
        {
            InitCheckNumBorder();
            check_label_border_item.SetValue(dependencyProperty, name);
        }
        /// <summary>
        /// Does nothing once the grid exists. Otherwise it builds a collapsed grid with a 10x13
        /// background path at z-index 1 and a bold centred label above it at z-index 100; the
        /// change callback puts a smaller 6x7 glyph into that label. The grid joins
        /// ChildrenDockPanel when first built, so its place beside txt_Note depends on which of the
        /// two was created first.
        /// </summary>
        public void InitCheckNumBorder()
        {
            if (this.check_label_border_item==null)
            {
                check_label_border_item = new Grid
                {
                    HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
                    Visibility = Visibility.Collapsed,
                    Margin = new Thickness(2, 0, 2, 0),
                    VerticalAlignment=VerticalAlignment.Center
                };
                check_label_border_item.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(100, GridUnitType.Star) });
                check_label_border_item.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(100, GridUnitType.Star) });
                check_text_item = new Label
                {
                    HorizontalContentAlignment = HorizontalAlignment.Center,
                    VerticalContentAlignment = VerticalAlignment.Center,
                    HorizontalAlignment = HorizontalAlignment.Center,
              
                    VerticalAlignment = VerticalAlignment.Center,
                    Margin = new Thickness(0, 0, 0, 0),
                    FontWeight = FontWeights.Bold
                };
                check_text_item.SetFontSizeKey(FontKeys.Smaller);
                
                DockPanel.SetDock(check_label_border_item, Dock.Right);
                ChildrenDockPanel.Children.Add(check_label_border_item);
                // The background path gets no fill here; the change callback sets it from
                // extra.foreground_key.
                path = NumDicCollection.GetFlagPath("M0,0 L10,0 L10,13 L5,11 L0,13 z");
                path.Width = 10 ;
                path.Height = 13;
                path.Margin = new Thickness(0, 2, 0, 0);

                Grid.SetRow(check_text_item, 0);
                Grid.SetColumn(check_text_item, 0);
                Panel.SetZIndex(check_text_item, 100);

                Panel.SetZIndex(path, 1);
                Grid.SetRow(path, 0);
                Grid.SetColumn(path, 0);
                check_label_border_item.Children.Add(path);
                check_label_border_item.Children.Add(check_text_item);
                
            }

        }
        
        /// <summary>
        /// Builds the collapsed memo tag only once. The shared popup is created only if no earlier
        /// label made it. Removing the handlers before adding them keeps each one subscribed a
        /// single time.
        /// </summary>
        public void InitTxtNotesBorder()
        {
            if (this.txt_Note==null)
            {
                txt_Note = new Label() { Visibility = Visibility.Collapsed, HorizontalAlignment = HorizontalAlignment.Center, VerticalContentAlignment = System.Windows.VerticalAlignment.Center, VerticalAlignment = System.Windows.VerticalAlignment.Center, Padding = ThickNessHelper.zero, FontSize = 12 };
                txt_Note.SetForegroundKey(BrushKeys.DataFieldValue);
                DockPanel.SetDock(txt_Note, Dock.Right);
                ChildrenDockPanel.Children.Add(txt_Note);
                if (ToolTipPopup==null)
                {
                    ToolTipPopup = new DiyToolTipPopup()
                    {
                        IsOpen = false,
                        Width = 331,
                        MaxHeight = 112
                    };
                    // StaysOpen is true, so WPF does not close the popup on an outside click; only
                    // the MouseLeave handler closes it.
                    ToolTipPopup.Placement = PlacementMode.Bottom;// 所有备忘录提示气泡都从下方出现
                    ToolTipPopup.StaysOpen = true;
                }
                lbl_Note.SetFontSizeKey(FontKeys.Smaller);
                lbl_Note.SetForegroundKey(BrushKeys.DataFieldValue);
                txt_Note.Content = lbl_Note;
                txt_Note.MouseEnter -= Txt_Note_MouseEnter;
                txt_Note.MouseEnter += Txt_Note_MouseEnter;
                txt_Note.MouseLeave -= Txt_Note_MouseLeave;
                txt_Note.MouseLeave += Txt_Note_MouseLeave;

            }
        }
        private void Txt_Note_MouseLeave(object sender, MouseEventArgs e)
        {
            // Closes the shared popup whichever label opened it.
            if (ToolTipPopup!=null)
            {
                ToolTipPopup.IsOpen = false;
            }
        }
        private void Txt_Note_MouseEnter(object sender, MouseEventArgs e)
        {
            // Opens only when the last entry of StickyNotes has non-empty Content. The
            // null-conditional chain turns a missing note, list or entry into a null check instead
            // of an exception. The whole CellData is handed to the popup.
            if (!String.IsNullOrEmpty(CellDataText?.Lbl_StickyNote?.StickyNotes?.LastOrDefault()?.Content) && ToolTipPopup != null)
            {

                ToolTipPopup.Set_PopupValue(CellDataText);
                ToolTipPopup.PlacementTarget = txt_Note;

                ToolTipPopup.IsOpen = true;
            }
        }
        private void Txt_NotePositionRightNotTop()
        {
        }
        // section  设置属性变化触发方法
        private static void OnIsMiniAppPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {

        }
        
        private static void OnIsSecurityHeaderPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
        }
       
        /// <summary>
        /// Everything runs inside a try with an empty catch. An exception stops the update partway:
        /// earlier steps stay applied and CellDataTextChanged is not raised.
        /// </summary>
        private static void OnCellDataTextPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                var t_securitylabel = obj as SecurityNameLabel;
                CellData t_cellData = t_securitylabel.CellDataText;
                t_securitylabel.ParentSecurityNamePanel.Text = t_cellData.value;
                // The foreground key must be applied before the measurement below, because the
                // measurement reads this panel's Foreground and FontSize.
                t_securitylabel.ParentSecurityNamePanel.SetForegroundKey(t_cellData?.foreground_key);
                t_securitylabel.security = t_cellData.security;
                // The text is measured at its full width rather than the trimmed width;
                // NameLabelVirtualWidth adds the margin and the memo tag to this.
                t_securitylabel._nameLength = Helpers.MakeFormattedText(t_cellData.value, t_securitylabel.ParentSecurityNamePanel.Foreground, t_securitylabel.ParentSecurityNamePanel.FontSize).Width;
                string flag = t_cellData.extra?.value;
                // A null, empty or "-1" extra value means no mark. Any other value shows the mark
                // and is used as the key that picks the glyph placed inside it.
                if (flag != "-1" && (!String.IsNullOrEmpty(flag)))
                {
                    t_securitylabel.InitCheckNumBorder();
                    DockPanel.SetDock(t_securitylabel.check_label_border_item, Dock.Right);

                    // Colours change only when extra carries a brush key. Otherwise the text and
                    // background keep whatever they had before.
                    if (t_cellData.extra?.foreground_key != null)
                    {
                        t_securitylabel.check_text_item.SetForegroundKey(BrushKeys.F1);
                        
                        t_securitylabel.path.SetResourceReference(Shape.FillProperty, t_cellData.extra?.foreground_key);
                    }

                    Path t_path = NumDicCollection.GetFlagPath(NumDicCollection.NumDic[flag.ToString()]);
                    t_path.Width = 6;
                    t_path.Height = 7;
                    t_securitylabel.check_text_item.Content = t_path;
                    // The mark hides the memo tag here, but the memo block below can show it again
                    // when the note's title is visible, so both may end up shown.
                    if (t_securitylabel.txt_Note!=null)
                    {
                        t_securitylabel.txt_Note.Visibility= Visibility.Collapsed;
                        t_securitylabel._isShowNote = false;
                    }
                    t_securitylabel.check_label_border_item.Visibility = Visibility.Visible;
                    t_securitylabel._isShowMark = true;
                }
                else
                {
                    // With no mark requested, the grid is collapsed only if an earlier update
                    // created it.
                    if (t_securitylabel.check_label_border_item!=null)
                    {
                        t_securitylabel.check_label_border_item.Visibility = Visibility.Collapsed;
                        t_securitylabel._isShowMark = false;
                    }
                   
                }
                // The memo tag only appears when the note's title is set to show. In every other
                // case it is collapsed.
                if (t_cellData.Lbl_StickyNote != null && t_cellData.Lbl_StickyNote.TitleVisible)
                {
                    /*
                     * 备忘录文字截取内容
                    */

                    if (t_securitylabel.txt_Note==null)
                    {
                        t_securitylabel.InitTxtNotesBorder();
                    }
                    // Four or more characters are cut to the first four, for example "Earnings"
                    // becomes "Earn". The width is then measured from lbl_Note's foreground and
                    // font size.
                    if (t_cellData.Lbl_StickyNote.Title != null && t_cellData.Lbl_StickyNote.Title.Length >= 4)
                    {
                        t_securitylabel.lbl_Note.Content = t_cellData.Lbl_StickyNote?.Title.Substring(0, 4);
                        t_securitylabel.txt_Note.Margin = new Thickness(0,0,0,0);
                        t_securitylabel._noteLenth = Helpers.MakeFormattedText(t_cellData.Lbl_StickyNote?.Title.Substring(0, 4), t_securitylabel.lbl_Note.Foreground, t_securitylabel.lbl_Note.FontSize).Width;

                    }
                    else if (!String.IsNullOrEmpty(t_cellData.Lbl_StickyNote.Title))
                    {
                        t_securitylabel.lbl_Note.Content = t_cellData.Lbl_StickyNote.Title;
                        t_securitylabel.txt_Note.Margin = new Thickness(0,0,0,0);
                        t_securitylabel._noteLenth = Helpers.MakeFormattedText( t_cellData.Lbl_StickyNote.Title, t_securitylabel.lbl_Note.Foreground, t_securitylabel.lbl_Note.FontSize).Width;

                    }
                    else
                    {

                        // For an empty or null title, a fallback glyph is drawn instead: a
                        // background path filled with the SecurityName brush and the "T" glyph
                        // centred on top. Its width is fixed at 14, with a top margin of 4.
                        Path t_path_back = NumDicCollection.GetFlagPath("M0,0 L10,0 L10,13 L5,11 L0,13 z");
                        t_path_back.SetResourceReference(Shape.FillProperty, BrushKeys.SecurityName);
                        Path t_path_fore = NumDicCollection.GetFlagPath(NumDicCollection.NumDic["T"]);
                        t_path_back.Width = 10;
                        t_path_back.Height = 13;
                        t_path_fore.Width = 6;
                        t_path_fore.Height = 7;
                        Label t_empty = new Label()
                        {
                            Content = t_path_fore,
                            HorizontalContentAlignment = HorizontalAlignment.Center,
                            VerticalContentAlignment = VerticalAlignment.Center,
                            HorizontalAlignment = HorizontalAlignment.Center,

                            VerticalAlignment = VerticalAlignment.Center
                        };
                        t_securitylabel.lbl_Note.Content = NumDicCollection.GetFlagGrid(t_empty, t_path_back);
                        t_securitylabel.txt_Note.Margin = new Thickness(0,4,0,0);
                        t_securitylabel._noteLenth = 14;

                    }
                    t_securitylabel.txt_Note.Visibility = Visibility.Visible;
                    t_securitylabel._isShowNote = true;
                    // The tag is hidden again when the last note's content and the title are both
                    // empty. So the fallback glyph shows only when the title is empty but the last
                    // note has content.
                    if (String.IsNullOrEmpty(t_securitylabel.CellDataText?.Lbl_StickyNote?.StickyNotes?.LastOrDefault()?.Content)&& String.IsNullOrEmpty(t_securitylabel.CellDataText?.Lbl_StickyNote?.Title))
                    {
                        t_securitylabel.txt_Note.Visibility = Visibility.Collapsed;
                        t_securitylabel._isShowNote = false;
                    }
                }
                else
                {
                    // A title that is not visible, or a missing sticky note, hides the tag only if
                    // it was already created.
                    if (t_securitylabel.txt_Note!=null)
                        {
                        t_securitylabel.txt_Note.Visibility = Visibility.Collapsed;
                        t_securitylabel._isShowNote = false;
                    }
                }
                // Runs last, so CellDataTextChanged subscribers read the new _nameLength and
                // _noteLenth through NameLabelVirtualWidth.
                t_securitylabel.AjustShow();
                t_securitylabel.CellDataTextChanged?.Invoke();
            }
            catch
            {

            }
        }
        
    }
}
