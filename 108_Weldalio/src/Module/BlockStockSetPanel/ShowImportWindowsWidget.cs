/*
 * Shows a dialog widget that imports stock codes into the favourites list or into a chosen block,
 * either from a file the user picks or from products found by a FindProducts scan. Each time the
 * widget becomes visible, a background task runs that scan and posts one preselected grid row per
 * found product onto the UI thread. On confirm, codes come from the picked file (local mode) and
 * from ticked rows, and are checked against a 600-item favourites limit and a 300-item block
 * limit. They are then resolved with a fuzzy security request and passed to BlockManager. The
 * target depends on IsFromToFavorite, IsFromToBlocklist, block and BlockManager, which need to be
 * set before confirm, and CreateDefaultLayout builds the visual tree once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Security.AccessControl;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using Weldalio.Core;
using Weldalio.Core.Win;
using Weldalio.Sdk;
using Weldalio.Sdk.Accounting;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using static Weldalio.Sdk.NewProtocol;
using Weldalio.Sdk.Text;
using Module.BlockStockSetPanel.Widgets.ShowImportWindows.Widget;
using System.Windows.Threading;
using DataGrid = System.Windows.Controls.DataGrid;

namespace Module.BlockStockSetPanel
{
    public class ShowImportWindowsWidget : Widget, IBlockStockSetable, IBlock, IwhereFromImport
    {
        /// <summary>
        /// Receives the resolved securities in localImport and itemIport; nothing in this class
        /// assigns it except the BlockManager setter, so it must be set before a confirm that
        /// passes the limit checks.
        /// </summary>
        private IBlockStockChangeSetable blockManager;
        public readonly ViewableModule ParentModule;
        private Task forXP;
        private Action searchPathAction;
        private Task searchPathTask;
        public string page_from;
        private Block _block;
        /// <summary>
        /// Always reports false, and the setter discards any value.
        /// </summary>
        public override bool isLogicSealMember
        {
            get { return false; }
            set { }
        }
        public IBlockStockChangeSetable BlockManager
        {
            get { return blockManager; }
            set { blockManager = value; }
        }
        public static ViewableModule ParentModuleTwo { get; set; }
        public ProductsDate prote { get; set; }
        public int checkBoxCount { get; set; }     //dateGrid CheckBox选中的个数
        /// <summary>
        /// Number of codes being imported, compared against the favourites limit in
        /// ShowTipWithBlock; both confirm paths set it equal to Local_Count_b right before that
        /// check.
        /// </summary>
        public int Count_b { get; set; }    //导入板块时品种数量
        /// <summary>
        /// Number of codes being imported, compared against the block limits in ShowTipWithBlock.
        /// </summary>
        public int Local_Count_b { get; set; }  //本机导入时字符串的个数
        private Grid MainPanel = new Grid();    //总份data
        private Grid title = new Grid();        //上部份    
        private Border title_border = new Border();//上部的Border
        private Border down_border = new Border();  //下部的Border
        private Grid down = new Grid(); //下部
        private CheckBox checkbox = new CheckBox(); //判断CheckBox是否选中的
        private DockPanel downDock = new DockPanel();//下部的DoclPanel
        /// <summary>
        /// Codes parsed from the file picked in buttonForChooseDate, consumed by the local branch
        /// of buttonForConfirm.
        /// </summary>
        public List<string> LocalCodeList = new List<string>();
        ImportSecurityToOtherProducts ImportSecurityBlock = new ImportSecurityToOtherProducts();
        private Binding bind = new Binding("choose");
        public string DFCF_inputString { get; set; }         //东方财富路径
        public string BRITEZA_inputString { get; set; }           //通达信路径
        #region 错误页面Label
        Label label = new Label();
        TextBlock label1 = new TextBlock();
        TextBlock label2 = new TextBlock() { TextDecorations = TextDecorations.Underline, TextAlignment = TextAlignment.Left };
        #endregion
        #region "文件的路径"
        /// <summary>
        /// Static, so every instance of this widget shares the last picked path.
        /// </summary>
        private static string  filePath { get; set; }

        public static string FilePath
        {
            get { return filePath; }
            set { filePath = value; }
        }
        #endregion
        #region "下部按钮"
        Button chooseDate = new NomalBtn()//选择路径()
        {
            HorizontalAlignment = HorizontalAlignment.Center,
            VerticalContentAlignment = VerticalAlignment.Center,
        };
        Button confirm = new OkButton()//确定
        {
            HorizontalAlignment = HorizontalAlignment.Center,
            VerticalContentAlignment = VerticalAlignment.Center,
        };
        Button concel = new DialogButton("Common.DialogCancel")//取消
        {
            HorizontalAlignment = HorizontalAlignment.Center,
            VerticalContentAlignment = VerticalAlignment.Center,
        };
        #region  设置按钮
        /// <summary>
        /// Wires the three bottom buttons; called once from CreateDefaultLayout, so each handler is
        /// attached a single time.
        /// </summary>
        private void setButton()
        {
            chooseDate.SetContentKey("ShowImportWindows.SelectData");
            chooseDate.Click += async (sender, e) =>
            {
                try
                {
                    // Manual file import is refused on XP with a tip; otherwise the file dialog
                    // runs and the text box shows the resulting path.
                    if (Helpers.GetWindowsVersion() == WinVersion.XP)
                    {
                        make_Tip("XP系统下暂不支持手动导入").ShowDialog();
                        return;
                    }
                    else
                    {
                        buttonForChooseDate();
                    }
                    // FilePath is only updated when the dialog returns true, so after a cancelled
                    // dialog the box still shows the previous (static) path.
                    txt.Text = FilePath;
                }
                catch (Exception ex)
                {
                    make_Tip(ex.Message).ShowDialog();
                }
            };
            concel.Click += async (sender, e) =>
            {
                buttonForConcel();
            };
            // Any exception from the confirm flow, including the async security lookups awaited in
            // ShowTipWithBlock, ends up as a tip window here rather than escaping the event
            // handler.
            confirm.Click += async (sender, e) =>
            {
                try
                {
                    await buttonForConfirm();
                }
                catch (Exception ex)
                {
                    make_Tip(ex.Message).ShowDialog();
                }
            };
        }
        #endregion
        #endregion
        #region "quert窗口的上下两部分"
        #region "设置MainPanel上下份"
        /// <summary>
        /// Stacks the title grid (data grid) in row 0 and the down grid (labels, path box, buttons)
        /// in row 1 of MainPanel.
        /// </summary>
        void setMainPanel()
        {
            RowDefinition row0 = new RowDefinition();
            RowDefinition row1 = new RowDefinition();
            MainPanel.Margin = new Thickness(10, 10, 10, 10);
            MainPanel.RowDefinitions.Add(row0);
            MainPanel.RowDefinitions.Add(row1);
            MainPanel.Children.Add(title);
            MainPanel.Children.Add(down);
            Grid.SetRow(title, 0);
            Grid.SetRow(down, 1);
        }
        #endregion
        #region "设置Datagrid上的Border"
        /// <summary>
        /// Puts the data grid inside a one-pixel border whose brush follows the theme key.
        /// </summary>
        void setTitleBorder()
        {
            title_border.SetValue(Border.BorderThicknessProperty, new Thickness(1));
            title_border.SetBorderBrushKey(BrushKeys.Border);
            title_border.Child = dategrid;
        }
        #endregion
        #region "设置title"
        void setTitle()
        {
            title.Children.Add(title_border);
        }
        #endregion
        #region "设置错误页面的超链接"
        void useWeb()
        {
            ExplorerHelper.OpenHttp("http://t.10jqka.com.cn/pid_87106976.shtml"); 
        }
        void labelMouseEnter()
        {   
            label2.Cursor = System.Windows.Input.Cursors.Hand;
        }  
        #endregion
        #region "设置Down"
        /// <summary>
        /// Lays out a 4-row, 4-column grid: the tutorial labels dock across columns 0-1 of row 0,
        /// the path box fills row 1 columns 0-2 beside the choose button in column 3, and confirm
        /// and cancel sit in row 3 columns 2 and 3.
        /// </summary>
        void setDown()
        {
            down.RowDefinitions.Add(new RowDefinition());
            down.RowDefinitions.Add(new RowDefinition());
            down.RowDefinitions.Add(new RowDefinition());
            down.RowDefinitions.Add(new RowDefinition());
            label1.SetForegroundKey(BrushKeys.Text);
            label2.SetForegroundKey(BrushKeys.ImageBlue);
            // Clicking the underlined tutorial text opens a web page, and hovering switches to a
            // hand cursor.
            label2.MouseDown += ((s, e) =>
            {
                useWeb();
            });
            label2.MouseEnter += ((s1, e1) =>
            {
                labelMouseEnter();
            });
            ColumnDefinition column0 = new ColumnDefinition();
            ColumnDefinition column1 = new ColumnDefinition();
            down.ColumnDefinitions.Add(column0);
            down.ColumnDefinitions.Add(column1);
            Grid.SetColumnSpan(downDock, 2);
            down.ColumnDefinitions.Add(new ColumnDefinition());
            down.ColumnDefinitions.Add(new ColumnDefinition());
            down.Children.Add(downDock);
            downDock.AddChild(label1, Dock.Left);
            downDock.AddChild(label2, Dock.Right);
            down.Children.Add(chooseDate);
            down.Children.Add(confirm);
            down.Children.Add(concel);
            down.Children.Add(txt);
            Grid.SetRow(txt, 1);
            Grid.SetColumn(txt, 0);
            Grid.SetColumnSpan(txt, 3);
            Grid.SetRow(chooseDate, 1);
            Grid.SetColumn(chooseDate, 3);
            Grid.SetRow(confirm, 3);
            Grid.SetColumn(confirm, 2);
            Grid.SetRow(concel, 3);
            Grid.SetColumn(concel, 3);
        }
        #endregion
        TextBox txt = new TextBox() { Margin = new Thickness(0, 0, 4, 0) };
        #endregion
        #region 构造queryWindow函数
        public ShowImportWindowsWidget(ViewableModule parent_module)
            : base(parent_module)
        {
            WidgetKey = InternalKeys.ShowImporWindows;
            label.SetContentKey("ShowImportWindows.importSecurity");
            label1.SetResourceReference(TextBlock.TextProperty, "ShowImportWindows.manualImport");
            label2.SetResourceReference(TextBlock.TextProperty, "ShowImportWindows.manualImportTutorials");
            // Only a change to visible (NewValue true) starts a scan; hiding the widget starts
            // nothing.
            this.IsVisibleChanged += ((s, e) =>
            {
                if ((bool)e.NewValue)
                {
                    // Runs off the UI thread: getProducts fills findPro, then
                    // FindThreeProductsPath reads it and posts grid rows back through the
                    // dispatcher.
                    searchPathAction = () =>
                    {
                        findPro.getProducts();
                        FindThreeProductsPath();
                    };
                    searchPathTask = Task.Factory.StartNew(searchPathAction);  
                }
            });
            ParentModule = parent_module;
            setDatagrid();
        }
        #endregion

        #region "按钮事件"
        private void buttonForConcel()
        {
            ParentWindow.Close();
        }
        #region "选择路径事件"
        /// <summary>
        /// The ".ini", ".sel", ".ebk" and ".blk" branches each replace LocalCodeList. Every
        /// recognised file sets local mode, so the next confirm takes the local path.
        /// </summary>
        void buttonForChooseDate()
        {
            Microsoft.Win32.OpenFileDialog fd = new Microsoft.Win32.OpenFileDialog()
            {
                Filter = "自选股文件|*.ini;*.sel;*.ebk;*.blk",
                FilterIndex = 1, //默认选择第一个文件类型
            };
            if (fd.ShowDialog() == true)
            {
                FilePath = System.IO.Path.GetFullPath(fd.FileName);
                string file_Format = fd.SafeFileName;
                if (file_Format != null)
                {
                    // Matches every dot-plus-word run in the file name, so "a.b.ini" yields ".b"
                    // and ".ini"; the loop handles each match, and a later recognised extension
                    // overwrites what an earlier one set.
                    MatchCollection mc = Regex.Matches(file_Format, @"\.\w+");
                    foreach (Match m in mc)
                    {
                        // Only the exact spellings ".ini" and ".sel" are recognised in lowercase;
                        // ".ebk" and ".blk" are recognised in lower or upper case, and any other
                        // run such as ".Ini" leaves LocalCodeList and ISLocalMode untouched.
                        if (m.Value == ".ini")
                        {
                            ISLocalMode = true;
                            FileKey = System.IO.File.ReadAllText(FilePath);
                            LocalCodeList = ImportSecurityBlock.matchFileAndAdToSecurityList(FileKey);
                        }
                        else if (m.Value == ".sel")
                        {
                            ISLocalMode = true;
                            using (FileStream fs = new FileStream(FilePath, System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.Read))
                            {
                                // Reads the whole file into one buffer sized from the stream
                                // length and decodes it with the system default code page before
                                // parsing.
                                byte[] bufferw = new byte[fs.Length];
                                int length = fs.Read(bufferw, 0, bufferw.Length);
                                //读出来的字符串
                                string con = Encoding.Default.GetString(bufferw, 0, length);
                                FileKey = con;
                            }
                            LocalCodeList = ImportSecurityBlock.mathSelFileTOSecurityList(FileKey);
                        }
                        else if (m.Value == ".ebk" || m.Value == ".EBK")
                        {
                            ISLocalMode = true;
                            FileKey = System.IO.File.ReadAllText(FilePath);
                            LocalCodeList = ImportSecurityBlock.Local_matchBRITEZA_File(FileKey);
                        }
                        else if (m.Value == ".BLK" || m.Value == ".blk")
                        {
                            ISLocalMode = true;
                            using (FileStream fs = new FileStream(FilePath, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read))
                            {
                                byte[] localFile = new byte[fs.Length];
                                int length = fs.Read(localFile, 0, localFile.Length);
                                // The file is decoded as ASCII and split into word runs; runs of
                                // three characters or fewer are dropped.
                                MatchCollection match = Regex.Matches(Encoding.ASCII.GetString(localFile, 0, length), @"\w+");
                                LocalCodeList = new List<string>();

                                foreach (Match m1 in match)
                                {
                                    if (m1.Value.Length > 3)
                                    {
                                        LocalCodeList.Add(m1.Value);
                                    }
                                }
                                // The first kept run loses 2 leading characters and every later
                                // run loses 4, so "abcdefgh" first becomes "cdefgh" and later
                                // becomes "efgh"; a later run of exactly 4 characters becomes an
                                // empty string.
                                for (int i = 0; i < LocalCodeList.Count; i++)
                                {
                                    if (i == 0)
                                    {
                                        LocalCodeList[i] = LocalCodeList[i].Substring(2);
                                    }
                                    else
                                    {
                                        LocalCodeList[i] = LocalCodeList[i].Substring(4);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        public bool ISLocalMode { get; set; }
        public string FileKey { get; set; }
        /// <summary>
        /// Resolves the codes with a fuzzy security request and adds the hits to favourites or to
        /// block; favourites wins if both flags are set, and nothing is added when the request
        /// returns no securities.
        /// </summary>
        private async void localImport(List<string> codelist1)
        {
            List<string> codelist = new List<string>();
            codelist = codelist1;
            var num = codelist.Count;
            if (codelist !=null)
            {
                var securityblock =new SearchLikeSecurityReplyData(await NewProtocol.DataCenter.RequestFuzzySecurityV2(codelist));
                if (securityblock.securities.Count.Equals(0))
                {
                    return;
                }
                List<Security> slist = securityblock.securities;
                if (_IsFromToFavorite)
                {
                    blockManager.AddSecurityToBlock(Blocks.my_favourite, slist);
                }
                else if (_IsFromToBlocklist)
                {
                    blockManager.AddSecurityToBlock(block, slist);
                }
            }
        }
        #endregion
        #endregion
        #region "设置Check"
        /// <summary>
        /// Builds a CheckBox template bound two-way to "choose" with PropertyChanged updates, so
        /// ticking a cell writes ProductsDate.choose at once, which buttonForConfirm then reads.
        /// </summary>
        FrameworkElementFactory getCheckBoxFrameworkElementFactory()
        {
            FrameworkElementFactory factory = new FrameworkElementFactory(typeof(CheckBox));
            Binding check_binding = new Binding("choose")
            {
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            };
            factory.SetValue(CheckBox.IsCheckedProperty, check_binding);
            return factory;
        }
        DataTemplate getDataTemplate()
        {
            DataTemplate data_template = new DataTemplate()
            {
                VisualTree = getCheckBoxFrameworkElementFactory()
            };
            return data_template;
        }
        DataGridTemplateColumn getCheckBoxColumn(string header)
        {
            DataGridTemplateColumn column = new DataGridTemplateColumn()
            {
                Header = header,
                CellTemplate = getDataTemplate()
            };
            return column;
        }
        #endregion
        #region "设置表头Header文本"

        /// <summary>
        /// The header text is a resource reference, so it follows a language change without
        /// rebuilding the grid.
        /// </summary>
        public TextBlock MakeLanguageChangedText(string resource)
        {
            var header = new TextBlock();
            header.SetResourceReference(TextBlock.TextProperty, resource);
            return header;
        }
        #endregion
        ProductsDate proDate = new ProductsDate();
        #region "设置datagrid"
        DataGrid dategrid = new DataGrid();//初始化表头控件
        ObservableCollection<ProductsDate> dateSource = new ObservableCollection<ProductsDate>();
        public void setDatagrid()
        {
            dategrid.CanUserAddRows = false;
            dategrid.CanUserResizeColumns = false;
            dategrid.CanUserResizeRows = false;
            dategrid.CanUserSortColumns = false;
            dategrid.CanUserReorderColumns = false;
            TextBlock choose_textblock = MakeLanguageChangedText("ShowImportWindows.choose");
            TextBlock productName_textblock = MakeLanguageChangedText("ShowImportWindows.productName");
            TextBlock userName_textblock = MakeLanguageChangedText("ShowImportWindows.userName");
            TextBlock securitiesCount_textblock = MakeLanguageChangedText("ShowImportWindows.securitiesCount");
            dategrid.AutoGeneratingColumn += ((s, e) =>
            {
                // The "choose" property gets the template checkbox column; every other property
                // column is made read-only.
                if (e.PropertyName == "choose")//列名==choose的做成选择框（content = false）
                {                  
                    e.Column = getCheckBoxColumn("choose");
                }
                else if (e.PropertyName != "choose")//列名!=choose的做成只读字符串
                {
                    e.Column.IsReadOnly = true;
                }
                else if (e.PropertyName != "choose" && e.PropertyName != "客户端名称" && e.PropertyName != "用户名称" && e.PropertyName != "股票数量")
                {
                    e.Column.Visibility = Visibility.Collapsed;
                }
                #region "策略段"
                // The four known properties get localized TextBlock headers in place of their raw
                // property names.
                if (e.PropertyName == "productname")
                {
                    e.Column.Header = productName_textblock;
                }
                if (e.PropertyName == "choose")
                {
                    e.Column.Header = choose_textblock;
                }
                if (e.PropertyName == "username")
                {
                    e.Column.Header = userName_textblock;
                }
                if (e.PropertyName == "securitiescount")
                {
                    e.Column.Header = securitiesCount_textblock;
                }
                #endregion
            });
            // Sets the grid-wide cell style resource once per generated column.
            dategrid.AutoGeneratingColumn += ((s, e) =>
            {
                dategrid.SetResourceReference(DataGrid.CellStyleProperty, "constDataGridCellFore");
            });
        }
        #endregion
        #region "如果点击确定"
        async Task buttonForConfirm()
        {
            #region "本机导入如果点击确定"
            // Local mode is cleared first, so a second confirm without picking a file again does
            // not re-import the same file codes.
            if (ISLocalMode == true)
            {
                ISLocalMode = false;
                if (LocalCodeList != null)
                {
                    // Both counters are set to the file's code count, e.g. 40 codes, because
                    // ShowTipWithBlock uses Count_b for favourites and Local_Count_b for blocks.
                    Count_b = Local_Count_b = LocalCodeList.Count;
                    await ShowTipWithBlock();
                    if (IsCanAdd ==false)
                    {
                        return;
                    }
                    // localImport is started without being awaited; execution then goes on to
                    // gather codes from ticked rows below.
                    localImport(LocalCodeList);
                }
            }
            #endregion
            #region "其他软件导入如果点击确定"
            // A HashSet, so a code found in more than one source is counted and imported once;
            // e.g. 10 ticked codes with 3 repeats give Count_b = 7.
            HashSet<string> codelist2 = new HashSet<string>();
            if (findPro.IsHaveDFCF)
            {
                IEnumerable<ProductsDate> datalist = dategrid.ItemsSource as IEnumerable<ProductsDate>;
                // A ticked row is matched to DFCF_UserAndSecurityList by username only, and the
                // first matching key supplies its codes.
                foreach (ProductsDate p in datalist)
                {
                    string un = p.username;
                    dategrid.ItemsSource = null;
                    dategrid.ItemsSource = datalist;
                    if (p.choose == true)
                    {
                        foreach (KeyValuePair<string, string> kvp in findPro.DFCF_UserAndSecurityList)
                        {
                            if (kvp.Key == un)
                            {
                                foreach (string code in ImportSecurityBlock.matchFileAndAdToSecurityList(kvp.Value))
                                {
                                    codelist2.Add(code);
                                }
                                break;
                            }
                        }
                    }
                }
            }
          
            if (findPro.IsHaveBRITEZA && findPro.TDXcodeList != null)
            {
                IEnumerable<ProductsDate> datalist = dategrid.ItemsSource as IEnumerable<ProductsDate>;
                foreach (ProductsDate p in datalist)
                {
                    // TDXcodeList is added only for a ticked row whose productname equals
                    // BRITEZA_ProductName.
                    if (p.choose == true && p.productname == findPro.BRITEZA_ProductName)
                    {
                        foreach (string code in findPro.TDXcodeList)
                        {
                            codelist2.Add(code);
                        }
                    }
                }
            }
            if (findPro.IsHaveDZH && findPro.DZH_CodeList !=null)
            {
                IEnumerable<ProductsDate> datalist = dategrid.ItemsSource as IEnumerable<ProductsDate>;
                foreach (ProductsDate p in datalist)
                {
                    if (p.choose == true && p.productname == findPro.DZH_ProductName)
                    {
                        foreach (string code in findPro.DZH_CodeList)
                        {
                            codelist2.Add(code);
                        }
                    }
                }
            }
            // With no codes gathered, no limit check or import runs, but the window is still
            // closed below.
            if (codelist2.Count > 0)
            {
                Local_Count_b = Count_b = codelist2.Count;
                await ShowTipWithBlock();
                if (IsCanAdd == false)
                {
                    return;
                }
                itemIport(codelist2);
            }
            buttonForConcel();
            #endregion
        }
        #endregion
        public bool IsCanAdd { get; set; }
        /// <summary>
        /// Sets IsCanAdd, which callers test after awaiting; it stays true unless a limit would be
        /// exceeded, and a tip window is shown for each refusal.
        /// </summary>
        private async Task ShowTipWithBlock()
        {
            this.IsCanAdd = true;
            var slist = await NewProtocol.SelfStock.Query();
            if (_IsFromToFavorite==true)//自选股导入
            {
                // Free favourites slots are 600 minus the current count; e.g. 580 held and Count_b
                // 50 gives 50 - 20 = 30 > 0, so the import is refused.
                if (Count_b - (600 - slist.Count) > 0)
                {
                    make_Tip("自选股数量限600个品种，请删除一些后再进行导入").ShowDialog();
                    this.IsCanAdd = false;
                    return;
                }
            }
            else if (_IsFromToBlocklist ==true)//板块导入
            {
                var glist_local = BlockStockManager.current.GetBlockSecurities(block.id);
                // Free block slots are 300 minus the block's current count; e.g. 290 held and 15
                // new gives 15 - 10 = 5 > 0 and a refusal, unless the block is the favourites
                // block.
                if (Local_Count_b - (300 - glist_local.Count) > 0  && block.id !=Blocks.my_favourite.id)
                {
                    make_Tip("自定义板块数量限300个品种，请删除一些后再进行导入。").ShowDialog();
                    this.IsCanAdd = false;
                    return;
                }
                // When the target block is the favourites block, the 600-item favourites limit
                // applies to it instead.
                if (Local_Count_b - (600 - slist.Count) > 0)
                {
                    if (block.Equals(Blocks.my_favourite))
                    {
                        make_Tip("自选股数量限600个品种，请删除一些后再进行导入").ShowDialog();
                        this.IsCanAdd = false;
                    }
                }
            }
        }
        /// <summary>
        /// Shows a single DufaultShowImportWindowsUI row when neither DFCF nor BRITEZA products
        /// were found; each call attaches another column handler that makes the grid read-only for
        /// string columns.
        /// </summary>
        private void setDefaultUI()
        {
            dategrid.ItemsSource = null;
            dategrid.AutoGeneratingColumn += ((s, e) =>
            {
                if (e.PropertyType == typeof(string))
                {
                    dategrid.IsReadOnly = true;
                } 
            });
            List<DufaultShowImportWindowsUI> datesource = new List<DufaultShowImportWindowsUI>();
            datesource.Add(new DufaultShowImportWindowsUI());
            dategrid.ItemsSource = datesource;
        }
        public bool StatePro{ get; set; }
        public void SetSource()
        {
            dategrid.ItemsSource = dateSource;
        }
        /// <summary>
        /// New rows start with choose set to true, so every found product is preselected for
        /// import.
        /// </summary>
        private ProductsDate createProduct(string pname, string uname, int count)
        {
            ProductsDate p = new ProductsDate();
            p.productname = pname;
            p.username = uname;
            p.securitiescount = count;
            p.choose = true;
            return p;
        }
        /// <summary>
        /// The row is built into the shared field pro and copied to the local item before dispatch,
        /// so the queued action keeps this row even if a later call overwrites pro.
        /// </summary>
        private void creadDFCFItems(string pname, string uname, int count)
        {
            pro = createProduct(pname, uname, count);
            DFCF_inputString = findPro.DFCF_InptString;
            ProductsDate item = pro;
            // The row is added to dateSource and ItemsSource is assigned through the dispatcher on
            // the UI thread.
            Dispatcher.BeginInvoke(DispatcherPriority.Send, (Action)(() =>
            {
                dateSource.Add(item);
                SetSource();
            }));
        }
        private void create_DZH_Item(string pname, string uname, int count)
        {
            ProductsDate p = createProduct(pname, uname, count);
            Dispatcher.BeginInvoke(DispatcherPriority.Normal, (Action)(() =>
            {
                dateSource.Add(p);
                SetSource();
            }));
        }
        public int Counts { get; set; }
        ProductsDate pro = new ProductsDate();
        FindProducts findPro = new FindProducts();
        public Block block
        {
            get { return _block; }
            set { _block = value; }
        }
        Block b_ID = new Block(BlockStockLeftModule.B_ID, BlockStockLeftModule.B_Name);
        /// <summary>
        /// Runs on the background scan task and touches the grid only through
        /// Dispatcher.BeginInvoke; it expects findPro.getProducts to have run first.
        /// </summary>
        private void FindThreeProductsPath()
        {
            if (findPro.IsHaveDFCF)
            {
                foreach (KeyValuePair<string, int> kvp in findPro.DFCF_UserAndCounts)
                {
                    creadDFCFItems(findPro.DFCF_ProductName, kvp.Key, kvp.Value);
                }
            }
            if (findPro.IsHaveBRITEZA) 
            {
                // Uses TDXcodeList.Count as the row's security count, so TDXcodeList must be
                // non-null whenever IsHaveBRITEZA is true.
                pro = createProduct(findPro.BRITEZA_ProductName, findPro.BRITEZA_Uname, findPro.TDXcodeList.Count);
                BRITEZA_inputString = findPro.BRITEZA_InptSTring;
                ProductsDate item = pro;
                Dispatcher.BeginInvoke(DispatcherPriority.Send, (Action)(() =>
                {
                    dateSource.Add(item);
                    SetSource();
                }));
            }
            // If DZH is the only source found, this placeholder is queued first; the DZH row,
            // queued later at Normal priority, then calls SetSource and replaces it with
            // dateSource.
            if (findPro.IsHaveDFCF == false && findPro.IsHaveBRITEZA == false)
            {
                Dispatcher.BeginInvoke(DispatcherPriority.Send, (Action)(() =>
                {
                    setDefaultUI();
                }));
            }
            if (findPro.IsHaveDZH)
            {
                create_DZH_Item(findPro.DZH_ProductName,findPro.DZH_UserName,findPro.DZH_SecuritiesCount);
            }
            // With no source found at all, the placeholder row is replaced by an empty list,
            // leaving only the column headers.
            if (findPro.IsHaveDFCF ==false && findPro.IsHaveBRITEZA == false  && findPro.IsHaveDZH ==false)
            {
                Dispatcher.BeginInvoke(DispatcherPriority.Send, (Action)(() =>
                {
                    dategrid.ItemsSource = null;
                    List<DufaultShowImportWindowsUI> liset = new List<DufaultShowImportWindowsUI>();
                    dategrid.ItemsSource = liset;
                }));
            }
        }
        private bool _IsFromToFavorite = false;
        private bool _IsFromToBlocklist = false;
        public bool IsFromToFavorite
        {
            get { return _IsFromToFavorite; }
            set{ _IsFromToFavorite = value;}
        }
        public bool IsFromToBlocklist
        {
            get { return _IsFromToBlocklist; }
            set { _IsFromToBlocklist = value;}
        }
        /// <summary>
        /// Like localImport, but for codes from ticked rows; a block whose IsBad is true gets
        /// nothing, and favourites wins if both flags are set.
        /// </summary>
        public  async void itemIport(HashSet<string> securityList)
        {
            var num = securityList.Count;
            if (securityList != null)
            {
                var securityblock = new SearchLikeSecurityReplyData(await NewProtocol.DataCenter.RequestFuzzySecurityV2(securityList));
                List<Security> securitylist = securityblock.securities;
                if (_IsFromToFavorite)
                {
                    blockManager.AddSecurityToBlock(Blocks.my_favourite, securitylist);
                }
                else if(_IsFromToBlocklist)
                {
                    if (block.IsBad ==true)
                    {
                        return;
                    }
                    blockManager.AddSecurityToBlock(block, securitylist);
                }
            }
        }
        /// <summary>
        /// Builds a modal tip with the message centred in the 60-pixel middle row and an OK button
        /// docked right in the bottom row; callers show it with ShowDialog.
        /// </summary>
        private WeldalioWindow make_Tip(string yourTip)
        {
            WeldalioWindow win1 = new WeldalioWindow(false, false)
            {
                Padding = new Thickness(5),
                Title = "提示",
                MinWidth = 300,
                MinHeight = 130,
                SizeToContent = SizeToContent.WidthAndHeight,
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                ResizeMode = ResizeMode.NoResize
            };
            // The minimize and maximize buttons are hidden only once the window has loaded.
            win1.Loaded += ((s1, e1) =>
            {
                win1.SetTitleContent("提示");
                win1.MaximizeButton.Visibility = Visibility.Collapsed;
                win1.MinimizeButton.Visibility = Visibility.Collapsed;
                win1.ResizeMode = ResizeMode.NoResize;
            });
            Grid mainpanel1 = new Grid();
            RowDefinition row0_1 = new RowDefinition() { Height = new GridLength(30) };
            RowDefinition row1_1 = new RowDefinition() { Height = new GridLength(60) };
            RowDefinition row2_1 = new RowDefinition() { Height = new GridLength(30) };
            mainpanel1.RowDefinitions.Add(row0_1);
            mainpanel1.RowDefinitions.Add(row1_1);
            mainpanel1.RowDefinitions.Add(row2_1);
            mainpanel1.Margin = new Thickness(8);
            Label label = new Label()
            {
                HorizontalAlignment = HorizontalAlignment.Center,
                Content = yourTip,
            };

            DialogButton ok1 = new DialogButton("Common.DialogOK")
            {
                Margin = new Thickness(0, 0, 0, 0)
            };
            DockPanel dockpanel = new DockPanel()
            {
                LastChildFill = false,
                Margin = new Thickness(0, 0, 2, 0),
            };
            dockpanel.Children.Add(ok1);
            DockPanel.SetDock(ok1, Dock.Right);
            ok1.Click += ((s2, e2) =>
            {
                win1.Close();
            });
            mainpanel1.Children.Add(label);
            mainpanel1.Children.Add(dockpanel);
            Grid.SetRow(dockpanel, 2);
            Grid.SetRow(label, 1);
            win1.Content = mainpanel1;
            return win1;
        }
        /// <summary>
        /// Builds the layout in dependency order: the grid goes into its border, the border into
        /// the title grid, and title and down into MainPanel; a second call would re-add elements
        /// that already have a parent.
        /// </summary>
        public override WidgetLayout CreateDefaultLayout()
        {
            setButton();
            setTitleBorder();
            setTitle();
            setDown();
            setMainPanel();
            var layout = new WidgetLayout
            {
                Content = MainPanel,
            };
            layout.SetBackgroundKey(BrushKeys.Window);
            return layout;
        }

        public override void StartDataFeed()
        {
        }

        public override void StopDataFeed()
        {
        }

        public override void MarketChanged(string market)
        {
        }
    }

}
