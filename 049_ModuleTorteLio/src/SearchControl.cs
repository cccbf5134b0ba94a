/*
 * Lets the user edit a stock-selection query as a row of chips inside a rich text box, and sends
 * the joined query to sibling panels. Typed text lives in Run inlines of StrategyPargraph. Enter,
 * Space, the search icon or a typed separator turns those runs into SeachQueryItem chips.
 * NofityQuery then joins the chip values with a full-width comma, sets the title, passes the
 * string to the other IBlockStrategySecuritiesSettable panels under the nearest
 * BlockStrategyFilterBoardWidget, and marks the results as loading. The mode property switches
 * between a title view and the edit grid. Recommendation panels are filled once, from an HTTP
 * reply on the first visible load. The isAdding flag and InvokeOperation keep the TextChanged
 * handler out while the control rewrites its own paragraph.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using Weldalio.Sdk.Quotes;
using Newtonsoft.Json.Linq;
using System.Windows.Input;
using Weldalio.UI.Controls;
using Weldalio.Core;


using PageNames = Weldalio.Context.Misc.PageNames;
using NotifyType = Weldalio.Sdk.NotifyType;
using ReplyData = Weldalio.Sdk.ReplyData;
using KeyEventArgsExtension = Weldalio.Sdk.KeyEventArgsExtension;
namespace Module.TorteLio
{
    /// <summary>
    /// Sibling panels in the same layout reach this control through the three interfaces: they push
    /// a query through set_query and a result state through GridResult. Both securities setters do
    /// nothing.
    /// </summary>
    class SearchControl:UserControl,IBlockStrategySettable,IBlockStrategySecuritiesSettable,IResultSettable
    {
        /// <summary>
        /// Padding used while the paragraph holds at least one chip; OnInputTextChanged and every
        /// chip-creating method switch back to it.
        /// </summary>
        static private Thickness InputBoxDefautPadding = new Thickness(0, 2, 100, 2);
        /// <summary>
        /// Padding used when every inline is a plain Run, including an empty paragraph; it differs
        /// only by a larger top inset (6 instead of 2).
        /// </summary>
        static private Thickness InputBoxEmptyPadding = new Thickness(0, 6, 100, 2);
        private const string tip_inputing = "输入选股条件";
        /// <summary>
        /// Height of every created chip; it matches the 24 used for the end helper label.
        /// </summary>
        private const double ItemHeight = 24;
        #region settermember
        private Popup help_popup = new Popup();
        WeldalioIcon helpimage = new WeldalioIcon("DrawingGroup.About");
        Border border_search_image = new Border();
        /// <summary>
        /// Filled by DoReCommend, which sorts entries by their category text; the four lists are
        /// then handed to FillRecommand. None of them is cleared before being filled.
        /// </summary>
        List<string> hot_indicator = new List<string>();
        List<string> tech_indicator = new List<string>();
        List<string> morphological_indicator = new List<string>();
        List<string> finance_indicator = new List<string>();
        /// <summary>
        /// The four recommendation panels. Only the last three are hidden by the expand/collapse
        /// toggle; "hot" stays visible.
        /// </summary>
        StrategyRecommendPanle hot = new StrategyRecommendPanle("推荐");
        StrategyRecommendPanle tech = new StrategyRecommendPanle("技术");
        StrategyRecommendPanle morphological = new StrategyRecommendPanle("形态");
        StrategyRecommendPanle finace = new StrategyRecommendPanle("财务");
        /// <summary>
        /// Elements whose visibility the toggle flips: the second separator and the three lower
        /// panels.
        /// </summary>
        List<UIElement> ele_show_hidden = new List<UIElement>();
        /// <summary>
        /// Base offset of the suggestion list. OnInputTextChanged adds the character rectangle of
        /// the run being typed to it.
        /// </summary>
        Thickness ThickingDefaultMargin = new Thickness(10, 37, 0, 0);


        private TextLabel input_tip_label = new TextLabel();
  
        private TextLabel endhelper = new TextLabel() { Width = 1, Height = 24};
        private InlineUIContainer EndhelperLine = new InlineUIContainer() { BaselineAlignment = BaselineAlignment.Center };
        /// <summary>
        /// The single paragraph of FlowDoc. It mixes Run inlines (uncommitted text) with
        /// InlineUIContainer inlines wrapping SeachQueryItem chips, and every query method reads or
        /// rewrites it.
        /// </summary>
        private Paragraph StrategyPargraph = new Paragraph();
        /// <summary>
        /// Its Width is recomputed from MainPanel's width on each resize.
        /// </summary>
        private RichTextBox InputBox = new RichTextBox() {  MinHeight = 32, Margin = new Thickness(10, 10,6,10),Padding = SearchControl.InputBoxDefautPadding,HorizontalAlignment = System.Windows.HorizontalAlignment.Left};
        private Grid EditGrid = new Grid();
        /// <summary>
        /// Suggestion list for the run being typed. It receives Up, Down and Return through
        /// OnInputPreviewKeyDown.
        /// </summary>
        private ThickingListBoard Thicking = new ThickingListBoard() {  Visibility = Visibility.Collapsed};
        private OkButton Edit_save = new OkButton() { Content = "保存", Margin = new Thickness(6, 3, 134, 3) , HorizontalAlignment = System.Windows.HorizontalAlignment.Right, VerticalAlignment = VerticalAlignment.Center };
        private DialogButton Edit_cancel = new DialogButton("Common.DialogCancel") { Margin = new Thickness(11, 3, 36, 3), HorizontalAlignment = System.Windows.HorizontalAlignment.Right };
        /// <summary>
        /// Visible only in Recommend mode; the mode setter toggles it.
        /// </summary>
        private Button Tittle_save = new Button() { Content = "保存", Margin = new Thickness(6,10,6,10),Width = 60,ToolTip = "保存为策略板块" }; 
        /// <summary>
        /// Shows the joined query. CastQuery and set_query set it, and GridResult clears it on
        /// NoStrategy; an empty title also blocks the hover highlight.
        /// </summary>
        private TextLabel title = new TextLabel() {Padding = new Thickness(6,3,6,3) };
        private Border title_border = new Border() { 
            BorderThickness = new Thickness(1, 1, 1, 1),
            Margin = new Thickness(2),
            CornerRadius = new CornerRadius(2)
        };
       
        /// <summary>
        /// Created in the constructor and shown only while the pointer is over the title border
        /// outside Recommend mode.
        /// </summary>
        WeldalioIcon editimage = null;
        /// <summary>
        /// Shown in every mode except EditMode, when EditGrid takes its place.
        /// </summary>
        private DockPanel TitlePanel = new DockPanel() { LastChildFill = true };
        private StackPanel MainPanel = new StackPanel() { Orientation = System.Windows.Controls.Orientation.Vertical };
        private StackPanel RecommandPanel = new StackPanel() { Orientation = System.Windows.Controls.Orientation.Vertical};
       
        private FlowDocument FlowDoc = new FlowDocument();
        #endregion

        /// <summary>
        /// Attached to both the help icon and the popup content. The popup closes only when the
        /// pointer is not over its content, so moving from the icon into the popup keeps it open.
        /// InputHitTest returns null for a point outside the content.
        /// </summary>
        private void OnHelpMouseLeave(object o,System.Windows.Input.MouseEventArgs e)
        {
            if (help_popup.IsOpen == true)
            {
                if (help_popup.Child.InputHitTest(e.GetPosition(help_popup.Child)) == null)
                {
                    help_popup.IsOpen = false;
                }
            }
        }

        /// <summary>
        /// Hides the close mark of the hovered chip and restores the saved cursor when the pointer
        /// leaves the input box.
        /// </summary>
        private void OnPreviewMouseLeave(object o,MouseEventArgs e)
        {
            if (MouseOverStrategy != null)
            {
                MouseOverStrategy.close.Visibility = Visibility.Collapsed;
                InputBox.Cursor = OldCurSor;
                MouseOverStrategy = null;
            }
        }

        /// <summary>
        /// The input box's default cursor, captured in the constructor and put back when the
        /// pointer is no longer on a chip.
        /// </summary>
        Cursor OldCurSor = null;
        /// <summary>
        /// The chip whose close mark is currently shown; at most one chip shows it at a time.
        /// </summary>
        SeachQueryItem MouseOverStrategy = null;
        /// <summary>
        /// Maps the pointer to a text position; the element next to that position, in its logical
        /// direction, is the chip when the pointer is beside or on one.
        /// </summary>
        private void OnPreviewMouseOver(object o, MouseEventArgs e)
        {
            var p = InputBox.GetPositionFromPoint(e.GetPosition(InputBox), false);
            // With snapping to text turned off, the position is null when the pointer is not over
            // any content; any shown close mark is then hidden.
            if (p == null)
            {
                if (MouseOverStrategy != null)
                {
                    MouseOverStrategy.close.Visibility = Visibility.Collapsed;
                    InputBox.Cursor = OldCurSor;
                    MouseOverStrategy = null;
                }
                return;
            }
            var run = p.GetAdjacentElement(p.LogicalDirection) as UIElement;
            if (run != null&&run is SeachQueryItem)
            {
                SeachQueryItem searchItem = run as SeachQueryItem;
            
                // When the pointer moves straight from one chip to another, the previous chip's
                // close mark is hidden first.
                if (MouseOverStrategy != null && searchItem != MouseOverStrategy)
                {
                    MouseOverStrategy.close.Visibility = Visibility.Collapsed;
                    MouseOverStrategy = searchItem;
                    
                }
                // Arrow cursor over chips instead of the text I-beam, since a chip is clicked
                // rather than edited.
                InputBox.Cursor = Cursors.Arrow;
                searchItem.close.Visibility = Visibility.Visible;
                MouseOverStrategy = searchItem;
              
            }
            else
            {
                if (MouseOverStrategy != null)
                {
                    MouseOverStrategy.close.Visibility = Visibility.Collapsed;
                    MouseOverStrategy = null;
                }
               
                InputBox.Cursor = OldCurSor;
            }
        }

        /// <summary>
        /// A double-click turns a chip back into editable text. AddNewQueryItem first commits any
        /// typed text and broadcasts, so the broadcast still contains this chip. Example: with
        /// chips A and B, double-clicking B casts "A，B", and then B becomes a Run holding "B" at
        /// the same place.
        /// </summary>
        private void OnPreviewInputMouseDoubleClick(object o,MouseButtonEventArgs e)
        {
            var p = InputBox.GetPositionFromPoint(e.GetPosition(InputBox), false);
            if (p == null)
            {
                return;
            }
            var run = p.GetAdjacentElement(p.LogicalDirection) as UIElement;
            if (run != null && run is SeachQueryItem)
            {
                AddNewQueryItem();
                SeachQueryItem searchItem = run as SeachQueryItem;
                Run r = new Run() { Text = searchItem.Value };
                
                // The caret is placed at the container's end before the container is removed, and
                // the new Run is inserted in front of it, so the caret ends up beside the restored
                // text.
                InputBox.CaretPosition = (searchItem.Parent as InlineUIContainer).ContentEnd;
                this.StrategyPargraph.Inlines.InsertBefore(searchItem.Parent as InlineUIContainer, r);
                this.StrategyPargraph.Inlines.Remove(searchItem.Parent as InlineUIContainer);
                // Marked handled so the box's own double-click selection does not run.
                e.Handled = true;
            }
        }
        /// <summary>
        /// Clicking a chip's close zone deletes that chip. The zone is the right 10 pixels
        /// excluding the bottom 10 pixels: for an 80×24 chip, a click with X over 70 and Y under 14
        /// removes it.
        /// </summary>
        private void OnPreviewInputMouseDown(object o, MouseButtonEventArgs e)
        {
            var p = InputBox.GetPositionFromPoint(e.GetPosition(InputBox), false);
            if (p == null)
            {
                return;
            }
            var run = p.GetAdjacentElement(p.LogicalDirection) as UIElement;
            if (run != null && run is SeachQueryItem)
            {
                SeachQueryItem searchItem = run as SeachQueryItem;
                Point pp = e.GetPosition(searchItem);
                if (pp.X > searchItem.ActualWidth - 10 && pp.Y < searchItem.ActualHeight - 10)
                {
                    
                    // Only the inline is removed; the query is sent again at the next commit.
                    this.StrategyPargraph.Inlines.Remove(searchItem.Parent as InlineUIContainer);
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Callback from all four recommendation panels. It adds the chosen text as a chip, with
        /// isAdding set so OnInputTextChanged ignores the insertion, and then broadcasts. Empty
        /// text does nothing.
        /// </summary>
        private void OnHandleQueryRecommentAdd(string query)
        {

            if (string.IsNullOrEmpty(query))
            {
                return;
            }
            isAdding = true;
            InlineUIContainer itemContainer = new InlineUIContainer()
            {
                BaselineAlignment = BaselineAlignment.Center
            };

            SeachQueryItem newitem = new SeachQueryItem()
            {
                Height = ItemHeight
            };
            InputBox.Padding = InputBoxDefautPadding;
            newitem.Value = query;
            itemContainer.Child = newitem;
            if (this.StrategyPargraph.Inlines.Count == 0)
            {
                this.StrategyPargraph.Inlines.Add(itemContainer);
                this.InputBox.CaretPosition = this.FlowDoc.ContentEnd;
            }
            else
            {
                Inline e = this.StrategyPargraph.Inlines.Last();
                // A trailing Run holds uncommitted typed text, so the chip goes in front of it and
                // the typed text stays last.
                if (e is Run)
                {
                    StrategyPargraph.Inlines.InsertBefore(e, itemContainer);
                }
                else
                {
                    // Otherwise the chip is appended and the caret moved to the document end,
                    // after the new chip.
                    this.StrategyPargraph.Inlines.Add(itemContainer);
                    this.InputBox.CaretPosition = this.FlowDoc.ContentEnd;
                }
            }
            isAdding = false;
            if (NofityQuery())
            {
                CastResult(ResultType.Lodding);
            }
        }

        /// <summary>
        /// Builds the tree. MainPanel stacks TitlePanel over EditGrid. EditGrid row 0 holds the
        /// input box, the buttons, the search icon and the help icon, and row 1 holds the
        /// recommendations. The suggestion list spans both rows.
        /// </summary>
        public SearchControl()
        {
            helpimage.Width = 16;
            helpimage.Margin = new Thickness(0, 10, 9, 0);
            helpimage.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
            helpimage.VerticalAlignment = System.Windows.VerticalAlignment.Top;
            helpimage.MouseEnter += (sender, e) =>
            {
                // The popup content is created on the first hover and reused afterwards.
                if (help_popup.Child == null)
                {
                    HelpTip ht = new HelpTip();
                    ht.help.MouseDown += (sender2, e2) =>
                    { //帮助页按钮
                        // The help link closes the popup, records a click action, switches the
                        // main widget to another page and activates its sub-page tab.
                        help_popup.IsOpen = false;
                        BratenorData.add_cur_to_module_op("goto_page", BratenorInputDevice.mouse, BratenorUserInput.click);
                        Weldalio.Sdk.ModuleModel.ModuleHost.Current.Product.MainWidget.GotoPage(PageNames.IwencaiPage);
                        ConsoleCommands.active_sub_page_tabitem.command.Execute(new sub_page_path_args("i问财", "", PageNames.IwencaiPage), System.Windows.Application.Current.MainWindow);
                    };
                    ht.MouseLeave += OnHelpMouseLeave;
                    help_popup.Child = ht;
                }
                // StaysOpen keeps outside clicks from closing the popup; only OnHelpMouseLeave
                // closes it.
                help_popup.StaysOpen = true;

                help_popup.PlacementTarget = helpimage;
                help_popup.Placement = PlacementMode.Right;
                help_popup.IsOpen = true;
            };
            helpimage.MouseLeave += OnHelpMouseLeave;

            #region boardtitle
            UserControlExtension.SetBackgroundKey(this, "Brush.ChartTitleBackground");
            
            DockPanel border_child_panel = new DockPanel() { Height = 30 };
            title_border.Child = border_child_panel;
            BorderExtension.SetBorderBrushKey(title_border, "Brush.Border");
            title_border.Margin = new Thickness(10, 10, 0, 10);
   
            BorderExtension.SetBackgroundKey(title_border, "Brush.ChartTitleBackground");
            editimage = new WeldalioIcon("DrawingGroup.Edit")
                {
                    Margin = new Thickness(0,0,8,0),
                    Visibility = Visibility.Hidden,
                    Width = 16,
                    HorizontalAlignment = HorizontalAlignment.Right,
                };
            // The edit icon enters EditMode, which shows EditGrid. CastEdit puts the sibling
            // panels into edit state, and a click action is recorded.
            editimage.MouseDown += (sender,e) =>
            {
                this.mode = SearchControlMode.EditMode;
                editimage.Visibility = Visibility.Hidden;
                CastEdit();
                WeldalioBratenor.Current.SendActionAnywhere(PageNames.FavouritesPage, BratenorInputDevice.mouse, BratenorUserInput.click, BratenorBurying.None, new string[]{"编辑","右侧输入框按钮","策略板块"});
            };

            // The highlight and the edit icon appear only outside Recommend mode and only when a
            // query title exists.
            title_border.MouseEnter += (sender, e) =>
                {
                    if (mode == SearchControlMode.Recommend|| string.IsNullOrEmpty(title.Text))
                    {
                        return;
                    }
                    BorderExtension.SetBorderBrushKey(this.title_border, "Brush.ImageBlue");
                    editimage.Visibility = Visibility.Visible;
                };
            // Leaving checks only the mode, so the border is reset even when the title was empty.
            title_border.MouseLeave += (sender, e) =>
                {
                    if (mode == SearchControlMode.Recommend)
                    {
                        return;
                    }
                    BorderExtension.SetBorderBrushKey(this.title_border, "Brush.Border");
                    editimage.Visibility = Visibility.Hidden;
                };
            // Double-clicking the title does the same as the edit icon.
            title.MouseDoubleClick += (sender, e) =>
                {
                    if (mode == SearchControlMode.Recommend)
                    {
                        return;
                    }
                    this.mode = SearchControlMode.EditMode;
                    editimage.Visibility = Visibility.Hidden;
                    CastEdit();
                    WeldalioBratenor.Current.SendActionAnywhere(PageNames.FavouritesPage, BratenorInputDevice.mouse, BratenorUserInput.click, BratenorBurying.None, new string[] { "编辑", "输入框双击", "策略板块" });

                };

            // The edit icon is added first and docked right, so the title fills what is left (a
            // DockPanel fills with its last child by default).
            border_child_panel.Children.Add(editimage);
            border_child_panel.Children.Add(title);

            DockPanel.SetDock(editimage, Dock.Right);
            this.TitlePanel.Children.Add(title_border);
            DockPanel.SetDock(title_border, Dock.Left);
            this.TitlePanel.Children.Add(Tittle_save);
            DockPanel.SetDock(Tittle_save, Dock.Right);
            Tittle_save.Visibility = Visibility.Collapsed;
            // Asks every ISaveBlockSettable in the parent widget's layout to save. Nothing happens
            // when no BlockStrategyFilterBoardWidget ancestor is found.
            Tittle_save.Click += (sender, e) =>
                {
                    BlockStrategyFilterBoardWidget bs = Helpers.get_nearest_parent_with_type<BlockStrategyFilterBoardWidget>(this);
                    if (bs != null)
                    {
                        foreach (ISaveBlockSettable span in Helpers.find_logic_children<ISaveBlockSettable>(bs.ParentLayout))
                        {
                            span.Save();
                        }
                    }
                };
            this.MainPanel.Children.Add(TitlePanel);
            #endregion

            #region strategy
            // Stays collapsed until mode becomes EditMode.
            this.EditGrid.Visibility = Visibility.Collapsed;
            
            EditGrid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
            EditGrid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });

            EditGrid.Children.Add(InputBox);
            // Commits typed text first. AddNewQueryItem returns false when no chip has a value,
            // and then a modal notice is shown and saving is skipped.
            Edit_save.Click += (sender, e) =>
                {
                    if (!AddNewQueryItem())
                    {
                        NotifyBox nb = new NotifyBox() { Mode = NotifyType.Simple };
                        nb.MessageContent.Text = "策略板块需要条件才能正常工作";
                        nb.MessageTitle.Visibility = Visibility.Collapsed;
                        nb.LeftButton.Visibility = Visibility.Collapsed;
                        nb.RightButton.Content = "好的";
                        WeldalioIcon imgc = new WeldalioIcon("DrawingGroup.About");
                        nb.ImageLabel.Content = imgc;
                        WeldalioWindow window = nb.MakeNotifyWindow(nb, 310, 170, WindowStartupLocation.CenterScreen, Window.GetWindow(this), "提示");
                        
                        // ShowDialog returns a nullable result; Close runs only when the dialog
                        // returned true.
                        if (window.ShowDialog().Value)
                        {
                            window.Close();
                        }
                        return;
                    }

                    {
                        BlockStrategyFilterBoardWidget bs = Helpers.get_nearest_parent_with_type<BlockStrategyFilterBoardWidget>(this);
                        if (bs != null)
                        {
                            foreach (ISaveBlockSettable span in Helpers.find_logic_children<ISaveBlockSettable>(bs.ParentLayout))
                            {
                                span.Save();
                            }
                        }
                    }
                };
            // Cancel is passed to the sibling panels only; this control does not reset its own
            // paragraph here.
            Edit_cancel.Click += (sender, e) =>
                {
                    BlockStrategyFilterBoardWidget bs = Helpers.get_nearest_parent_with_type<BlockStrategyFilterBoardWidget>(this);
                    if (bs != null)
                    {
                        foreach (ISaveBlockSettable span in Helpers.find_logic_children<ISaveBlockSettable>(bs.ParentLayout))
                        {
                            span.Cancel();
                        }
                    }                  
                };
            EditGrid.Children.Add(Edit_save);

            EditGrid.Children.Add(Edit_cancel);

            //搜索
            EditGrid.Children.Add(border_search_image);
            EditGrid.Children.Add(helpimage);
            border_search_image.HorizontalAlignment = HorizontalAlignment.Right;
            BorderExtension.SetBackgroundKey(border_search_image, "Brush.Border");
           
            WeldalioIcon i = new WeldalioIcon("DrawingGroup.Search");
            border_search_image.Child = i;
            i.Width = 16;
            border_search_image.Width = 30;
            border_search_image.Height = 30;

            
            // Clicking the search icon commits typed text the same way as Enter.
            border_search_image.MouseDown += (sender, e) =>
                {
                    AddNewQueryItem();
                };

            #region input

            // The paragraph must be in the document before the document is given to the input box,
            // since every edit happens inside that paragraph.
            FlowDoc.Blocks.Add(StrategyPargraph);
            EndhelperLine.Child = endhelper;
            this.InputBox.Document = FlowDoc;
            ContentControlExtension.SetForegroundKey(input_tip_label, "Brush.QuetionTip");
            
            #endregion

            // The input width is the panel width minus 239, floored at zero, and the title content
            // is 20 narrower. A panel 800 wide gives 561 and 541; a panel 200 wide gives 0 for
            // both.
            this.MainPanel.SizeChanged += (sender, e) =>
                {
                    double width = this.MainPanel.ActualWidth;
                    this.InputBox.Width = Math.Max(width - 239, 0);
                    border_child_panel.Width = Math.Max(width - 239 - 20, 0);
                    border_search_image.Margin = new Thickness(
                       0,0,
                       230
                   , 0);
                   
                    this.RecommandPanel.Width = this.MainPanel.ActualWidth;
                    this.hot.main_content_panel.Width = Math.Max(this.MainPanel.ActualWidth - 20, 0);
                };
            InputBox.HorizontalContentAlignment = HorizontalAlignment.Center;
            // Showing the box focuses it; hiding it also hides the suggestion list.
            InputBox.IsVisibleChanged += (sender, e) =>
                {
                    if (InputBox.IsVisible == true)
                    {
                        this.InputBoxShowed();
                    }
                    else
                    {
                        if (this.Thicking != null)
                        {
                            this.Thicking.Visibility = Visibility.Collapsed;
                        }
                    }
                };
            // Loaded also focuses the box when it is already visible at load time.
            this.InputBox.Loaded += (sender, e) =>
                {

                    if (InputBox.IsVisible == true)
                    {
                        this.InputBoxShowed();
                    }
                };
            // Preview events run before the RichTextBox's own handling, so chip clicks can be
            // consumed before they move the caret or select text.
            InputBox.PreviewMouseDoubleClick += OnPreviewInputMouseDoubleClick;
            InputBox.PreviewMouseDown += OnPreviewInputMouseDown;
            InputBox.PreviewMouseMove += OnPreviewMouseOver;
            InputBox.MouseLeave += OnPreviewMouseLeave;
            OldCurSor = InputBox.Cursor;

            this.Loaded += Onloaded;
            // With undo off, Ctrl+Z cannot bring back text that a commit has cleared from runs.
            InputBox.IsUndoEnabled = false;
            InputBox.TextChanged += OnInputTextChanged;
            InputBox.PreviewKeyDown += OnInputPreviewKeyDown;
            #endregion

            #region recommand

            EditGrid.Children.Add(RecommandPanel);

            {
                DockPanel openpanel = new DockPanel()
                {
                    LastChildFill = false,
                    MinWidth = 20,
                    Height = 20,
                    VerticalAlignment = VerticalAlignment.Center
                };

                WeldalioIconConst open = new WeldalioIconConst("DrawingGroup.PopOut")
                {
                    Height = 6
    
                };

                WeldalioIconConst close = new WeldalioIconConst("DrawingGroup.PopIn")
                {
                    Height = 6,
                    Visibility = System.Windows.Visibility.Collapsed
                };
                DockPanelExtension.AddChild(openpanel, open, Dock.Top); 
                DockPanelExtension.AddChild(openpanel, close, Dock.Top); 
                // The direction comes from whether "tech" is visible. If it is, every toggled
                // element collapses and the open icon shows; otherwise they all show and the close
                // icon shows. Because tech is in the list, each click flips the state.
                openpanel.MouseLeftButtonDown += (sender, e) =>
                {
                    bool open_hide = this.tech.IsVisible;
                    foreach (var ele in this.ele_show_hidden)
                    {
                        if (open_hide == true)
                        {
                            ele.Visibility = Visibility.Collapsed;
                            continue;
                        }

                        ele.Visibility = Visibility.Visible;
                    }
                    if (open_hide == true)
                    {
                        close.Visibility = System.Windows.Visibility.Collapsed;
                        open.Visibility = System.Windows.Visibility.Visible;
                    }
                    else
                    {
                        close.Visibility = System.Windows.Visibility.Visible;
                        open.Visibility = System.Windows.Visibility.Collapsed;
                    }
                };

                // Recommendations sit in the grid's second row, below the input row.
                Grid.SetRow(RecommandPanel, 1);
                var s1 = new Separator()
                {
                    Height = 1,
                    Margin = new Thickness(0, 2, 0, 2)
                };
                SeparatorExtension.SetBackgroundKey(s1, "Brush.Border");
     
                RecommandPanel.Children.Add(s1);

             

                RecommandPanel.Children.Add(hot);
                // The toggle is docked into the left of the hot panel's own layout rather than
                // into RecommandPanel.
                DockPanelExtension.AddChild(hot.main_panel, openpanel, Dock.Left);
                

                var s2 = new Separator()
                {
                    Height = 1,
                    Margin = new Thickness(10, 3, 35, 3)
                };
                SeparatorExtension.SetBackgroundKey(s2, "Brush.Border");
                RecommandPanel.Children.Add(s2);
               

                RecommandPanel.Children.Add(tech);

                RecommandPanel.Children.Add(morphological);
                morphological.Margin = new Thickness(0, 2, 0, 0);
                finace.Margin = new Thickness(0, 2, 0, 3);
                RecommandPanel.Children.Add(finace);
                
                
             

                // The second separator is toggled too, so it hides with the lower panels.
                this.ele_show_hidden.Add(s2);
              
            }
            this.ele_show_hidden.Add(tech);
            this.ele_show_hidden.Add(morphological);
            this.ele_show_hidden.Add(finace);
            hot.AddQueryChanged += new StrategyRecommendPanle.NotifyAdd(this.OnHandleQueryRecommentAdd);
            tech.AddQueryChanged += new StrategyRecommendPanle.NotifyAdd(this.OnHandleQueryRecommentAdd);
            morphological.AddQueryChanged += new StrategyRecommendPanle.NotifyAdd(this.OnHandleQueryRecommentAdd);
            finace.AddQueryChanged += new StrategyRecommendPanle.NotifyAdd(this.OnHandleQueryRecommentAdd);
            #endregion

            // The suggestion list is 250 wide and anchored top-left, so only its margin moves it.
            // The row span lets it lie over the recommendations.
            EditGrid.Children.Add(Thicking);
            Thicking.Width = 250;
            Thicking.HorizontalAlignment = HorizontalAlignment.Left;
            Thicking.VerticalAlignment = VerticalAlignment.Top;
            Thicking.Margin = ThickingDefaultMargin;
            Grid.SetRowSpan(Thicking, 2);
            MainPanel.Children.Add(this.EditGrid);
           

            this.Content = MainPanel;      
            PanelExtension.SetBackgroundKey(MainPanel,"Brush.Module");     
        }
        /// <summary>
        /// Set as soon as the request is sent, not when the reply arrives.
        /// </summary>
        bool isRecommendLoaded = false;
        /// <summary>
        /// Recommendations load only if the control is visible when it loads. The handler then
        /// detaches, and otherwise stays attached to try again on the next Loaded.
        /// </summary>
        void Onloaded(object sender, RoutedEventArgs args)
        {
            if (!isRecommendLoaded && IsVisible)
            {
                DoReCommend(); 
                this.Loaded -= Onloaded;
            }
        }

        /// <summary>
        /// Sends the recommendation request; the reply is handled on the UI thread. When errorcode
        /// is "0", each entry under the nested ad path goes into a list chosen by its category
        /// text. Any exception during parsing, such as a missing key, is caught, and then no panel
        /// is filled.
        /// </summary>
        public void  DoReCommend()
        {
            http_RequestArgs req = new http_RequestArgs("http://ads.example/ads/api/get/adinfo/143");
            DataService.Current.Provider.SendRequest(req).DoneUI((Requestor i, ReplyData e) =>
            {
                http_ReplyData httpreply = e as http_ReplyData;
                try
                {
                    // The requestor is registered with the timer singleton before the reply is
                    // parsed.
                    GC_Timer_Instance.GetInstance().AddNewRequest(i);

                    JObject jo = JObject.Parse(httpreply.data);
   
                    if (jo["errorcode"].ToString() == "0")
                    {
                        JToken data = null;
                        data = jo["result"]["143-1224"]["data"]["ad"];
                        if (data != null)
                        {
                            foreach (var a in data.Children())
                            {
                                JToken name = a["name"];
                                JToken text = a["text"];
                                if (text.ToString() == "热门指标")
                                {
                                    string indicator = name.ToString();
                                    hot_indicator.Add(indicator);
                                }
                                else if (text.ToString() == "技术指标")
                                {
                                    tech_indicator.Add(name.ToString());
                                }
                                else if (text.ToString() == "形态指标")
                                {
                                    morphological_indicator.Add(name.ToString());
                                }
                                else if (text.ToString() == "财务指标")
                                {
                                    finance_indicator.Add(name.ToString());
                                }
                            }
                        }
                    }
                    // Filling happens even when errorcode is not "0", in which case the lists add
                    // nothing.
                    this.FillRecommand(hot,hot_indicator);
                    this.FillRecommand(tech, tech_indicator);
                    this.FillRecommand(morphological, morphological_indicator);
                    this.FillRecommand(finace, finance_indicator);

                }
                catch (Exception)
                {

                }
            });
            this.isRecommendLoaded = true;
        }

        /// <summary>
        /// An entry may hold several items separated by ASCII or full-width commas. The ASCII comma
        /// is checked first, so "A,B，C" gives "A" and "B，C". Empty pieces are passed on as well:
        /// "A," gives "A" and "".
        /// </summary>
        void FillRecommand(StrategyRecommendPanle panel, List<string> datas)
        {
            foreach (string data in datas)
            {
                if (data.Contains(','))
                {
                    foreach (var ss in data.Split(','))
                    {
                        panel.AddRecommend(ss);
                    }
                }
                else if (data.Contains('，'))
                {
                    foreach (var ss in data.Split('，'))
                    {
                        panel.AddRecommend(ss);
                    }
                }
                else
                {
                    panel.AddRecommend(data);
                }
            }
        }
        private SearchControlMode _mode;
        /// <summary>
        /// Recommend shows the title-row save button. EditMode shows EditGrid and hides TitlePanel;
        /// every other mode shows TitlePanel only.
        /// </summary>
        public SearchControlMode mode
        {
            get
            {
                return _mode;
            }
            set
            {
                _mode = value;
                if(_mode == SearchControlMode.Recommend)
                {
                    this.Tittle_save.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    this.Tittle_save.Visibility = System.Windows.Visibility.Collapsed;
                }
                this.EditGrid.Visibility = (_mode == SearchControlMode.EditMode ? Visibility.Visible : Visibility.Collapsed);

                 this.TitlePanel.Visibility = (_mode == SearchControlMode.EditMode ? Visibility.Collapsed : Visibility.Visible);

                 

            }
        }


        /// <summary>
        /// The getter always reports Nomal. The setter reacts only to NoStrategy, clearing the
        /// title, which also stops the hover highlight.
        /// </summary>
        public ResultType GridResult
        {
            get
            {
                return ResultType.Nomal;
            }
            set
            {
                if (value == ResultType.NoStrategy)
                {
                    title.Text = string.Empty;
                }
            }
        }

         /// <summary>
         /// Interface member with no effect in this control.
         /// </summary>
         public void set_securities(List<Security> securities, string msg)
         {
 
         }

        /// <summary>
        /// A run longer than 33 characters sets isMax. OnInputPreviewKeyDown then blocks further
        /// keys except Delete, Backspace, and Space or Return, which commit.
        /// </summary>
        const int MaxLength = 33;
        /// <summary>
        /// The queued split operation. While it is non-null, text changes are ignored and most keys
        /// are blocked; InvokeAddNewQueryItem resets it.
        /// </summary>
        private System.Windows.Threading.DispatcherOperation InvokeOperation = null;
        bool isMax = false;

        /// <summary>
        /// Scans the Run inlines for a separator, checked in the order ASCII comma, ASCII
        /// semicolon, full-width comma, full-width semicolon. On a match the handler detaches
        /// itself and queues InvokeAddNewQueryItem with that character, so the split runs after the
        /// current edit finishes. Only one separator splits: "A,B;C" becomes chips "A" and "B;C".
        /// </summary>
        public void OnInputTextChanged(object o, TextChangedEventArgs e)
        {
            if (isAdding || InvokeOperation != null)
            {
                return;
            }

            List<Inline> allruns = this.StrategyPargraph.Inlines.Where(run => run is Run).ToList();
            foreach (Run r in allruns)
            {
                int length = r.Text.Length;
                if (r.Text.Contains(','))
                {
                    this.InputBox.TextChanged -= OnInputTextChanged;
                    InvokeOperation = this.Dispatcher.BeginInvoke(new Action<char>(this.InvokeAddNewQueryItem), ',');
                }else if (r.Text.Contains(';'))
                {
                    this.InputBox.TextChanged -= OnInputTextChanged;
                    InvokeOperation = this.Dispatcher.BeginInvoke(new Action<char>(this.InvokeAddNewQueryItem), ';');
                }else if (r.Text.Contains('，'))
                {
                    this.InputBox.TextChanged -= OnInputTextChanged;

                    InvokeOperation = this.Dispatcher.BeginInvoke(new Action<char>(this.InvokeAddNewQueryItem), '，');
                }
            
                else if (r.Text.Contains('；'))
                {
                    this.InputBox.TextChanged -= OnInputTextChanged;

                    InvokeOperation = this.Dispatcher.BeginInvoke(new Action<char>(this.InvokeAddNewQueryItem), '；');
                }
                // Runs are centred on the baseline to line up with the centred chip containers.
                if (r.BaselineAlignment != BaselineAlignment.Center)
                {
                    r.BaselineAlignment = BaselineAlignment.Center;
                }
                // Hitting the length limit stops the scan, so later runs get no suggestion
                // handling.
                if (length > MaxLength)
                {
                    isMax = true;
                    break;
                }
                else
                {
                    isMax = false;
                }
                // Suggestions are skipped while a split is pending.
                if (InvokeOperation == null)
                {
                    try
                    {
                        ///text position match
                        if (r.ContentEnd.CompareTo(InputBox.CaretPosition) == 0)
                        {
                            ///////show signal panel

                            Rect rect = r.ContentStart.GetCharacterRect(LogicalDirection.Forward);
                            double first_x = rect.Left;
                            double first_y = rect.Bottom;
                            // Only the run whose end is at the caret, the one being typed, drives
                            // the list. It is placed at that run's first character rect plus the
                            // default margin: a rect at Left 40 and Top 8 gives a margin of (50,
                            // 45). It moves and refreshes only when the query text changes.
                            if (string.IsNullOrEmpty(r.Text))
                            {
                                Thicking.Visibility = Visibility.Collapsed;
                            }
                            else if (Thicking.TalvinorQuery != r.Text)
                             {
                                Thicking.TalvinorQuery = r.Text;
                                Thicking.Margin = new Thickness(ThickingDefaultMargin.Left + rect.Left, ThickingDefaultMargin.Top + rect.Top,0,0);
                                Thicking.ReleatedRun = r;
                                Thicking.Visibility = Visibility.Visible;
                             }
                        }
                    }
                    catch (Exception)
                    {
        
                    }
                }
            }
            // With no runs there is nothing to suggest for.
            if (allruns.Count == 0)
            {
                Thicking.Visibility = Visibility.Collapsed;
            }
            // Every inline is a Run (no chips, including an empty paragraph, where both counts are
            // 0), so the empty padding is used.
            if (allruns.Count == StrategyPargraph.Inlines.Count)
            {
                InputBox.Padding = InputBoxEmptyPadding;
            }
            else
            {
                InputBox.Padding = InputBoxDefautPadding;
            }
         
        }


        #region Preview InputKey Events
        
        /// <summary>
        /// Called whenever the input box becomes visible, so typing can start at once.
        /// </summary>
        public void InputBoxShowed()
        {
            this.InputBox.Focus();
        }
        
        
        /// <summary>
        /// Up, Down and Return go to the suggestion list first. Ctrl+C is replaced, Ctrl+V with an
        /// image is blocked, Delete and Backspace always pass, and other keys are blocked while
        /// isMax is set or a split is pending. Return and Space then commit, after the checks
        /// above.
        /// </summary>
        public void OnInputPreviewKeyDown(object o, KeyEventArgs e)
        {
            if(e.Key == Key.Down|| e.Key== Key.Up || e.Key == Key.Return ||
                 (e.Key == Key.Return )){
                
                if (this.Thicking != null)
                {
                    this.Thicking.HandledKeyDown(o, e);

                }
            }
            // Copies only the inlines lying wholly inside the selection, joined with a full-width
            // comma: chips give their Value and runs their text. Chips A and B plus a run "C" copy
            // as "A，B，C". The key is handled even when nothing is copied, so the default copy
            // never runs.
            if (KeyEventArgsExtension.IsKeyPack(e, Key.C, ModifierKeys.Control))
            {
                TextPointer start = InputBox.Selection.Start;
                TextPointer end = InputBox.Selection.End;
                string setdata = string.Empty;
              
                foreach (var inl in StrategyPargraph.Inlines)
                {
                    if (inl.ContentStart.CompareTo(start) >= 0 && inl.ContentEnd.CompareTo(end) <= 0)
                    {
                        
                        string data = string.Empty;
                        if (inl is InlineUIContainer == true)
                        {
                            data = (((inl as InlineUIContainer).Child as SeachQueryItem).Value);
                        }
                        else if (inl is Run == true)
                        {
                            data = (inl as Run).Text;
                        }
                        
                        if (!string.IsNullOrEmpty(data))
                        {
                            if (!string.IsNullOrEmpty(setdata))
                            {
                                setdata += "，";
                            }
                            setdata += data;
                        }
                    }
                   
                }
                if (!string.IsNullOrEmpty(setdata))
                {
                    Clipboard.SetDataObject(setdata);
                }
                e.Handled = true;
            }
            else if (KeyEventArgsExtension.IsKeyPack(e, Key.V, ModifierKeys.Control) && (Clipboard.ContainsImage() ))
            {
                e.Handled = true;
            }
            else if (e.Key == Key.Delete || e.Key == Key.Back)
            {
            }
            else if (isMax || InvokeOperation != null)
            {
                e.Handled = true;
            }
            // This check sits outside the chain above, so Return reaches both the suggestion list
            // and the commit, and Space commits even at the length limit.
            if ((e.Key == Key.Return || e.Key == Key.Space))
            {
                AddNewQueryItem();
                e.Handled = true;
            }
          
            
            
        }

        /// <summary>
        /// True while the control rewrites the paragraph itself; OnInputTextChanged returns at
        /// once.
        /// </summary>
        bool isAdding = false;
        /// <summary>
        /// Walks a snapshot of the inlines, concatenating and emptying each Run. Text gathered
        /// before a chip becomes a new chip inserted in front of it, and text left at the end
        /// becomes a chip in front of the last inline. Emptied runs remain. Example: [Run "A", chip
        /// B, Run "C"] becomes [Run "", chip A, chip B, chip C, Run ""] and casts "A，B，C". Returns
        /// whether any chip has a value.
        /// </summary>
        public bool AddNewQueryItem()
        {
            isAdding = true;
            // A snapshot is needed because chips are inserted into the collection while it is
            // being walked.
            List<Inline> inls = this.StrategyPargraph.Inlines.ToList();
            string allText = string.Empty;
            Inline last = null;
            foreach (var inl in inls)
            {
                last = inl;
                if (inl is Run == true)
                {
                  
                    Run run = inl as Run;
                    allText += run.Text;
                    run.Text = string.Empty;
                    
                    run.BaselineAlignment = BaselineAlignment.Center;
                }
                else
                {
                    InlineUIContainer itemContainer = new InlineUIContainer()
                    {
                        BaselineAlignment = BaselineAlignment.Center
                        
                    };
                    if (!string.IsNullOrEmpty(allText))
                    {
                        SeachQueryItem newitem = new SeachQueryItem()
                        {
                            Height = ItemHeight
                        };
                        newitem.Value = allText;
                        itemContainer.Child = newitem;
                        StrategyPargraph.Inlines.InsertBefore(inl, itemContainer);
                        InputBox.Padding = InputBoxDefautPadding;
                        allText = string.Empty;
                    }    
                }
            }
            // The last inline is an emptied Run here, so the chip goes before it and that run
            // remains for further typing.
            if (!string.IsNullOrEmpty(allText))
            {
                InlineUIContainer lastValue = new InlineUIContainer()
                {
                    BaselineAlignment = BaselineAlignment.Center
                };
                if (!string.IsNullOrEmpty(allText))
                {
                    SeachQueryItem newitem = new SeachQueryItem()
                    {
                        Height = ItemHeight
                    };
                    newitem.Value = allText;
                    lastValue.Child = newitem;
                    InputBox.Padding = InputBoxDefautPadding;
                    StrategyPargraph.Inlines.InsertBefore(last, lastValue);
                    allText = string.Empty;
                }
            }

            isAdding = false;
            isMax = false;
            this.Thicking.Visibility = Visibility.Collapsed;
            bool isHavequery = NofityQuery();
            if (isHavequery)
            {
                CastResult(ResultType.Lodding);
            }
            return isHavequery;
         }

        /// <summary>
        /// Sets GridResult on every IResultSettable under the nearest
        /// BlockStrategyFilterBoardWidget; nothing happens when there is no such ancestor.
        /// </summary>
        public void CastResult(ResultType type)
        {
            BlockStrategyFilterBoardWidget bs = Helpers.get_nearest_parent_with_type<BlockStrategyFilterBoardWidget>(this);
            if (bs != null)
            {
                foreach (var rs in Helpers.find_logic_children<IResultSettable>(bs.ParentLayout))
                {
                    rs.GridResult = type;
                }
            }
        }


        /// <summary>
        /// Queued by OnInputTextChanged. It walks the paragraph like AddNewQueryItem but splits
        /// gathered text on the given separator, keeping the order and dropping empty pieces, so
        /// "A,B," gives chips A and B. At the end it clears InvokeOperation and reattaches
        /// TextChanged, which undoes the detach made when the split was queued.
        /// </summary>
        public void InvokeAddNewQueryItem(char split)
        {
            isAdding = true;
            List<Inline> inls = this.StrategyPargraph.Inlines.ToList();
            string allText = string.Empty;
            Inline last = null;
            foreach (var inl in inls)
            {
                last = inl;
                if (inl is Run == true)
                {

                    Run run = inl as Run;
                    allText += run.Text;
                    run.Text = string.Empty;

                    run.BaselineAlignment = BaselineAlignment.Center;
                }
                else
                {
             
                    if (!string.IsNullOrEmpty(allText))
                    {
                        foreach (string s in allText.Split(split))
                        {
                            if (!string.IsNullOrEmpty(s))
                            {
                                InlineUIContainer itemContainer = new InlineUIContainer()
                                {
                                    BaselineAlignment = BaselineAlignment.Center

                                };
                                
                                SeachQueryItem newitem = new SeachQueryItem()
                                {
                                    Height = ItemHeight
                                };
                                InputBox.Padding = InputBoxDefautPadding;
                                newitem.Value = s;
                                itemContainer.Child = newitem;
                                StrategyPargraph.Inlines.InsertBefore(inl, itemContainer);
                                // The pieces were already computed by Split, so clearing allText
                                // here does not affect the remaining pieces.
                                allText = string.Empty;
                            }
                          
                        }
                       
                    }
                }
            }
            if (!string.IsNullOrEmpty(allText))
            {
                foreach (string s in allText.Split(split))
                {
                    if (!string.IsNullOrEmpty(s))
                    {
                        InlineUIContainer lastValue = new InlineUIContainer()
                        {
                            BaselineAlignment = BaselineAlignment.Center
                        };
                        
                         InputBox.Padding = InputBoxDefautPadding;
                        SeachQueryItem newitem = new SeachQueryItem()
                        {
                            Height = ItemHeight
                        };
                        newitem.Value = s;
                        lastValue.Child = newitem;
                        StrategyPargraph.Inlines.InsertBefore(last, lastValue);
                        allText = string.Empty;
                    }
                }
            }
            
            isAdding = false;
            isMax = false;
            if (NofityQuery())
            {
                CastResult(ResultType.Lodding);
            }
            this.InvokeOperation = null;
            this.Thicking.Visibility = Visibility.Collapsed;

            this.InputBox.TextChanged += OnInputTextChanged;
        }


        /// <summary>
        /// Joins the non-empty chip values with a full-width comma and ignores runs: chips "A", ""
        /// and "B" give "A，B". When the result is empty, nothing is cast, the title stays as it
        /// was, and false is returned.
        /// </summary>
        public bool NofityQuery()
        {
            string temptext = string.Empty;
            foreach (var inl in StrategyPargraph.Inlines)
            {
                if (inl is InlineUIContainer == true)
                {
                    SeachQueryItem qi = (inl as InlineUIContainer).Child as SeachQueryItem;
                    if (!string.IsNullOrEmpty(qi.Value))
                    {
                        if (!string.IsNullOrEmpty(temptext))
                        {
                            temptext += "，";
                        }
                        temptext += qi.Value;
                    }
                }
            }
            if (!string.IsNullOrEmpty(temptext))
            {
                this.CastQuery(temptext);
                return true;
            }
            return false;
         }

        /// <summary>
        /// Sets the title, then passes the query to every other IBlockStrategySecuritiesSettable in
        /// the parent layout. This control is skipped so its own paragraph is not rebuilt by
        /// set_query.
        /// </summary>
        public void CastQuery(string msg)
        {
            this.title.Text = msg;
            BlockStrategyFilterBoardWidget bs = Helpers.get_nearest_logical_parent_with_type<BlockStrategyFilterBoardWidget>(this);
            foreach (var c in Helpers.find_logic_children<IBlockStrategySecuritiesSettable>(bs.ParentLayout))
            {
                if (this != c)
                {
                    c.set_query(msg);
                }
            }
        }


        /// <summary>
        /// Puts every other ISaveBlockSettable in the parent layout into edit state.
        /// </summary>
        public void CastEdit()
        {
            BlockStrategyFilterBoardWidget bs = Helpers.get_nearest_logical_parent_with_type<BlockStrategyFilterBoardWidget>(this);
            foreach (var c in Helpers.find_logic_children<ISaveBlockSettable>(bs.ParentLayout))
            {
                if (this != c)
                {
                    c.Edit();
                }
            }
        }


        #endregion


        #region Input Set Query
        /// <summary>
        /// Rebuilds the chips from a message split on the full-width comma, the separator
        /// NofityQuery joins with, so a cast query comes back as the same chips. A null or empty
        /// message clears the title and the paragraph. Nothing is broadcast from here.
        /// </summary>
        public void set_query(string msg)
        {
            if (string.IsNullOrEmpty(msg))
            {
                this.title.Text = msg;
                this.StrategyPargraph.Inlines.Clear();
                return;
            }

            this.title.Text = msg;
            
            this.isMax = false;
            // ASCII commas are not split here, so "A,B" becomes a single chip.
            string[] split = msg.Split('，');
            this.StrategyPargraph.Inlines.Clear();
            foreach (string s in split)
            {
                if (!string.IsNullOrEmpty(s))
                {
                    InlineUIContainer itemContainer = new InlineUIContainer() { BaselineAlignment = BaselineAlignment.Center };

                    SeachQueryItem newitem = new SeachQueryItem()
                    {
                        Height = ItemHeight
                    };

                    newitem.Value = s;
                    itemContainer.Child = newitem;
                    this.StrategyPargraph.Inlines.Add(itemContainer);
                }
            }
            InputBox.Padding = InputBoxDefautPadding;
            try
            {
                // The caret moves to the end so typing continues after the last chip; any
                // exception from that move is ignored.
                InputBox.CaretPosition = StrategyPargraph.ContentEnd;
            }
            catch (Exception)
            {
            }
        }
        #endregion

        /// <summary>
        /// Interface member with no effect in this control.
        /// </summary>
        public void set_securities(StrategryResult result)
        {
        }

        /// <summary>
        /// Interface member with no effect in this control.
        /// </summary>
        public void set_chunk_visible(bool isvisible)
        {
        }
    }
}
