/*
 * Builds an editor where the user composes an index bar of up to five picks. The picks appear as
 * inline items in a rich text title box, and three grids are laid out under A-share, Hong Kong and
 * US headings. The constructor calls CreateZHWindowById, which assembles all the controls and
 * wires their handlers. Those handlers share MainControlList, whose count drives the "(n/5)"
 * label, the input-language switching and the blocking of keys at the limit. The paragraph pa
 * holds what the title shows. A market switch in combox sets one of four market flags and re-lays
 * out the groups through SetDefaultGroupLayout. Save either rebuilds the default file after a
 * reset or writes the current picks, then closes the parent window; Cancel empties the picks and
 * closes it.
 */
using Weldalio.Core;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;
using System.Xml.Linq;
using Weldalio.UI.Controls;
using Weldalio.Core.Common;
using Syleren.Identity.Client;
using System.Collections.Concurrent;
using _Timer = System.Timers.Timer;
using Weldalio.Core.Interfaces;
using WinForms = System.Windows.Forms;
using System.Windows.Media.Animation;
using Label_2 = System.Windows.Controls.Label;

namespace Product.B2B
{
    public partial class QuoteBarConfigBoard : UserControl, ISetThreeSecurity
    {
        /// <summary>
        /// The three securities behind the ISetThreeSecurity properties below; each starts as
        /// BadSecurity until a caller assigns another value.
        /// </summary>
        private Weldalio.Core.Security _one_securty=  Weldalio.Core.Security.BadSecurity;
        
        private Weldalio.Core.Security _tow_securty = Weldalio.Core.Security.BadSecurity;
      
        private Weldalio.Core.Security _three_securty = Weldalio.Core.Security.BadSecurity;


        private WeldalioWindow showSetWin;
        /// <summary>
        /// The three public grids hold the A-share, Hong Kong and US sections of the pick menu, in
        /// that order; CreateZHWindowById gives each the same fixed height of 60.
        /// </summary>
        public Grid grid = new Grid() { ShowGridLines =false};
        public Grid grid_two = new Grid() { ShowGridLines = false };
        public Grid grid_three = new Grid() { ShowGridLines = false };
        /// <summary>
        /// TitleDock receives the input box, the count label and the info icon, all docked left in
        /// that order; with LastChildFill off, none of them stretches to fill the rest.
        /// </summary>
        public DockPanel TitleDock = new DockPanel() { LastChildFill =false};
        private bool isRemove = false;
        private bool isTwoRemove = false;
        private bool isThreeRemove = false;
        private bool isAdding = false;
        private bool isMax = false;
        private const int MaxLength = 33;
        private const double ItemHeight = 24.0;
        private Thickness ThickingDefaultMargin = new Thickness(0, 37, 0, 0);
        /// <summary>
        /// The title input; its document's only block is pa, so the items and text shown in the
        /// title are pa's inlines.
        /// </summary>
        RichTextBox InputBox = new RichTextBox() { Height=32,Padding=new Thickness(0,2,0,0),HorizontalAlignment=System.Windows.HorizontalAlignment.Left};
        private TitleBoxSeachItem MouseOverZH;
        /// <summary>
        /// Thicking starts hidden and is hidden again whenever the input box becomes invisible; its
        /// default top margin of 37 places it just below the 32-high title row.
        /// </summary>
        private ThickingListBoard Thicking = new ThickingListBoard() { Visibility = Visibility.Hidden };
        IndexConfig Configger = new IndexConfig();
        /// <summary>
        /// Clicking this button only marks a reset; the configuration file is replaced when Save is
        /// pressed.
        /// </summary>
        public WeldalioSecondaryButton btn =new WeldalioSecondaryButton() { Content="恢复默认"};
        public ComboBox combox =new ComboBox();
        
        /// <summary>
        /// Stacks the editing grid above the button row; it becomes the control's Content only at
        /// the end of the constructor.
        /// </summary>
        private System.Windows.Controls.StackPanel rootpanel = new System.Windows.Controls.StackPanel() { Orientation = System.Windows.Controls.Orientation.Vertical };
        /// <summary>
        /// Order matters here: the width is fixed at 713, the two tip helpers run,
        /// CreateZHWindowById builds the controls, and ClearList and initObservableList run
        /// afterwards. Only then is rootpanel assigned as Content, so nothing appears until every
        /// step has finished.
        /// </summary>
        public  QuoteBarConfigBoard(object id)
        {
      
             this.Width = 713f;
            ShowBeforeTip();
            ShowAfterTip();
            this.CreateZHWindowById(id);
            ClearList();
            initObservableList();
            Content = rootpanel;
        }
        public Weldalio.Core.Security one_securty{ get =>_one_securty; set => _one_securty = value; }
        void CloseThisContent()
        {

        }
        public Weldalio.Core.Security three_securty{ get =>_three_securty; set => _three_securty = value; }
        public Weldalio.Core.Security tow_securty{ get => _tow_securty; set => _tow_securty = value; }
        public WeldalioWindow ShowSetWin { get => showSetWin; private set => showSetWin = value; }
#region 描绘整个配置界面
        /// <summary>
        /// 设置成自选栏
        /// </summary>
        void setSelf()
        {
            IsA = false;
            IsHK = false;
            IsUSA = false;
            IsSelf = true;
        }
        /// <summary>
        /// 设置A股操作
        /// </summary>
        void setA()
        {
            IsA = true;
            IsHK = false;
            IsUSA = false;
            IsSelf = false;
        }
        /// <summary>
        /// Like the other three setters, this leaves exactly one of IsA, IsHK, IsUSA and IsSelf
        /// true.
        /// </summary>
        void setHK()
        {
            IsA = false;
   
            IsHK = true;
            IsUSA = false;
            IsSelf = false;
        }
        /// <summary>
        /// 设置美股操作
        /// </summary>
        void setUSA()
        {
            IsA = false;
         
            IsHK = false;
            IsUSA = true;
            IsSelf = false;
        }


        /// <summary>
        /// 初始化控件
        /// </summary>
        /// <param name="id"></param>
        public  void  CreateZHWindowById(object id)
            {
            // The whole build runs inside a try whose catch is empty, so an exception partway
            // through is swallowed and the control keeps only the parts that were added before it.
            try
            {
                setGrid();
        
                #region  配置标题输入部分

                // Showing the input box runs InputBoxShowed, and hiding it hides the Thicking
                // list, so the list does not stay visible over a hidden input.
                this.InputBox.IsVisibleChanged += (s, e) =>
                {
                    if (this.InputBox.IsVisible)
                    {
                       InputBoxShowed();
             
                    }
                    else
                    {
                        if(Thicking!=null)
                        this.Thicking.Visibility =  Visibility.Hidden;

                    }
                };
                this.InputBox.PreviewMouseMove += OnPreviewMouseOver;
                this.InputBox.PreviewMouseDoubleClick += InputBox_PreviewMouseDoubleClick;
                this.InputBox.PreviewMouseDown += OnPreviewInputMouseDown;
      
                // Because pa is the document's only block, clearing pa.Inlines empties the whole
                // title.
                FlowDocument inputDocument = new FlowDocument();
                inputDocument.Blocks.Add(pa);
                InputBox.Document = inputDocument;
    
                this.InputBox.KeyDown+= delegate (object s, KeyEventArgs e)
                {
                return;
                };
  

                this.InputBox.KeyUp += delegate (object s, KeyEventArgs e)
                {



                    if (this.MainControlList.Count.Equals(5))
                    {
                        var x = this.InputBox.Selection;
                    }


                    return;
                };

                // Three TextChanged handlers are attached, and they run in subscription order:
                // TextChangedForRemove sees each change first, then OnInputTextChanged, then the
                // language check below.
                this.InputBox.TextChanged += this.TextChangedForRemove;
                this.InputBox.TextChanged += this.OnInputTextChanged;
                this.InputBox.TextChanged += delegate (object s, TextChangedEventArgs e)
                {

                    try
                    {
                        // At the five-item limit, the input language is forced to English. This
                        // keeps an IME from composing new text. Below the limit, after English was
                        // forced, the language saved in `LastInputLanguage` is restored. Any failure
                        // in switching languages is ignored.
                        if (this.MainControlList.Count.Equals(5))
                        {

                            #region 过滤键盘
                            this.ChangeinputToEnglish();
                            this.IsInputForcedEnglish = true;
                            #endregion

                        }
                        else if (this.IsInputForcedEnglish)
                        {
                            System.Windows.Forms.InputLanguage.CurrentInputLanguage = this.LastInputLanguage;
                            this.IsInputForcedEnglish = false;
                        }
                    }
                    catch (Exception)
                    {
                    }
                };

#endregion

                #region 字符串输入
     

               // With undo turned off, edits in the box, including inlines removed by code, cannot
               // be brought back with the undo command.
               this.InputBox.IsUndoEnabled = false;
                this.InputBox.PreviewKeyDown += OnInputPreviewKeyDown;
                this.Thicking.Width = 250;
                this.Thicking.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                this.Thicking.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                this.Thicking.Margin = ThickingDefaultMargin;
                #region 下拉菜单添加项
                // In order, the four entries read A-share (Shanghai/Shenzhen), Hong Kong, US and
                // custom. item_combox_HK carries the US text and item_combox_USA carries the
                // custom text.
                TextBlock item_combox_A = new TextBlock() { Text = "沪深Ａ股", HorizontalAlignment = System.Windows.HorizontalAlignment.Center };
                TextBlockExtension.SetFontSizeKey(item_combox_A, "FontSize.Normal");
                // The Hong Kong entry is a Label with string content; the other three entries use
                // TextBlocks.
                Label label = new Label() { Content = "港股" ,VerticalContentAlignment=System.Windows.VerticalAlignment.Center,HorizontalContentAlignment= System.Windows.HorizontalAlignment.Center};
                ControlExtension.SetFontSizeKey(label, "FontSize.Normal");
                TextBlock item_combox_HK = new TextBlock() { Text = "美股", HorizontalAlignment = System.Windows.HorizontalAlignment.Center };
                TextBlockExtension.SetFontSizeKey(item_combox_HK, "FontSize.Normal");
                TextBlock item_combox_USA = new TextBlock() { Text = "自定义", HorizontalAlignment = System.Windows.HorizontalAlignment.Center };
                TextBlockExtension.SetFontSizeKey(item_combox_USA, "FontSize.Normal");
                ComboBoxItem aShareItem = new ComboBoxItem() { Content = item_combox_A };
                ComboBoxItem hongKongItem = new ComboBoxItem() { Content = label };
                // The A-share entry is selected before the items are added and before the
                // SelectionChanged handler below is attached, so this initial selection does not
                // run that handler.
                aShareItem.IsSelected = true;
                ComboBoxItem usItem = new ComboBoxItem() { Content = item_combox_HK};





                ComboBoxItem customItem = new ComboBoxItem() { Content= item_combox_USA};

                combox.Items.Clear();
                combox.Items.Add(aShareItem);
                combox.Items.Add(hongKongItem);
                combox.Items.Add(usItem);
                combox.Items.Add(customItem);
                combox.Width = 80;
               
                combox.Margin=new Thickness(1,4,1,4);
                #endregion

                // Each time the control becomes visible, the position stored in Configger chooses
                // the layout. HK, StockA, USA and Self each pass that same value to
                // SetDefaultGroupLayout, and any other value leaves the layout as it is.
                // WhereIsSeletioned is called again for each comparison until one matches.
                IsVisibleChanged += (s, e) =>
                  {
                      if (IsVisible)
                      {
                          if (Configger.WhereIsSeletioned().Equals(XMLPosition.HK))
                          {
                              SetDefaultGroupLayout(XMLPosition.HK);
                          }
                          else if (Configger.WhereIsSeletioned().Equals(XMLPosition.StockA))
                          {
                              SetDefaultGroupLayout(XMLPosition.StockA);
                          }
                          else if (Configger.WhereIsSeletioned().Equals(XMLPosition.USA))
                          {
                              SetDefaultGroupLayout(XMLPosition.USA);
                          }
                          else if (Configger.WhereIsSeletioned().Equals(XMLPosition.Self))
                          {
                              SetDefaultGroupLayout(XMLPosition.Self);
                          }

                      }
                  };
                

               // The chosen entry is found by a substring match on the string form of
               // SelectedValue, so each branch depends on that string containing the entry's label
               // text. The four checks are separate ifs, not an else chain.
               combox.SelectionChanged+= delegate (object s, SelectionChangedEventArgs e) {



                    var item= (e.Source as ComboBox);
                   string value_of_current_item = item.SelectedValue.ToString();
                    // BeforeHand_ReSet is raised before any branch runs and lowered at the end of
                    // the handler.
                    BeforeHand_ReSet = true;
                    if (value_of_current_item.Contains("港股"))
                   {
                        #region 设置成港股的方法
                        setHK();
                        SetDefaultGroupLayout(XMLPosition.HK);
                      
                        #endregion
                    }
                   if (value_of_current_item.Contains("美股"))
                   {
                        #region 设置成美股的方法
                        setUSA();

                        SetDefaultGroupLayout(XMLPosition.USA);
                        #endregion
                    }
                  
                   if (value_of_current_item.Contains("沪深Ａ股"))
                   {
                        #region 设置成A股的方法
                        setA();
                        #region 把已经添加的东西给remove掉

                        // Count is read once into i before the loop, and each pass removes index
                        // 0, so every item present at the start is removed; for example, with 3
                        // items, RemoveAt(0) runs three times.
                        for (int i = this.MainControlList.Count, j = 0; j < i; j++)
                        {

                          this.MainControlList.RemoveAt(0);
                              
                        }
                        pa.Inlines.Clear();

                        // For each security saved under StockA, the matching pick item is taken
                        // out of the candidate lists. listControl_two is searched first, then
                        // listControl_three, then listControl_one.
                        var list = Configger.Get_SecuirtyInformationList_With_XMLPosition(XMLPosition.StockA);
                        #region 这个得到了已经添加的指数

                        foreach (var ap in list)
                        {
                            var curSecurty = ap.security;

                            var matches = listControl_two.Where((ite) => { return ite.Sec.Equals(curSecurty); }).ToList();
                            // Only a single match counts. If a security appears twice in
                            // listControl_two, matches.Count is 2, neither later search runs
                            // because both need a count of 0, and nothing is removed for that
                            // security.
                            if (matches.Count == 1)
                            #region 二线列表
                            {
                                this.listControl_two.Remove(matches[0]);
                            }
                            #endregion
                            else
                            {
                                #region 三线列表
                                if (matches.Count == 0)
                                {
                                    matches = this.listControl_three.Where((ite) => { return ite.Sec.Equals(curSecurty); }).ToList();
                                    if (matches.Count == 1)
                                    {

                                  
                                        this.listControl_three.Remove(matches[0]);
                                        // After a removal from listControl_three, continue skips
                                        // the listControl_one search; the count check below would
                                        // skip it as well, since matches.Count is then 1.
                                        continue;
                                    }
                                }
                                #endregion

                                #region 一线列表
                                if (matches.Count == 0)
                                {
                                    matches = this.listControl_one.Where((ite) => { return ite.Sec.Equals(curSecurty); }).ToList();
                                    if (matches.Count == 1)
                                    {
                                       
                                        this.listControl_one.Remove(matches[0]);
                                    }
                                
                                }
                                #endregion
                            }






                        }

                        #endregion


                        #endregion

                        #endregion
                    }
                 
                    if (value_of_current_item.Contains("自定义"))
                    {
  
                        #region 设置成自定义的方法
                        setSelf();
                        SetDefaultGroupLayout(XMLPosition.Self);
                        #endregion
                    }
                    BeforeHand_ReSet = false;










                };

                this.combox.Padding = new Thickness(4, 0, 0, 0);
                this.combox.Height = 22;
                // combox is sized and padded here but starts hidden.
                this.combox.Visibility = Visibility.Hidden;

                System.Windows.Controls.Separator separator = new System.Windows.Controls.Separator() { Height=1,Margin=new Thickness(0,2,0,2)};

                TextBlock _textBlockForcanAddList = new TextBlock() { Text = "可添加指数:" };
                TextBlockExtension.SetFontSizeKey(_textBlockForcanAddList, "FontSize.Normal");
                _textBlockForcanAddList.Margin = new Thickness(2, 12, 1, 0);
                
            
                //创建栅格布局

                RowDefinition row1 = new RowDefinition();
                // The title row is 32 high, and row2 and row31 are 0 high, so anything placed in
                // them takes no space. row3, row4 and row5 get no height and keep the default of
                // one star.
                row1.Height = new GridLength(32);

                RowDefinition row2 = new RowDefinition();
                row2.Height = new GridLength(0);
                RowDefinition row3 = new RowDefinition();
                RowDefinition row31 = new RowDefinition();
             
                row31.Height = new GridLength(0);
                RowDefinition row4 = new RowDefinition();
                RowDefinition row5 = new RowDefinition();

                // The input box takes 639 of the control's 713 width, which leaves the rest for
                // the count label and the info icon docked after it.
                this.InputBox.Width = 639;

                var i = 60;
                this.grid.Height =i;
                this.grid_two.Height = i;
                this.grid_three.Height = i;


                // The sections scroll inside a bordered ScrollViewer; no vertical scrollbar is
                // drawn.
                ScrollViewer scrollViewer = new ScrollViewer() { VerticalScrollBarVisibility = ScrollBarVisibility.Hidden };
                Border border = new Border() { BorderBrush = System.Windows.Media.Brushes.Black, BorderThickness = new Thickness(1) };
                border.Padding = new Thickness(4);
      
                #region 二级菜单
                // The menu stacks each heading, a 7-high spacer and its grid, with a 14-high
                // spacer after the A-share and Hong Kong sections but none after the US section.
                var menuS = new System.Windows.Controls.StackPanel() { Orientation = System.Windows.Controls.Orientation.Vertical, };
                border.Child = scrollViewer;
                menuS.CanVerticallyScroll = true;
                scrollViewer.Content = menuS;
                #region 沪深
                TextBlock Text_A= new TextBlock() { Text = "沪深A股系列指数", Margin=new Thickness(7,0,0,0) };
                menuS.Children.Add(Text_A);
                TextBlock Text_Space_A = new TextBlock() { Height = 7 };
                menuS.Children.Add(Text_Space_A);
                menuS.Children.Add(grid);
                TextBlock Text_Space_A2 = new TextBlock() { Height = 14 };
                menuS.Children.Add(Text_Space_A2);
                #endregion
                #region
                TextBlock Text_HK = new TextBlock() { Text = "港股系列指数", Margin = new Thickness(7, 0, 0, 0) };
                menuS.Children.Add(Text_HK);
                TextBlock Text_Space_HK = new TextBlock() { Height = 7 };
                menuS.Children.Add(Text_Space_HK);
                menuS.Children.Add(grid_two);
                TextBlock Text_Space_HK2 = new TextBlock() { Height = 14 };
                menuS.Children.Add(Text_Space_HK2);
                #endregion
                #region
                TextBlock Text_USA = new TextBlock() { Text = "美股系列指数", Margin = new Thickness(7, 0, 0, 0) };
                menuS.Children.Add(Text_USA);
                TextBlock Text_Space_USA = new TextBlock() { Height = 7 };
                menuS.Children.Add(Text_Space_USA);
                menuS.Children.Add(grid_three);
                #endregion
                #endregion

                // A PreviewKeyDown event tunnels through EditGrid before it reaches the input box
                // inside it, so this handler can block a key before any text changes.
                this.EditGrid.PreviewKeyDown += delegate (object s, KeyEventArgs e) {


                    // Ctrl+R, as matched by IsKeyPack, is marked handled and goes no further.
                    if (e.IsKeyPack(Key.R, ModifierKeys.Control))
                    {
                        e.Handled = true;
                        return;
                    }

                    // At four picks, the current language is saved in LastInputLanguage; at five,
                    // the input is switched to English. The saved value is therefore the language
                    // in use just before the limit, and it is what the TextChanged handler, Save
                    // and Cancel restore.
                    if (this.MainControlList.Count.Equals(5))
                    {
                        this.ChangeinputToEnglish();
                    }
                    else
                    if (this.MainControlList.Count.Equals(4))
                    {
                        this.LastInputLanguage = System.Windows.Forms.InputLanguage.CurrentInputLanguage;
                    }




                    // At five picks, every key except Delete, Backspace and the four arrows is
                    // blocked and the limit tip opens, so picks can still be removed and the caret
                    // moved.
                    if ((this.MainControlList.Count.Equals(5)) && !e.Key.Equals(Key.Delete) && !e.Key.Equals(Key.Back) && !e.Key.Equals(Key.Left) && !e.Key.Equals(Key.Right) && !e.Key.Equals(Key.Up) && !e.Key.Equals(Key.Down))
                    {

                        AfterTipOpen();
                        e.Handled = true;

                    }

                };

                // Rows are added as row1, row2, row5, row3, row31, row4, so index 2 is row5 and
                // index 3 is row3. The "can add" label goes in row5, the bordered menu in row3 and
                // the separator in the zero-high row2. TitleDock has no row set and sits in row 0,
                // and Thicking spans all six rows from row 0.
                this.EditGrid.RowDefinitions.Add(row1);
                this.EditGrid.RowDefinitions.Add(row2);
                this.EditGrid.RowDefinitions.Add(row5);
                this.EditGrid.RowDefinitions.Add(row3);
                this.EditGrid.RowDefinitions.Add(row31);
                this.EditGrid.RowDefinitions.Add(row4);
                EditGrid.Children.Add(separator);
                EditGrid.Children.Add(_textBlockForcanAddList);
                EditGrid.Children.Add(border);
                EditGrid.Children.Add(TitleDock);
                EditGrid.Children.Add(Thicking);
                Grid.SetRow(_textBlockForcanAddList,2);
                Grid.SetRow(separator, 1);
                Grid.SetRow(border, 3);
                Grid.SetRowSpan(Thicking, 6);
                this.EditGrid.ShowGridLines=false;
                System.Windows.Controls.DockPanel.SetDock(combox, Dock.Left);
                this.TitleDock.Children.Add(this.InputBox);
                

           
                // The counter reads "(n/5)"; here n is the count at build time, for example
                // "(0/5)" when the list is empty.
                LiveOrDie.Text = "(" + this.MainControlList.Count.ToString() + "/5)";
                LiveOrDie.Margin = new Thickness(5, 4, 0, 0);
                System.Windows.Controls.DockPanel.SetDock(InputBox, Dock.Left);
                this.TitleDock.Children.Add(this.LiveOrDie);
                System.Windows.Controls.DockPanel.SetDock(LiveOrDie, Dock.Left);
                WeldalioIcon aboutIcon = new WeldalioIcon("DrawingGroup.About") { Margin = new Thickness(4, 0, 0, 0) };
                ToolTip tooltip = new ToolTip() { Content = "指数栏显示的指数会根据\r\n指数栏宽度进行自适应" };
                aboutIcon.ToolTip = tooltip;
                // Moves the info tooltip 60 to the left of its default position.
                ToolTipService.SetHorizontalOffset(aboutIcon, (0 - (60)));
                this.TitleDock.Children.Add(aboutIcon);
                System.Windows.Controls.DockPanel.SetDock(aboutIcon, Dock.Left);


                rootpanel.Children.Add(this.EditGrid);

                #endregion
                #region 下面两个按钮

                StackPanel stackPanel_two = new StackPanel() { Height = 50, Orientation = System.Windows.Controls.Orientation.Horizontal };
                // A reset clears the title's inlines, calls ResetAGroup and sets IsResetDefualt,
                // so the next Save rebuilds the default file instead of writing the current picks.
                // Nothing is written to disk here.
                btn.Click += delegate (object s, RoutedEventArgs e)
                {
                    BeforeHand_ReSet = true;
                    pa.Inlines.Clear();
                    ResetAGroup();
                    IsResetDefualt = true;
                };
                stackPanel_two.Children.Add(btn);
                stackPanel_two.Children.Add(new TextBlock() { Width = 441 });
                WeldalioPrimaryButton But_Save = new WeldalioPrimaryButton() { ContentKey = "Common.DialogSave" };
                btn.Margin=new Thickness(0,0,0,0);

                //点击保存的时候
                But_Save.Click += delegate (object s, RoutedEventArgs e)
                {

                    try
                    {
                        // Restoring LastInputLanguage first means an English input forced by the
                        // limit does not outlast the window.
                        System.Windows.Forms.InputLanguage.CurrentInputLanguage = this.LastInputLanguage;
                        Configger.GetAGoupCount();
                        // An empty pick list is not saved: the before-tip opens and the window
                        // stays open.
                        if (this.MainControlList.Count.Equals(0))
                        {
                            this.BeforeTipOpen();
                            return;

                        }
                        // Both branches call setA first, so after any successful save the A-share
                        // flag is the one that is set.
                        if (IsResetDefualt)
                        {
                            setA();
                            IsResetDefualt = false;

                            

                                var name = Weldalio.Sdk.Helpers.GetCurUserName();
                                var user_path = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users\\" + name + "\\IndexConfigAHU.xml");

                            // The file is deleted only when it exists. Any other exception is
                            // reported by the catch below, and the window is then not closed.
                            if (File.Exists(user_path))
                                File.Delete(user_path);




                            Configger.Greate_Default_Doc();
                            Passer.SaveData();
                            (this.Parent as WeldalioWindow).Close();
                        }
                        else
                        {
                            setA();
                            // WirteToXMLSetState runs while MainControlList still holds the picks;
                            // only afterwards are the list and the title's inlines cleared.
                            WirteToXMLSetState();
                            #region 把已经添加的东西给remove掉

                            for (int i = this.MainControlList.Count, j = 0; j < i; j++)
                            {

                                this.MainControlList.RemoveAt(0);

                            }
                            pa.Inlines.Clear();

                            // The parent must be a WeldalioWindow; otherwise the cast yields null,
                            // Close throws, and the catch below shows the message with the window
                            // still open.
                            Passer.SaveData();
                            (this.Parent as WeldalioWindow).Close();

                            #endregion

                        }
                    }
                    catch (Exception ex)
                    {
                        // Any exception during Save is shown in a message box instead of closing
                        // the window.
                        System.Windows.MessageBox.Show(ex.Message);
                    }


                };


                WeldalioSecondaryButton But_Quit = new WeldalioSecondaryButton() { ContentKey = "Common.DialogCancel" };
                //点击退出指数栏操作的时候，复原成进来时有的
                But_Quit.Click += delegate (object s, RoutedEventArgs e)                {
                                    // Cancel restores the language, removes every pick from index
                                    // 0, clears the title only if it held something, resets the
                                    // counter and closes the window; any exception here is
                                    // swallowed silently.
                                    try
                    {
                        System.Windows.Forms.InputLanguage.CurrentInputLanguage = LastInputLanguage;
                        var old_count1 = this.MainControlList.Count;
                        for (int i = 0; i < old_count1; i++)
                        {

                            this.MainControlList.RemoveAt(0);

                        }

                        if (!old_count1.Equals(0))
                        {
                            pa.Inlines.Clear();
                        }


                        // After the loop the count is 0, so the label reads "(0/5)".
                        LiveOrDie.Text = "(" + this.MainControlList.Count.ToString() + "/5)";
                        (this.Parent as WeldalioWindow).Close();
                    }
                    catch (Exception)
                    {
                    }


                };
                stackPanel_two.Children.Add(But_Save);
                // Spacers of 441 and 13 separate the reset button from Save and Save from Cancel.
                stackPanel_two.Children.Add(new TextBlock() { Width = 13});

               
                stackPanel_two.Children.Add(But_Quit);
                rootpanel.Children.Add(stackPanel_two);
                #endregion










            }
            catch
            {

            }

        }

  
        private void DebugQuickWatch()
        {
            return;
        }
        #region 添加/移除 证券相关，包括名字简写
        /// <summary>
        /// Maps full index names to shorter display names; for example, "上证指数" becomes "沪指". A name
        /// that isn't a key has no short form here.
        /// </summary>
        public Dictionary<string, string> ShortNameDic = new Dictionary<string, string>() { { "上证指数", "沪指" }, { "深证成指", "深指" }, { "创业板指", "创指" }, { "香港恒生指数", "恒生指数" }, { "恒生综合大型股指数", "恒生大型股" }, { "东京日经225指数", "日经225" }, { "台湾加权指数", "台湾加权" } };

        //Mainlist与识别标题内容相关
        public  ObservableCollection<TempItemInputBox> MainControlList = new ObservableCollection<TempItemInputBox>();



        ObservableCollection<ItemControl> AllControlList = new ObservableCollection<ItemControl>();
        //各个证券类型的list
        private ObservableCollection<ItemControl> listControl_one = new ObservableCollection<ItemControl>();
        /// <summary>
        /// Together with listControl_one and listControl_three, this list holds candidate pick
        /// items; switching to A-share removes the ones whose security is already saved under
        /// StockA.
        /// </summary>
        private ObservableCollection<ItemControl> listControl_two = new ObservableCollection<ItemControl>();
        private ObservableCollection<ItemControl> listControl_three = new ObservableCollection<ItemControl>();

        private ObservableCollection<ItemControl> temp_list_one = new ObservableCollection<ItemControl>();
        private ObservableCollection<ItemControl> remove_list_one = new ObservableCollection<ItemControl>();
        public System.Collections.ObjectModel.ObservableCollection<Run> TxtInputList = new ObservableCollection<Run>();

        private Weldalio.Core.Security ts = new Weldalio.Core.Security(Weldalio.DataModel.Business.Markets.ShenzhenStockA, new Weldalio.Core.Code("300033"));
        private System.Windows.Controls.StackPanel tsp = new System.Windows.Controls.StackPanel { Orientation = Orientation.Horizontal };
        private Button bt1 = new Button();
        private Button bt2 = new Button();
        private Button bt3 = new Button();

#endregion
        #region 组件、控件操作相关
        private object two_lock = new object();

        DispatcherOperation InvokeOperation = null;
        #endregion
        #region 操作输入框的部分
        /// <summary>
        /// Holds the title row, the separator, the "can add" label, the scrolling menu and the
        /// Thicking list in six rows; its PreviewKeyDown handler enforces the five-pick limit.
        /// </summary>
        Grid EditGrid = new Grid() { ShowGridLines=false};
  

        /// <summary>
        /// 左上指数标题
        /// </summary>
        public Paragraph pa = new Paragraph();
    
        /// <summary>
        /// The "(n/5)" counter shown after the input box.
        /// </summary>
        private TextBlock LiveOrDie = new TextBlock();
        #endregion
        #region 鉴别中文输入法相关
        /// <summary>
        /// 最后一次当前输入法的状态
        /// </summary>
        System.Windows.Forms.InputLanguage LastInputLanguage = System.Windows.Forms.InputLanguage.CurrentInputLanguage;
        // Whether the input language is currently forced to English by the item limit.
        bool IsInputForcedEnglish = false;
        #endregion
        #region 增减缩放指数栏记录属性
        /// <summary>
        /// 取到的一个聚合属性
        /// </summary>
        bool IsA = false;
        /// <summary>
        /// One of the four market flags, with IsA, IsUSA and IsSelf; the set* methods keep exactly
        /// one of them true.
        /// </summary>
        bool IsHK = false;
        bool IsUSA = false;
        bool IsSelf = false;
        /// <summary>
        /// 记录是否是点击了恢复默认的按钮
        /// </summary>
        bool IsResetDefualt = false;
        #region 增加删除时记录事件与处理器

        //保存事件发起的记录
        public List<InlineUIContainer> Remove_Event_List = new List<InlineUIContainer>();
        //用来记录是缩写点击还是删除点击打开弹出窗口的 
        bool IsFromBack = false;
        #endregion

        #endregion
        #region  悬浮提示
        /// <summary>
        /// BeforeTipOpen is called when Save is pressed with no picks, and AfterTipOpen when a key
        /// is blocked at five picks; ShowBeforeTip and ShowAfterTip run in the constructor before
        /// the controls are built.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer before_tip_timer = new System.Windows.Threading.DispatcherTimer();
        private System.Windows.Controls.Primitives.Popup before_tip_popup = new System.Windows.Controls.Primitives.Popup();
        private System.Windows.Threading.DispatcherTimer after_tip_timer = new System.Windows.Threading.DispatcherTimer();
        private System.Windows.Controls.Primitives.Popup after_tip_popup=new System.Windows.Controls.Primitives.Popup();
        #endregion
     
        bool IsFromThickingDown = false;

        /// <summary>
        /// 用于记录可否添加指数的记录
        /// </summary>
        bool IsCanAddInControlBox = false;
        int i;
        #endregion


    }



}
