/*
 * Builds an import window that adds securities to the favourites list or to a custom block, taking
 * them either from watch lists found in other installed products or from a local file. Each time
 * the widget becomes visible, a background task runs findPro.getProducts. FindThreeProductsPath
 * then marshals one checkable ProductsDate row per product or user into dateSource, which the
 * DataGrid shows. Choosing a file parses it by extension into LocalCodeList or ToImportSecurities
 * and sets ISLocalMode. Confirm imports the file's codes first, then gathers the codes of every
 * checked product row, checks capacity in ShowTipWithBlock, resolves the codes by fuzzy lookup,
 * passes them to BlockManager and finally closes the parent window.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Shapes;
using System.Text.RegularExpressions;
using Weldalio.Sdk;
using Weldalio.Sdk.AutoImportWatchList;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Core;
using System.Windows.Threading;
using Weldalio.Sdk.Apm;
using Weldalio.DataModel.Business;
using Weldalio.UI;
using Weldalio.UI.Controls;
using static Weldalio.Sdk.NewProtocol;

namespace Weldalio.Widgets
{
    /// <summary>
    /// The host picks the import target through IsFromToFavorite, IsFromToBlocklist and block
    /// before the user confirms; BlockManager performs every addition.
    /// </summary>
    public class ShowImportWindowsWidget : Weldalio.Sdk.ModuleModel.Widget, Weldalio.Sdk.IBlockStockSetable, Weldalio.Sdk.IBlock, Weldalio.Sdk.ModuleModel.IwhereFromImport
    {
        Grid MainPanel;
        Grid title;
        Border title_border;
        Grid down;
        DockPanel downDock;


        Button chooseDate;
        Button confirm;
        Button concel;

        /// <summary>
        /// Read-only display of the chosen file path; it is assigned only in the constructor, so
        /// the field can stay readonly.
        /// </summary>
        readonly TextBox txt;

        /// <summary>
        /// The latest background product search; every time the widget becomes visible, a new task
        /// replaces these references.
        /// </summary>
        Action? searchPathAction;
        Task? searchPathTask;


        TextBlock manualImportLabel;
        TextBlock tutorialsLink;
        /// <summary>
        /// Filled only by the extension transformer; these Security objects are imported as they
        /// are, without a code lookup.
        /// </summary>
        List<Security> ToImportSecurities = new List<Security>();
        /// <summary>
        /// Codes parsed from the built-in file formats; at confirm they go through a fuzzy lookup
        /// before they are imported.
        /// </summary>
        List<string> LocalCodeList = new List<string>();

        /// <summary>
        /// Parser for .ini, .sel and .ebk text, also reused on each per-user list of the DFCF
        /// product at confirm.
        /// </summary>
        ImportSecurityToOtherProducts ImportSecurityBlock = new ImportSecurityToOtherProducts();
        /// <summary>
        /// Detection results filled by getProducts on the background task, then read both by
        /// FindThreeProductsPath and by buttonForConfirm.
        /// </summary>
        FindProducts findPro = new FindProducts();


        DataGrid dategrid = new DataGrid();
        /// <summary>
        /// Rows bound to the grid; each row's choose flag is edited through the checkbox column and
        /// read at confirm.
        /// </summary>
        ObservableCollection<ProductsDate> dateSource = new ObservableCollection<ProductsDate>();
        ProductsDate pro = new ProductsDate();

        /// <summary>
        /// Static, so the last chosen path is shared by every instance of this widget.
        /// </summary>
        public  static string? FilePath { get; set; }

        /// <summary>
        /// Always reports false; assignments are ignored.
        /// </summary>
        public override bool isLogicSealMember
        {
            get { return false; }
            set { }
        }

        /// <summary>
        /// Must be set by the host before confirm, because both ImportSecurities and itemIport call
        /// it.
        /// </summary>
        public IBlockStockChangeSetable BlockManager { get; set; } = null!;


        #region mainWindow
        /// <summary>
        /// 设置主窗口
        /// </summary>
        void setMainPanel()
        {

            // Two rows: the grid of found products sits on top and the manual import area sits
            // below.
            RowDefinition RD_title = new();
            RowDefinition RD_down = new();

            MainPanel.RowDefinitions.Add(RD_title);
            MainPanel.RowDefinitions.Add(RD_down);

            MainPanel.Children.Add(title);
            MainPanel.Children.Add(down);

            Grid.SetRow(title, 0);
            Grid.SetRow(down, 1);
        }
        #endregion

        #region 设置标题
        /// <summary>
        /// 设置标题
        /// </summary>
        /// 
        void setTitleBorder()
        {
            // Wraps the product grid in a themed border; CreateDefaultLayout then places this
            // border into title.
            title_border.BorderThickness = new Thickness(1);

            title_border.SetBorderBrushKey(BrushKeys.L2);

            title_border.Child = dategrid;

        }
        /// <summary>
        /// Opens the import tutorial page through ExplorerHelper when the link text is clicked.
        /// </summary>
        void useWeb()
        {
            ExplorerHelper.OpenHttp("http://community.example/tutorial/import-watchlist.shtml");
        }
        void labelMouseEnter()
        {
            // Cursor only applies while the pointer is over the link, so no MouseLeave handler is
            // needed to restore it.
            tutorialsLink.Cursor = System.Windows.Input.Cursors.Hand;
        }

        #endregion


        #region 设置下方的提示导入和手动选择
        /// <summary>
        /// 设置 提示栏
        /// </summary>
        void setDown()
        {

            // Four rows and, below, four columns for the hint line, the path box and the three
            // buttons.
            down.RowDefinitions.Add(new RowDefinition());
            down.RowDefinitions.Add(new RowDefinition());
            down.RowDefinitions.Add(new RowDefinition());
            down.RowDefinitions.Add(new RowDefinition());


            manualImportLabel.SetForegroundKey(BrushKeys.C2);
            tutorialsLink.SetForegroundKey(BrushKeys.C4);

            tutorialsLink.MouseDown += (s, e) =>
            {
                useWeb();
            };
            tutorialsLink.MouseEnter += (s, e) =>
            {
                labelMouseEnter();
            };

            ColumnDefinition RD_title = new();
            ColumnDefinition RD_down = new();
            down.ColumnDefinitions.Add(RD_title);
            down.ColumnDefinitions.Add(RD_down);

            // downDock stays at row 0, column 0 by default and spans the first two columns.
            Grid.SetColumnSpan(downDock, 2);
            down.ColumnDefinitions.Add(new ColumnDefinition());
            down.ColumnDefinitions.Add(new ColumnDefinition());

            down.Children.Add(downDock);

            // The manual import hint is docked on the left and the tutorial link on the right.
            downDock.AddChild(manualImportLabel, Dock.Left);
            downDock.AddChild(tutorialsLink, Dock.Right);


            down.AddElement(chooseDate, 3, 1);
            down.AddElement(confirm, 2, 3);
            down.AddElement(concel, 3, 3);

            down.AddElement(txt, 0, 1, 3, 1);


        }

        void setButton()
        {
            chooseDate.SetContentKey("ShowImportWindows.SelectData");
            // The dialog and the parsing run synchronously; FilePath changes only when the dialog
            // is confirmed, so cancelling leaves the previous path in the box. Exceptions, such as
            // an unreadable file, go to the APM report and are not shown to the user.
            chooseDate.Click += async (sender, e) =>
            {
                try
                {
                    buttonForChooseDate();
                    txt.Text = FilePath;
                }
                catch (Exception ex)
                {
                    StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo() { WidgetName = "ShowImportWindowsWidget", Business = "setButton", Message = "导入自选股-选择数据" }, ex);
                }
            };

            // Closes the window without importing anything.
            concel.Click += async (sender, e) =>
            {
                buttonForConcel();
            };
            // Any exception during confirm is shown to the user in a tip, and a failed import
            // leaves the window open.
            confirm.Click += (sender, e) =>
            {
                try
                {
                    buttonForConfirm();

                }
                catch (Exception ex)
                {
                    make_Tip(ex.Message).ShowDialog();
                }
            };


        }
        /// <summary>
        /// Copied from findPro during the product search.
        /// </summary>
        public string DFCF_inputString { get; set; } = null!;

        public string BRITEZA_inputString { get; set; } = null!;
        #endregion



        /// <summary>
        /// Constructor
        /// </summary>
        public ShowImportWindowsWidget(Weldalio.Sdk.ModuleModel.ViewableModule parent_module) : base(parent_module)
        {

            // Controls are created before CreateDefaultLayout because that method wires their
            // events and places them.
            MainPanel = new Grid() { Margin = new Thickness(10, 10, 10, 10) };

            title = new Grid();
            title_border = new Border();
            down = new Grid();
            downDock = new DockPanel();
            chooseDate = new WeldalioSecondaryButton() { HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center };
            confirm = new WeldalioPrimaryButton();
            concel = new WeldalioSecondaryButton() { ContentKey = "Common.DialogCancel" };
            txt = new TextBox() { Margin = new Thickness(0, 0, 4, 0), IsReadOnly = true, VerticalContentAlignment = VerticalAlignment.Center };

            manualImportLabel = new TextBlock();
            tutorialsLink = new TextBlock() { TextDecorations = System.Windows.TextDecorations.Underline, TextAlignment = TextAlignment.Left, };

            this.Child = CreateDefaultLayout();
            this.WidgetKey = WidgetKeys.ShowImporWindows;

            manualImportLabel.SetResourceReference(TextBlock.TextProperty, "ShowImportWindows.manualImport");
            tutorialsLink.SetResourceReference(TextBlock.TextProperty, "ShowImportWindows.manualImportTutorials");


            // Only becoming visible starts a search; hiding does nothing. The search runs on the
            // thread pool, so FindThreeProductsPath sends grid changes through Dispatcher.Invoke.
            this.IsVisibleChanged += (s, e) =>
            {
                if ((bool)e.NewValue)
                {
                    searchPathAction = () =>
                    {
                        findPro.getProducts();
                        FindThreeProductsPath();
                    };
                    searchPathTask = Task.Factory.StartNew(searchPathAction);
                }
            };



            this.ParentModule = parent_module;
            // The column handlers are registered here, before any ItemsSource is assigned, so the
            // first generated columns already pass through them.
            setDatagrid();
        }

        private void buttonForConcel()
        {
            // Closes the window that hosts this widget; confirm also ends here.
            this.ParentWindow.Close();

        }

        /// <summary>
        ///按钮:选择数据(打开文件)
        /// </summary>
        private void buttonForChooseDate()
        {
            // Single filter entry holding the four built-in extensions; FilterIndex 1 selects it.
            string Filter = "自选股文件|*.ini;*.sel;*.ebk;*.blk";

            // A transformer extension, when set, is put in front of the built-in patterns in the
            // same entry.
            if (!string.IsNullOrWhiteSpace(SecurityToFormatFileTransformer.Current?.ImportExtension))
            {
                Filter = "自选股文件|" + SecurityToFormatFileTransformer.Current.ImportExtension + ";*.ini;*.sel;*.ebk;*.blk";
            }


            var openFileDialog = new Microsoft.Win32.OpenFileDialog()
            {
                Filter = Filter,
                FilterIndex = 1,//默认选择第一个过滤器
            };
            if (openFileDialog.ShowDialog() == true)
            {
                // FilePath is set before parsing, so it keeps the new path even if the parsing
                // below throws.
                FilePath = System.IO.Path.GetFullPath(openFileDialog.FileName);
                //从文件路径中截取文件名后缀
                //判断是什么类型的文件

                //截取路径的最后一个字符串，即文件名，判断文件类型
                string? fileName = openFileDialog.SafeFileName;
                if (fileName == null)
                {
                    return;
                }
                // Every ".word" segment of the name is checked, so "a.b.ini" yields ".b" and then
                // ".ini". The comparisons are case-sensitive: ".ini" and ".sel" match only in
                // lower case, while .ebk and .blk also match in upper case. A name like "x.Ini"
                // falls through to the transformer test.
                foreach (var item in Regex.Matches(fileName, @"\.\w+"))
                {
                    if (((Match)item).Value == ".ini")
                    {
                        //当文件类型为.ini时
                        this.ISLocalMode = true;

                        //将选择的文件转化为字符串
                        FileKey = System.IO.File.ReadAllText(FilePath);
                        //匹配ini文件，将匹配结果添加到List中
                        this.LocalCodeList = ImportSecurityBlock.matchFileAndAdToSecurityList(FileKey);

                    }
                    else if (((Match)item).Value == ".sel")
                    {
                        // The .sel bytes are decoded with Encoding.Default instead of the encoding
                        // detection that ReadAllText uses.
                        this.ISLocalMode = true;
                        using (FileStream fileStream = new FileStream(FilePath, System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.Read))
                        {
                            byte[] bytes = new byte[fileStream.Length];
                            // A single Read call fills the buffer; decoding uses the byte count
                            // that Read actually returned.
                            int length = fileStream.Read(bytes, 0, bytes.Length);
                            string utf8_result = Encoding.Default.GetString(bytes, 0, length);


                            FileKey = utf8_result;

                        }
                        this.LocalCodeList = ImportSecurityBlock.mathSelFileTOSecurityList(FileKey);

                    }
                    else if (((Match)item).Value == ".ebk" || ((Match)item).Value == ".EBK")
                    {
                        this.ISLocalMode = true;
                        //加载文件并验证是正确的
                        FileKey = System.IO.File.ReadAllText(FilePath);
                        this.LocalCodeList = ImportSecurityBlock.Local_matchBRITEZA_File(FileKey);

                    }
                    else if (((Match)item).Value == ".BLK" || ((Match)item).Value == ".blk")
                    {
                        this.ISLocalMode = true;
                        // .blk content is decoded as ASCII and split into word tokens; tokens of
                        // three characters or fewer are dropped.
                        using (FileStream fileStream = new FileStream(FilePath, System.IO.FileMode.Open, System.IO.FileAccess.Read, FileShare.Read))
                        {
                            byte[] bytes = new byte[fileStream.Length];
                            int length = fileStream.Read(bytes, 0, bytes.Length);
                            string utf8_result = Encoding.ASCII.GetString(bytes, 0, length);
                            this.LocalCodeList = new List<string>();
                            foreach (Match m in Regex.Matches(utf8_result, @"\w+"))
                            {
                                if (m.Value.Length > 3)
                                {
                                    // LocalCodeList starts empty for each .blk file, so the
                                    // prefix trimming below runs only over this file's codes.
                                    this.LocalCodeList.Add(m.Value);
                                }

                            }
                            // The first kept token loses 2 leading characters and every later one
                            // loses 4. For example, an 8-character first token keeps its last 6
                            // and an 8-character second token keeps its last 4; a 4-character
                            // later token becomes an empty string.
                            for (int i = 0; i < LocalCodeList.Count; i++)
                            {
                                LocalCodeList[i] = i == 0 ? LocalCodeList[i].Substring(2) : LocalCodeList[i].Substring(4);


                            }


                        }



                    }
                    else if (SecurityToFormatFileTransformer.Current != null
                        && SecurityToFormatFileTransformer.Current.ImportExtension.Contains(((Match)item).Value))
                    {
                        //如果扩展导入类型里包含此文件类型，则开启扩展导入模式
                        this.ISLocalMode = true;
                        // ImportExtension.Contains is a substring test on the extension string, so
                        // with "*.abc" a segment ".ab" also takes this branch.
                        ToImportSecurities = SecurityToFormatFileTransformer.Current.TransToSecurities(FilePath);

                    }
                }
            }

        }
        /// <summary>
        /// Set by any recognised file type and cleared by confirm, so a second confirm without a
        /// new file skips the file import.
        /// </summary>
        public bool ISLocalMode { get; set; } //判断是否已选择本地文件，即本地模式被开启


        /// <summary>
        /// Raw text of the last .ini, .sel or .ebk file read.
        /// </summary>
        public string FileKey { get; set; } = null!;


        /// <summary>
        /// Local mode
        /// </summary>
        async void localImport(List<string> codes)//传入List类型code集合
        {
            // The codes are resolved with RequestFuzzySecurityV2 and an empty second argument;
            // zero results import nothing. Being async void, the caller continues without waiting
            // for the lookup.
            if (codes != null)
            {
                SearchLikeSecurityReplyData data = new(await NewProtocol.DataCenter.RequestFuzzySecurityV2(codes, ""));


                if (data.securities.Count.Equals(0))
                {
                    return;
                }
                List<Security> sec = data.securities;
                ImportSecurities(sec);

            }

        }

        private System.Windows.FrameworkElementFactory getCheckBoxFrameworkElementFactory()
        {
            // The checkbox's IsChecked binds TwoWay to the row's choose property and updates on
            // every change, so a tick is already in the ProductsDate row when confirm reads it.
            System.Windows.FrameworkElementFactory factory = new System.Windows.FrameworkElementFactory(typeof(System.Windows.Controls.CheckBox));
            Binding binding = new Binding("choose")
            {
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            };
            factory.SetValue(System.Windows.Controls.CheckBox.IsCheckedProperty, binding);
            return factory;
        }
        private DataTemplate getDataTemplate()
        {
            DataTemplate cellTemplate = new DataTemplate();
            // The template's visual tree is a single bound checkbox per cell.
            cellTemplate.VisualTree = getCheckBoxFrameworkElementFactory();
            return cellTemplate;
        }
        private DataGridTemplateColumn getCheckBoxColumn(string header)
        {
            DataGridTemplateColumn column = new DataGridTemplateColumn();
            column.Header = header;
            // The header passed in is replaced later by the localized header in the
            // AutoGeneratingColumn handler.
            column.CellTemplate = getDataTemplate();
            return column;
        }
        /// <summary>
        /// 封装带多语言的textblock消除控制台警告
        /// </summary>
        /// <param name="resource"></param>
        /// <returns></returns>
        public TextBlock MakeLanguageChangedText(string resource)
        {
            TextBlock textBlock = new TextBlock();
            // A resource reference instead of a fixed string lets the text follow language
            // resource changes.
            textBlock.SetResourceReference(TextBlock.TextProperty, resource);
            return textBlock;
        }




        /// <summary>
        /// set Datagrid 属性
        /// </summary>


        public void setDatagrid()
        {
            // Adding, resizing, sorting and reordering are all disabled; only the checkbox can
            // change the grid.
            dategrid.CanUserAddRows = false;
            dategrid.CanUserResizeColumns = false;
            dategrid.CanUserResizeRows = false;
            dategrid.CanUserSortColumns = false;
            dategrid.CanUserReorderColumns = false;

            //表头：复选框
            TextBlock choose_textblock = MakeLanguageChangedText("ShowImportWindows.choose");
            TextBlock productName_textblock = MakeLanguageChangedText("ShowImportWindows.productName");
            TextBlock userName_textblock = MakeLanguageChangedText("ShowImportWindows.userName");
            TextBlock securitiesCount_textblock = MakeLanguageChangedText("ShowImportWindows.securitiesCount");


            // Runs once for each generated column: choose becomes a checkbox column, every other
            // column becomes read-only, and the four known properties get localized headers.
            dategrid.AutoGeneratingColumn += (s, e) =>
            {
                if (e.PropertyName == "choose")

                {
                    e.Column = getCheckBoxColumn("choose");
                }

                else if (!e.PropertyName.Equals("choose"))
                {
                    e.Column.IsReadOnly = true;
                }

                if (e.PropertyName == "productname")
                {
                    e.Column.Header = productName_textblock;
                }
                if (e.PropertyName == "choose") { e.Column.Header = choose_textblock; }
                if (e.PropertyName == "username") { e.Column.Header = userName_textblock; }
                if (e.PropertyName == "securitiescount") { e.Column.Header = securitiesCount_textblock; }
            };



            dategrid.AutoGeneratingColumn += (s, e) =>
            {
                // A second handler sets the grid-wide cell style as a dynamic resource on each
                // column generation.
                dategrid.SetResourceReference(DataGrid.CellStyleProperty, "constDataGridCellFore");
            };


        }


        /// <summary>
        /// 点击确认按钮的动作
        /// </summary>
        private void buttonForConfirm()
        {


            // The file import runs before the product rows, and both can happen in one confirm.
            if (ISLocalMode)
            {
                ISLocalMode = false;

                if (LocalCodeList != null)
                {
                    // Count_b carries the incoming count into ShowTipWithBlock for the capacity
                    // check.
                    Count_b = LocalCodeList.Count;
                    ShowTipWithBlock();
                    if (!IsCanAdd)
                    {
                        return;
                    }
                    localImport(this.LocalCodeList);

                }

                // Transformer results skip the lookup and go straight to ImportSecurities.
                if (ToImportSecurities != null && ToImportSecurities.Any())
                {
                    Count_b = ToImportSecurities.Count;
                    ShowTipWithBlock();
                    if (!IsCanAdd)
                    {
                        return;
                    }
                    ImportSecurities(ToImportSecurities);
                }
                
            }
            // A HashSet drops duplicates, so a code present in two checked products is imported
            // once and counted once in Count_b.
            HashSet<string> sellist = new();


            if (findPro.IsHaveDFCF)
            {

                // Rows of the DFCF product are matched by username only; the first entry with that
                // key is parsed, and the loop then breaks.
                IEnumerable<ProductsDate>? source = this.dategrid.ItemsSource as IEnumerable<ProductsDate>;
                foreach (var item in source)//遍历所有产品
                {
                    string username = item.username;
                    dategrid.ItemsSource = null;
                    dategrid.ItemsSource = source;
                    if (item.choose == true)
                    {//choose 为true代表该产品被勾选

                        foreach (KeyValuePair<string, string> keyvaluepair in findPro.DFCF_UserAndSecurityList) //大富产品
                        {
                            if (keyvaluepair.Key == username)
                            {//目标用户信息:  keyvaluepair.Key
                             //目标用户股票池: keyvaluepair.Value

                                foreach (var matchedSecurity in this.ImportSecurityBlock.matchFileAndAdToSecurityList(keyvaluepair.Value))
                                {
                                    sellist.Add(matchedSecurity);

                                }
                                break;
                            }
                        }
                    }

                }
            }

            // A checked row whose productname equals the BRITEZA product name adds the whole
            // TDXcodeList.
            if (findPro.IsHaveBRITEZA && findPro.TDXcodeList != null)
            {

                foreach (var item in this.dategrid.ItemsSource as IEnumerable<ProductsDate>)//遍历所有产品
                {
                    if (item.choose == true && item.productname == findPro.BRITEZA_ProductName)
                    {

                        foreach (string str in findPro.TDXcodeList)
                        {
                            sellist.Add(str);

                        }



                    }

                }
            }



            // Same rule as above for the DZH product and its DZH_CodeList.
            if (findPro.IsHaveDZH && findPro.DZH_CodeList != null)
            {

                foreach (var item in this.dategrid.ItemsSource as IEnumerable<ProductsDate>)//遍历所有产品
                {
                    if (item.choose == true && item.productname == findPro.DZH_ProductName)
                    {

                        foreach (string str in findPro.DZH_CodeList)
                        {
                            sellist.Add(str);

                        }



                    }

                }
            }
            // An empty set imports nothing but still falls through to closing the window.
            if (sellist.Count > 0)
            {

                Count_b = sellist.Count;
                ShowTipWithBlock();
                if (!IsCanAdd)
                {
                    return;
                }
                itemIport(sellist);

            }
            buttonForConcel();




        }
        /// <summary>
        /// Favourites take precedence when both flags are set; when neither flag is set, nothing is
        /// imported.
        /// </summary>
        private void ImportSecurities(List<Security> toImportSecurities)
        {
            if (this.IsFromToFavorite)
            {
                this.BlockManager.AddSecurityToBlock(Blocks.my_favourite, toImportSecurities);//添加到自选股
            }
            else if (this.IsFromToBlocklist)
            {

                this.BlockManager.AddSecurityToBlock(block, toImportSecurities);


            }
        }



        public bool IsFromToFavorite { get; set; }
        public bool IsFromToBlocklist { get; set; }
        public bool IsCanAdd { get; set; }
        public int Count_b { get; set; }


        /// <summary>
        /// IsCanAdd is set to true before the await; the comparisons run only after the self-stock
        /// query returns. The test is incoming minus free slots: with a maximum of 100, 95 held and
        /// Count_b 6, 6 − 5 = 1 &gt; 0 shows the tip, while Count_b 5 gives 0 and passes.
        /// </summary>
        async void ShowTipWithBlock()//判断是否为自选股和板块 来控制产品是否可以添加
        {


            IsCanAdd = true;
            List<Security> secList = await NewProtocol.SelfStock.Query();

            if (IsFromToFavorite)
            {
                if (Count_b - (NewProtocol.SelfStock.GetMaxCount - secList.Count) > 0)
                {

                    make_Tip($"自选股数量限{NewProtocol.SelfStock.GetMaxCount}个品种，请删除一些后再进行导入").ShowDialog();
                    IsCanAdd = false;
                    return;

                }
            }
            else if (IsFromToBlocklist)
            {

                // The current number of securities in the target block, used as the used slots of
                // the custom block limit.
                int count_real = BlockStockManager.current.GetBlockSecurities(block.id).Count();
                // Custom block capacity is checked against Count_b, the incoming count that each
                // caller sets. The favourite block is excluded here and checked against the
                // favourites limit below.
                if (Count_b - (BlockStock.MaxCount - count_real) > 0 && block.id != Blocks.my_favourite.id)
                {

                    make_Tip($"自定义板块数量限{BlockStock.MaxCount}个品种，请删除一些后再进行导入。").ShowDialog();
                    IsCanAdd = false;
                    return;

                }
                if ((Count_b - (NewProtocol.SelfStock.GetMaxCount - secList.Count)) > 0 && block.Equals(Blocks.my_favourite))
                {
                    make_Tip($"自选股数量限{NewProtocol.SelfStock.GetMaxCount}个品种，请删除一些后再进行导入").ShowDialog();
                    IsCanAdd = false;
                    return;
                }


            }


        }

        /// <summary>
        /// Shows a single placeholder row of DufaultShowImportWindowsUI when no DFCF or BRITEZA
        /// product was found.
        /// </summary>
        void setDefaultUI()
        {
            dategrid.ItemsSource = null;
            dategrid.AutoGeneratingColumn += (s, e) =>
            {
                // Each generated string column makes the whole grid read-only.
                if (e.PropertyType == typeof(string))
                {
                    dategrid.IsReadOnly = true;
                }
            };
            List<DufaultShowImportWindowsUI> list = new List<DufaultShowImportWindowsUI>();
            list.Add(new DufaultShowImportWindowsUI());
            dategrid.ItemsSource = list;


        }

        /// <summary>
        /// Show them in dategrid
        /// </summary>
        public void SetSource()
        {
            // Rebinding the same collection after each addition keeps the grid on dateSource after
            // a placeholder list was shown.
            this.dategrid.ItemsSource = dateSource;
        }

        ProductsDate createProduct(string pname, string uname, int count)
        {
            // New rows start checked, so every detected product is imported unless the user
            // unticks it.
            return new ProductsDate { productname = pname, username = uname, securitiescount = count, choose = true };
        }
        void creadDFCFItems(string pname, string uname, int count)
        {
            // Dispatcher.Invoke runs the delegate and waits, so the field pro read inside it is
            // still the row just created.
            pro = createProduct(pname, uname, count);  //大富产品
            this.DFCF_inputString = findPro.DFCF_InptString;//大富产品获取输入信息
            // dateSource is an ObservableCollection; both the change and the assignment of
            // ItemsSource are sent to the UI thread.
            this.Dispatcher.Invoke(DispatcherPriority.Send, new Action(() =>
            {
                dateSource.Add(pro);
                SetSource();
            }));

        }

        void create_DZH_Item(string pname, string uname, int count)
        {
            ProductsDate pro = createProduct(pname, uname, count);
            // Uses a local copy of the row and Normal priority; Invoke still blocks until the row
            // is added.
            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() => { dateSource.Add(pro); SetSource(); }));

        }

        public int Counts { get; set; }

        public Block block { get; set; } = null!;
        //寻找三种产品并添加pro实例

        void FindThreeProductsPath()
        {
            if (findPro.IsHaveDFCF)
            {
                foreach (KeyValuePair<string, int> keyvaluepair in findPro.DFCF_UserAndCounts)
                {
                    // One row per DFCF user, counting that user's securities.
                    creadDFCFItems(findPro.DFCF_ProductName, keyvaluepair.Key, keyvaluepair.Value);
                }



            }
            if (findPro.IsHaveBRITEZA)
            {
                // A single row for the BRITEZA product, whose count is the length of TDXcodeList.
                pro = createProduct(findPro.BRITEZA_ProductName, findPro.BRITEZA_Uname, findPro.TDXcodeList.Count);
                this.BRITEZA_inputString = findPro.BRITEZA_InptSTring;//通达信获取输入信息
                this.Dispatcher.Invoke(DispatcherPriority.Send, new Action(() =>
                    {
                        dateSource.Add(pro);
                        SetSource();
                    }));
            }
            if (!findPro.IsHaveDFCF && !findPro.IsHaveBRITEZA)
            {
                this.Dispatcher.Invoke(DispatcherPriority.Send, new Action(() => { setDefaultUI(); }));


            }

            if (findPro.IsHaveDZH)
            {
                create_DZH_Item(findPro.DZH_ProductName, findPro.DZH_UserName, findPro.DZH_SecuritiesCount);

            }
            if (!findPro.IsHaveDFCF && !findPro.IsHaveBRITEZA && !findPro.IsHaveDZH)
            {

                this.Dispatcher.Invoke(DispatcherPriority.Send, new Action(() =>
                {
                    dategrid.ItemsSource = null;
                    List<DufaultShowImportWindowsUI> list = new List<DufaultShowImportWindowsUI>();
                    dategrid.ItemsSource = list;

                }));

            }


        }

        /// <summary>
        /// item import action
        /// </summary>
        /// <param name="securityList"></param>
        public async void itemIport(HashSet<string> securityList)
        {
            // The set is resolved through the same fuzzy lookup as localImport. A bad block stops
            // only the block path; the favourites path does not check it.
            if (securityList != null)
            {
                var data = await NewProtocol.DataCenter.RequestFuzzySecurityV2(securityList, "");
                SearchLikeSecurityReplyData symbolDataReply = new(data);

                List<Security> security_client = symbolDataReply.securities;
                if (this.IsFromToFavorite)
                {

                    this.BlockManager.AddSecurityToBlock(Blocks.my_favourite, security_client);//添加到自选股

                }
                else if (this.IsFromToBlocklist)
                {
                    if (this.block.IsBad)
                    {
                        return;//不添加屏蔽的产品
                    }

                    this.BlockManager.AddSecurityToBlock(block, security_client);
                }

            }

        }
        private WeldalioWindow make_Tip(string yourTip)
        {

            // Returns the dialog unshown; callers open it with ShowDialog.
            WeldalioWindow tip_dialog = new WeldalioWindow(false, false)
            {

                Padding = new Thickness(5),
                Title = "提示",
                MinWidth = 300,
                MinHeight = 130,
                SizeToContent = SizeToContent.WidthAndHeight,
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                ResizeMode = ResizeMode.NoResize
            };
            tip_dialog.HideMaxAndMinBtn();
            tip_dialog.Loaded += (s, e) =>
            {
                tip_dialog.SetTitleContent("提示");

            };

            Grid main = new Grid();


            // Rows are 30, 60 and 30 pixels high: the message sits in the middle row and the OK
            // button in the bottom row, docked right.
            RowDefinition RD_title = new RowDefinition() { Height = new GridLength(30) };
            RowDefinition RD_down = new RowDefinition() { Height = new GridLength(60) };
            RowDefinition RD_ToDo = new RowDefinition() { Height = new GridLength(30) };


            main.RowDefinitions.Add(RD_title);
            main.RowDefinitions.Add(RD_down);
            main.RowDefinitions.Add(RD_ToDo);

            main.Margin = new Thickness(8);


            Label l = new Label { HorizontalAlignment = HorizontalAlignment.Center, Content = yourTip };

            WeldalioSecondaryButton confirm_btn = new WeldalioSecondaryButton()
            {
                ContentKey = "Common.DialogOK",
                MinWidth = 60,
            };

            DockPanel dp = new DockPanel() { LastChildFill = false, Margin = new Thickness(0, 0, 2, 0) };
            dp.AddChild(confirm_btn, Dock.Right);

            confirm_btn.Click += (s, e) =>
            {
                // OK only closes the tip; it does not change IsCanAdd or the import.
                tip_dialog.Close();
            };
            main.Children.Add(l);
            main.Children.Add(dp);

            Grid.SetRow(dp, 2);
            Grid.SetRow(l, 1);
            tip_dialog.Content = main;

            return tip_dialog;
        }


        #region 设计UI
        /// <summary>
        /// Order matters: buttons and the border are configured before their containers, and
        /// setMainPanel runs last because it adds title and down, which are already filled.
        /// </summary>
        public UserControl CreateDefaultLayout()
        {
            this.setButton();

            this.setTitleBorder();
            this.title.Children.Add(title_border);

            this.setDown();

            this.setMainPanel();


            UserControl userControl = new UserControl() { Content = MainPanel };
            userControl.SetBackgroundKey(BrushKeys.F2);
            return userControl;
        }
        /// <summary>
        /// The data-feed and market hooks are empty; the content is loaded by the visibility
        /// handler instead.
        /// </summary>
        public override void StartDataFeed()
        {

        }

        public override void StopDataFeed()
        {

        }

        public override void MarketChanged(string market)
        {

        }


        /// <summary>
        /// Starts the same background product search as the visibility handler attached in the
        /// constructor.
        /// </summary>
        void onIsVisibleChanged(object s, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                searchPathAction = () =>
                {
                    findPro.getProducts();
                    FindThreeProductsPath();
                };
                searchPathTask = Task.Factory.StartNew(searchPathAction);
            }
        }
        #endregion UI

    }



}
