/*
 * Imports security codes into the favourites group or a chosen custom block, either from a file
 * the user picks or from other quote products found on the machine. Each time the widget becomes
 * visible, a background task asks FindProducts for installed products and queues one checked row
 * per product or user onto the UI thread. Picking a .ini, .sel, .ebk or .blk file instead parses
 * its codes into LocalCodeList and turns on local mode. Confirm imports the local list first, then
 * the merged codes of the checked rows; each batch must pass ShowTipWithBlock's limit check before
 * a lookup request is sent, and the reply is added through BlockManager. IsFromToFavorite, or
 * IsFromToBlocklist together with block, chooses the target and has to be set before Confirm.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Microsoft.Win32;
using System.IO;

using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Quotes;
using Weldalio.Sdk.Controls;
using Weldalio.UI.Controls;
using Weldalio.DataModel.Business;
using SearchLikeSecurityReplyData = Weldalio.Sdk.Quotes.SearchLikeSecurityReplyData;

namespace Module.BlockStockSetPanel
{
    public class ShowImportWindowsWidget:Widget,IBlockStockSetable,IBlock,IwhereFromImport
    {

        private Grid MainPanel = new Grid();
        private Grid title = new Grid();
        private Border title_border = new Border();
        private Border down_border = new Border();
        private Grid down = new Grid();
        private CheckBox checkbox = new CheckBox();
        private DockPanel downDock = new DockPanel();
        private Button chooseDate = new NomalBtn(""){ HorizontalAlignment = HorizontalAlignment.Center, VerticalContentAlignment = VerticalAlignment.Center};
        private Button confirm = new OkButton { HorizontalAlignment = HorizontalAlignment.Center, VerticalContentAlignment = VerticalAlignment.Center };
        private Button concel = new DialogButton("Common.DialogCancel") { HorizontalAlignment = HorizontalAlignment.Center, VerticalContentAlignment = VerticalAlignment.Center };
        
        private TextBox txt = new TextBox() { Margin = new Thickness(0, 0, 4, 0) };
        private Label label = new Label();
        private TextBlock label1 = new TextBlock();
        private TextBlock label2 = new TextBlock() { TextDecorations = TextDecorations.Underline, TextAlignment = TextAlignment.Left };      

        /// <summary>
        /// Static, so every instance of the widget shares one path; txt is refilled from it after
        /// each pick, and a cancelled file dialog leaves the previous path in the box.
        /// </summary>
        private static string filePath;//保存选择文件的地址

        public static string FilePath
        {
            get { return filePath; }
            set { filePath = value; }
        }

        /// <summary>
        /// Replaced on each file pick whose extension is handled, and read by Confirm only while
        /// ISLocalMode is true.
        /// </summary>
        public List<string> LocalCodeList = new List<string>(); //给集合赋值，提供给需要的方法使用
        ImportSecurityToOtherProducts ImportSecurityBlock = new ImportSecurityToOtherProducts();
	
        private Binding bind = new Binding("choose");
        private ProductsDate proDate = new ProductsDate();
        private FindProducts findPro = new FindProducts();
        private DataGrid dategrid = new DataGrid();
        private ObservableCollection<ProductsDate> dateSource = new ObservableCollection<ProductsDate>();

        private ProductsDate pro = new ProductsDate();
        private Block b_ID = new Block(BlockStockLeftModule.B_ID, BlockStockLeftModule.B_Name);
        /// <summary>
        /// 从自选股面板另存为自选股分组，直接导入
        /// </summary>
        IBlockStockChangeSetable blockManager;

        /// <summary>
        /// Receives the AddSecurityToBlock calls from both import paths, so it must be set before
        /// Confirm whenever either target flag is true.
        /// </summary>
        public IBlockStockChangeSetable BlockManager
        {
            get
            {
                return blockManager;
            }
            set
            {
                blockManager = value;
            }
        }
        bool _IsFromToFavorite = false;
        /// <summary>
        /// Checked before IsFromToBlocklist in ShowTipWithBlock, localImport and itemIport. If
        /// neither flag is set, the limit check passes and the lookup reply adds nothing.
        /// </summary>
        public bool IsFromToFavorite
        {
            get { return _IsFromToFavorite; }
            set { _IsFromToFavorite = value; }
        }

        bool _IsFromToBlocklist = false;
        public bool IsFromToBlocklist
        {
            get { return _IsFromToBlocklist; }
            set { _IsFromToBlocklist = value; }
        }
        public readonly ViewableModule ParentModule;//存储父模块

        public static ViewableModule ParentModuleTwo { get; set; }
        /// <summary>
        /// The incoming count, read by the favourites limit check.
        /// </summary>
        public int Count_b { get; set; }//考虑导入只导一个板块的情况
        /// <summary>
        /// The incoming count, read by the custom-block limit checks.
        /// </summary>
        public int Local_Count_b { get; set; }//记录从本地导入的证券个数

        /// <summary>
        /// 构成Panel布局
        /// </summary>
        #region
        private void setMainPanel() {

            RowDefinition row1 = new RowDefinition();
            RowDefinition row2 = new RowDefinition();
            MainPanel.Margin = new Thickness(10, 10, 10, 10);
            MainPanel.RowDefinitions.Add(row1);
            MainPanel.RowDefinitions.Add(row2);

            MainPanel.Children.Add(title);
            MainPanel.Children.Add(down);

            Grid.SetRow(title, 0);
            Grid.SetRow(down, 1);


        }
        private void setTitleBorder()
        {
            title_border.SetValue(Border.BorderThicknessProperty, new Thickness(1));
            BorderExtension.SetBorderBrushKey(title_border, "Brush.Border");
            title_border.Child = dategrid;

        }
        private void setTitle()
        {
            title.Children.Add(title_border);
        }
        /// <summary>
        /// Runs when label2 is clicked and opens the import tutorial page in the browser.
        /// </summary>
        private void useWeb() {
            ExplorerHelper.OpenHttp("http://help.example/import-tutorial.shtml");
        }
        private void labelMouseEnter() {
            label2.Cursor = Cursors.Hand;
        }
        /// <summary>
        /// Lays the lower area out as a 4x4 grid: the two labels in row 0, the path box and the
        /// file button in row 1, confirm and cancel in row 3. Row 2 stays empty as a gap.
        /// </summary>
        private void setDown() {
            down.RowDefinitions.Add(new RowDefinition());
            down.RowDefinitions.Add(new RowDefinition());
            down.RowDefinitions.Add(new RowDefinition());
            down.RowDefinitions.Add(new RowDefinition());
            TextBlockExtension.SetForegroundKey(label1, "Brush.Text");
            TextBlockExtension.SetForegroundKey(label2, "Brush.ImageBlue");
            label2.MouseDown += (s, e) => { useWeb(); };
            label2.MouseEnter += (s1, e1) => { labelMouseEnter(); };
            ColumnDefinition col1=new ColumnDefinition();
            ColumnDefinition col2=new ColumnDefinition();
            down.ColumnDefinitions.Add(col1);
            down.ColumnDefinitions.Add(col2);
            // downDock sets no row, so it sits in row 0 and spans columns 0 and 1, with label1
            // docked left and label2 right.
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
            #region
        
            // The path box spans columns 0 to 2, leaving column 3 for the file button on the same
            // row.
            Grid.SetRow(txt, 1); Grid.SetColumn(txt, 0);Grid.SetColumnSpan(txt,3);
            Grid.SetRow(chooseDate, 1); Grid.SetColumn(chooseDate, 3);         
            Grid.SetRow(confirm, 3); Grid.SetColumn(confirm, 2);
            Grid.SetRow(concel, 3); Grid.SetColumn(concel, 3);
            #endregion
        }
        /// <summary>
        /// Exceptions from reading a file or from importing are caught in the handlers and shown as
        /// a tip dialog, so a bad file does not escape the click handler.
        /// </summary>
        private void setButton()
        {
            ContentControlExtension.SetContentKey(chooseDate, "ShowImportWindows.SelectData");      
            chooseDate.Click += (sender, e) =>
            {
                try
                {
                    // On Windows XP the file dialog is never opened and the path box is left
                    // unchanged.
                    if (Helpers.GetWindowsVersion() == WinVersion.WindowsXp)
                    {
                        make_Tip("XP系统下暂不支持手动导入").ShowDialog();
                        return;
                    }
                    buttonForChooseDate();
                    // Runs after the dialog closes, whether a file was chosen or not.
                    txt.Text = filePath;
                }

                catch (Exception ex) { make_Tip(ex.Message).ShowDialog(); }
            };
            concel.Click += (sender, e) => { buttonForConcel(); };
            confirm.Click += (sender, e) => {

                try { buttonForConfirm(); }//包含各种分支，先保存本地股票列表，文件地址
                catch (Exception ex) { make_Tip(ex.Message).ShowDialog(); }
                


            };
        }


        #endregion
        public string DFCF_inputString { get; set; }
        public string BRITEZA_inputString { get; set; }
        public int checkBoxCount { get; set; }
        public ProductsDate prote { get; set; }
        /// <summary>
        /// 按钮功能
        /// </summary>
        #region

        private void buttonForConcel() {
             // Confirm also calls this to close the dialog after its import steps.
             ParentWindow.Close();
        }

        private void buttonForChooseDate() {
            // The filter lists the four extensions that the match loop below can parse.
            OpenFileDialog openFileDialog = new OpenFileDialog() { Filter = "自选股文件|*.ini;*.sel;*.ebk;*.blk", FilterIndex = 1 };
            if (openFileDialog.ShowDialog() == true)
            {
               FilePath=Path.GetFullPath(openFileDialog.FileName);
                string fileName = openFileDialog.SafeFileName;
                // FilePath is already stored at this point, so the path box shows it even if
                // parsing stops here.
                if (fileName == null) { return; }

               // Every dot segment of the name is tested, so "my.list.ebk" yields ".list" and
               // ".ebk", and only the last one selects a parser. The tests are case sensitive:
               // ".ini" and ".sel" match only in lower case, and ".Ini" or ".Sel" match no branch,
               // which leaves LocalCodeList as it was.
               foreach (Match item in Regex.Matches(fileName, @"\.\w+"))
                 {
                    if (item.Value == ".ini")
                    {
                         ISLocalMode = true;
                        FileKey = File.ReadAllText(FilePath);//得到ini文件中的文件内容  
                        LocalCodeList = ImportSecurityBlock.matchFileAndAdToSecurityList(FileKey);//通过FileKey匹配，将匹配得到的证券结果集保存在LocalCodeList中
                    }
                    else if (item.Value == ".sel")
                    {               
                        ISLocalMode = true;
                        using (var stream = new FileStream(FilePath, FileMode.OpenOrCreate, FileAccess.Read))
                        {
                            // The whole file is read in one call, and only the byte count actually
                            // read (counter) is decoded.
                            byte[] bFromfile = new byte[stream.Length];
                            int counter = stream.Read(bFromfile, 0, bFromfile.Length);
                           string TempStr= Encoding.Default.GetString(bFromfile, 0, counter);
                            FileKey = TempStr;
                        }
                        LocalCodeList=ImportSecurityBlock.mathSelFileTOSecurityList(FileKey);
                    }
                    else if (item.Value == ".ebk"||item.Value==".EBK")
                    {
                        ISLocalMode = true;
                        FileKey = File.ReadAllText(FilePath);//得到ebk文件中的文件内容
                        LocalCodeList = ImportSecurityBlock.Local_matchBRITEZA_File(FileKey);
                    }
                    else if (item.Value == ".BLK" || item.Value == ".blk")//如果是通达信
                    {
                         
                        ISLocalMode = true;
                        // A fresh list is created here, so codes from an earlier pick are not
                        // mixed into this file's codes.
                        LocalCodeList = new List<string>();
                        using (var stream = new FileStream(FilePath, FileMode.Open, FileAccess.Read,FileShare.Read)) {
                             byte[] Bytes=new byte[stream.Length];
                            int counter = stream.Read(Bytes, 0, Bytes.Length);
                            // The bytes are decoded as ASCII, then split into runs of word
                            // characters; only runs longer than three characters are kept as
                            // codes.
                            string result = Encoding.ASCII.GetString(Bytes, 0, counter);
                            foreach (Match codeMatch in Regex.Matches(result, @"\w+")) {
                                if (codeMatch.Value.Length > 3)
                                {
                                    LocalCodeList.Add(codeMatch.Value);
                                }
                            }
                           // The first kept token loses its first two characters and each later
                           // one loses its first four. For example "ABCDEF" as the first token
                           // becomes "CDEF", while "ABCD1234" later in the file becomes "1234". A
                           // later token exactly four characters long becomes an empty string.
                           for (int i = 0; i < LocalCodeList.Count; i++) {
                               if (i == 0)
                               {
                                   LocalCodeList[i] = LocalCodeList[i].Substring(2);
                                   continue;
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
        

        #endregion
		/// <summary>
        /// 区分本地导入还是第三方导入
        /// </summary>
        public bool ISLocalMode { get; set; }

        public string FileKey { get; set; }
        /// <summary>
        /// Sends the code list as one security lookup request; the matched Security objects are
        /// added to the target only when the reply arrives, not in this call.
        /// </summary>
        private void localImport(List<string> codelist1)
        {           
            List<string> SList = new List<string>();
            SList = codelist1;
            int cou = SList.Count;

            if (SList != null)
            {
                SearchLikeSecurityRequestArgs search_args = new SearchLikeSecurityRequestArgs(SList);//通过代码列表返回证券对象
                int sbCount = DataService.Current.Provider.selfstock.query().Count;
                DataService.Current.Provider.SendRequest(search_args).RequestReplied(
               (_, data) =>
               {
                   SearchLikeSecurityReplyData result = data as SearchLikeSecurityReplyData;

                   // A reply with no matched securities ends here, so nothing is added.
                   if (result.securities.Count.Equals(0))
                   {
                       return;
                   }
                   else//找出所有相应的证券列表
                   {
                       List<Security> securities = result.securities;
                        // The target flags are read when the reply is handled, not when the
                        // request is sent.
                        if(IsFromToFavorite){
                       blockManager.AddSecurityToBlock(Blocks.my_favourite,securities);
                        }
                        else if(IsFromToBlocklist){
                       blockManager.AddSecurityToBlock(block, securities);
                        }

                       

                   }

               });
            
            }
        }



        /// <summary>
        /// The two-way binding with the PropertyChanged trigger writes each click straight into the
        /// row's choose property, which Confirm reads to decide which rows to import.
        /// </summary>
        private FrameworkElementFactory getCheckBoxFrameworkElementFactory()
        {
            FrameworkElementFactory checkbox_felementFactory =
                new FrameworkElementFactory(typeof(CheckBox));
            Binding bind = new Binding("choose")
            {
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            };
            checkbox_felementFactory.SetValue(ToggleButton.IsCheckedProperty, bind);
            return checkbox_felementFactory;
        }

        private DataTemplate getDataTemplate()
        {

            DataTemplate datatemplate = new DataTemplate()
            {
                VisualTree = getCheckBoxFrameworkElementFactory()
            };
            return datatemplate;
        }

        private DataGridTemplateColumn getCheckBoxColumn(string header)
        {
            DataGridTemplateColumn column = new DataGridTemplateColumn()
            {
                Header = header,
                CellTemplate = getDataTemplate(),
            };
            return column;
        }
        //语言转换的实现方法
        public TextBlock MakeLanguageChangedText(string resource)
        {
            var text = new TextBlock();
            text.SetResourceReference(TextBlock.TextProperty, resource);
            return text;
        }
        //给DataGrid设置模板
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
          
            dategrid.AutoGeneratingColumn += (s, e) =>
            {
           
                // Only choose stays editable; every other generated column is read-only, so the
                // user can tick rows but not change the detected names or counts.
                if (e.PropertyName == "choose")
                {
                    e.Column = getCheckBoxColumn("choose");

                }
                else if (e.PropertyName != "choose")
                {
                    e.Column.IsReadOnly = true;

                }
                // The property names matched here must equal the ProductsDate property names, or
                // the column keeps its default header.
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
            };
            // Applies the shared cell style to the whole grid on each generated column; repeating
            // it for every column gives the same result.
            dategrid.AutoGeneratingColumn += (s, e) =>
            {
            
                dategrid.SetResourceReference(DataGrid.CellStyleProperty, "constDataGridCellFore");
            };
            


        }
        /// <summary>
        /// Imports in two stages: first the file codes if a file was parsed, then the codes from
        /// the checked product rows. A refusal from the limit check at either stage returns early
        /// and leaves the window open; otherwise the window closes at the end.
        /// </summary>
        private void buttonForConfirm()
        {
            
            
            if (ISLocalMode == true)
            {
                // Cleared before importing, so a second Confirm does not import the same file
                // again unless another file is picked.
                ISLocalMode = false;               
                int sbCount = DataService.Current.Provider.selfstock.query().Count;
                if (LocalCodeList != null)
                {
                    // Both counters get the same value because ShowTipWithBlock reads Count_b for
                    // favourites and Local_Count_b for custom blocks.
                    Count_b = Local_Count_b = LocalCodeList.Count;
                    ShowTipWithBlock();
                    // A refused local import also skips the product-row stage below.
                    if (!IsCanAdd) { return; }

                    localImport(LocalCodeList);                
                }
            }
            // A set, so a code found in several checked rows or products is requested and counted
            // only once.
            HashSet<string> codeList = new HashSet<string>();
            if (findPro.IsHaveDFCF) {
                
                IEnumerable<ProductsDate> productCollection = dategrid.ItemsSource as IEnumerable<ProductsDate>;

                foreach (var product in productCollection)//先分离出来用户名
                {
                    string cellStr = product.username;


                    
                    
                    dategrid.ItemsSource = null;
                    dategrid.ItemsSource = productCollection;

                    if (product.choose)
                    {
                        // A checked row is matched to its security string by username. Only the
                        // first entry with that key is parsed, and then the search stops.
                        foreach (KeyValuePair<string, string> item in findPro.DFCF_UserAndSecurityList)//将键值对返回的证券字符串信息附带列表转化
                        {
                            if (item.Key == cellStr)
                            {
                                foreach (string code in ImportSecurityBlock.matchFileAndAdToSecurityList(item.Value))
                                {
                                    codeList.Add(code);
                                }
                                break;
                            }
                        }
                    }
                }
            }
            // For these products the row is matched by product name, and its whole detected code
            // list is added.
            if (findPro.IsHaveBRITEZA && findPro.TDXcodeList != null)
            {
                foreach (ProductsDate item in dategrid.ItemsSource as IEnumerable<ProductsDate>)
                {
                    if (item.choose && item.productname == findPro.BRITEZA_ProductName)
                    {
                        foreach (string code in findPro.TDXcodeList)
                        {
                            codeList.Add(code);
                        }
                    }
                }
            }
            if (findPro.IsHaveDZH && findPro.DZH_CodeList!=null)
            {
                foreach (ProductsDate item in dategrid.ItemsSource as IEnumerable<ProductsDate>)
                {
                    if (item.choose && item.productname == findPro.DZH_ProductName)
                    {
                        foreach (string code in findPro.DZH_CodeList)
                        {
                            codeList.Add(code);
                        }
                    }
                }
            }
            // If no row is checked or no codes were found, no request is sent and the window
            // closes.
            if (codeList.Count > 0)
            {
                Local_Count_b = Count_b = codeList.Count;
                ShowTipWithBlock();
                if (!IsCanAdd) { return; }

                itemIport(codeList);

            }
                buttonForConcel();
        }
        /// <summary>
        /// Written by ShowTipWithBlock and read right after each call to it.
        /// </summary>
        public bool IsCanAdd { get; set; }

        //提取公共判断方法
        private void ShowTipWithBlock()
        {
            // Reset on each call, so a refusal from an earlier Confirm does not block the next
            // one.
            IsCanAdd = true;
            // The favourites count is read whichever target is set, because the blocklist branch
            // also applies the 600 limit.
            int yCount = DataService.Current.Provider.selfstock.query().Count;

            //当IsFromToFavorite为真时，表示为自选股板块，因为没有自选股板块存在自选股里，所以如果该股数量超过软件限制的600，无法导入
            if (IsFromToFavorite)
            {
                // The check allows import only when existing plus incoming stays within 600. For
                // example, with 550 already held, importing 60 gives 60 - 50 = 10 > 0, which is
                // refused, while 50 is allowed.
                if (Count_b - (600 - yCount) > 0)
                {
                    make_Tip("自选股数量限600个品种，请删除一些后再进行导入").ShowDialog();
                    IsCanAdd = false;
                    return;
                }
            }//当IsFromToBlocklist为真时，表示为自定义板块，这里需要分为两种情况，1，如果为普通自定义板块，则不能超过300，且不能超过自选股600的限制，2，如果为自选股，则限制不能超过600
            else if (IsFromToBlocklist)
            {
                // This branch applies Local_Count_b to the target block's current size.
                int zCount = BlockStockManager.current.GetBlockSecurities(block.id).Count;
                // Example: a block already holding 280 codes with 30 incoming gives 30 - (300 -
                // 280) = 10 > 0, which is refused, while 20 incoming gives 0 and passes. The
                // refusal applies only when the target is not the favourites block.
                if (Local_Count_b - (300 - zCount) > 0)
                {
                    if (block.id != Blocks.my_favourite.id)
                    {
                        make_Tip("自定义板块数量限300个品种，请删除一些后再进行导入。").ShowDialog();
                        IsCanAdd = false;
                        return;
                    }                                    
                }
                // The 600 limit in this branch refuses only when the target block equals the
                // favourites block; for other blocks only the 300 check above applies.
                if (Local_Count_b - (600 - yCount) > 0)
                {
                    if (block.Equals(Blocks.my_favourite))
                    {
                        make_Tip("自选股数量限600个品种，请删除一些后再进行导入").ShowDialog();
                        IsCanAdd = false;
                        return;
                    }
                }
            }
        }
        /// <summary>
        /// Shows one placeholder row when no product was found. Each call adds another column
        /// handler that makes the grid read-only and turns off clipboard copy when a string column
        /// is generated.
        /// </summary>
        private void setDefaultUI() {
            dategrid.ItemsSource = null;
            dategrid.AutoGeneratingColumn += (s, e) =>
                {
                    if (e.PropertyType == typeof(string))
                    {
                        dategrid.IsReadOnly = true;
                        dategrid.ClipboardCopyMode = DataGridClipboardCopyMode.None;
                    }
                };
            List<DufaultShowImportWindowsUI> item = new List<DufaultShowImportWindowsUI>(){new DufaultShowImportWindowsUI{}
            
            };
            dategrid.ItemsSource = item;
        }
        public bool StatePro
        {
            get;
            set;
        }
        /// <summary>
        /// Rebinds to the same dateSource collection each time a row is added.
        /// </summary>
        public void SetSource()
        {
            dategrid.ItemsSource = dateSource;
        }
        /// <summary>
        /// Every detected row starts checked, so Confirm imports all products unless the user
        /// unticks some.
        /// </summary>
        private ProductsDate createProduct(string pname, string uname, int count)
        {
            ProductsDate pro = new ProductsDate()
                {
                    productname = pname,
                    username = uname,
                    securitiescount = count,
                    choose = true,
                };
            return pro;
        }
        private void creadDFCFItems(string pname, string uname, int count)
        {
            // The background search calls this, so the row is added and the grid is rebound
            // through the dispatcher instead of being touched from the calling thread.
            pro = createProduct(pname, uname, count);
            DFCF_inputString = findPro.DFCF_InptString;
            // Copied to a local before queuing, so the dispatched action adds this row even if a
            // later call overwrites the pro field first.
            ProductsDate item = pro;
            Dispatcher.BeginInvoke(DispatcherPriority.Send, new Action(() =>
                {
                    dateSource.Add(item);
                    SetSource();
                }));

        }
        /// <summary>
        /// Queued at Normal priority, so it runs after any Send-priority work queued by the same
        /// search. When only this product is found, the placeholder from setDefaultUI is bound
        /// first, and this call then rebinds the grid to dateSource.
        /// </summary>
        private void create_DZH_Item(string pname, string uname, int count)
        {
            ProductsDate pro = createProduct(pname, uname, count);
            Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                dateSource.Add(pro);
                SetSource();
            }));
        }

        public int Counts { get; set; }
        private Block _block;

        public Block block
        {
            get { return _block; }
            set { _block = value; }
        }
        /// <summary>
        /// 为界面数据源中filter添加数据
        /// </summary>
        private void FindThreeProductsPath()
        {

            // This runs on the background task started when the panel becomes visible. Rows are
            // added to dateSource and bound on the UI thread.
            if (findPro.IsHaveDFCF)
            {
                foreach (KeyValuePair<string, int> data in findPro.DFCF_UserAndCounts)
                {
                    creadDFCFItems(findPro.DFCF_ProductName, data.Key, data.Value);
                }
            }
            if (findPro.IsHaveBRITEZA)
            {
                // The row count is taken from TDXcodeList, so that list must exist whenever
                // IsHaveBRITEZA is true.
                pro = createProduct(findPro.BRITEZA_ProductName, findPro.BRITEZA_Uname, findPro.TDXcodeList.Count);
                BRITEZA_inputString = findPro.BRITEZA_InptSTring;
                ProductsDate item = pro;
                Dispatcher.BeginInvoke(DispatcherPriority.Send, new Action(() =>
                    {
                        dateSource.Add(item);
                        SetSource();
                    }));

            }
            // Neither of the first two products found: the placeholder row is queued, and a later
            // DZH row still replaces it.
            if (findPro.IsHaveDFCF == false && findPro.IsHaveBRITEZA == false)
            {
                Dispatcher.BeginInvoke(DispatcherPriority.Send, new Action(() =>
                    {
                        setDefaultUI();

                    }));
            }
            if (findPro.IsHaveDZH)
            {
                create_DZH_Item(findPro.DZH_ProductName, findPro.DZH_UserName, findPro.DZH_SecuritiesCount);
            }
            // Nothing found at all: an empty list is bound after the placeholder, leaving the grid
            // with column headers and no rows.
            if (findPro.IsHaveDFCF == false && findPro.IsHaveBRITEZA == false && findPro.IsHaveDZH == false)
            {
                Dispatcher.BeginInvoke(DispatcherPriority.Send, new Action(() =>
                    {
                        dategrid.ItemsSource = null;
                        List<DufaultShowImportWindowsUI> DufaultItem = new List<DufaultShowImportWindowsUI>() 
                        {
                            
                        };
                        dategrid.ItemsSource = DufaultItem;
                    }));
            }
        }

        //最终导入重要模块，直接共用导入代码，避免重复冗余
        public void itemIport(HashSet<string> securityList)
        {
            int cou = securityList.Count;



            if (securityList != null)
            {
                SearchLikeSecurityRequestArgs search_args = new SearchLikeSecurityRequestArgs(securityList);//通过代码列表返回证券对象
                int sbCount = DataService.Current.Provider.selfstock.query().Count;
                DataService.Current.Provider.SendRequest(search_args).RequestReplied(
               (_, data) =>
               {
                   SearchLikeSecurityReplyData result = data as SearchLikeSecurityReplyData;
                   List<Security> securities = result.securities;


                    if(IsFromToFavorite){
                       blockManager.AddSecurityToBlock(Blocks.my_favourite,securities);
                        }
                        else if(IsFromToBlocklist){
                        // A block marked bad receives nothing, and the rest of the reply handler
                        // is skipped.
                        if (block.IsBad) { return; }
                            blockManager.AddSecurityToBlock(block, securities);
                        }
 
                   });


              
                
            }
       
        }


      /// <summary>
      /// Builds a modal tip window with the message in the middle row and an OK button at the
      /// bottom right that closes it. Callers show it with ShowDialog, which blocks until OK is
      /// pressed.
      /// </summary>
      private WeldalioWindow make_Tip(string yourTip)
        {

            WeldalioWindow dialog = new WeldalioWindow(false, false)
            {
                Padding = new Thickness(5),
                Title = "提示",
                MinWidth = 300,
                MinHeight = 130,
                SizeToContent=SizeToContent.WidthAndHeight,
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                ResizeMode = ResizeMode.NoResize
            };
            // The title and the hiding of the maximize and minimize buttons are applied only once
            // the window has loaded.
            dialog.Loaded += (s1, e1) =>
                {
                    dialog.SetTitleContent("提示");
                    dialog.MaximizeButton.Visibility = Visibility.Collapsed;
                    dialog.MinimizeButton.Visibility = Visibility.Collapsed;
                    dialog.ResizeMode = ResizeMode.NoResize;
                };
            Grid dialogLayout = new Grid();

            RowDefinition r1 = new RowDefinition() { Height = new GridLength(30) };
            RowDefinition r2 = new RowDefinition() { Height = new GridLength(60) };
            RowDefinition r3 = new RowDefinition() { Height = new GridLength(30) };

            dialogLayout.RowDefinitions.Add(r1);
            dialogLayout.RowDefinitions.Add(r2);
            dialogLayout.RowDefinitions.Add(r3);


            dialogLayout.Margin = new Thickness(8);

            Label tipLabel = new Label() { HorizontalAlignment=HorizontalAlignment.Center,Content=yourTip };

            DialogButton tipConfirm = new DialogButton("Common.DialogOK") { Margin = new Thickness(0, 0, 0, 0) };

            DockPanel buttonContainer = new DockPanel() { LastChildFill = false,Margin=new Thickness(0,0,2,0) };
            buttonContainer.Children.Add(tipConfirm);
            DockPanel.SetDock(tipConfirm,Dock.Right);
            tipConfirm.Click += (s2, e2) =>
                {
                    dialog.Close();
                };

            dialogLayout.Children.Add(tipLabel);
            dialogLayout.Children.Add(buttonContainer);

            Grid.SetRow(buttonContainer, 2);
            Grid.SetRow(tipLabel, 1);
            
            dialog.Content = dialogLayout;
            return dialog;


        }



        /// <summary>
        /// The order matters: the grid goes into its border before the border goes into title, and
        /// MainPanel receives title and down last. Each call adds the same child controls and click
        /// handlers again, so it relies on being called once per instance.
        /// </summary>
        public override WidgetLayout CreateDefaultLayout() {
            setButton();
            setTitleBorder();
            setTitle();
            setDown();
            setMainPanel();

             WidgetLayout layout = new WidgetLayout() { Content = MainPanel };

            layout.SetBackgroundKey("Brush.Window");
            

            return layout;
           
        }

        public override void StartDataFeed()
        {
        }

        public override void StopDataFeed()
        {
        }

        public override void MarketChanged(string market){
            
        
        }
        /// <summary>
        /// setDatagrid runs here, so the column handlers are in place before the background search
        /// binds any rows.
        /// </summary>
        public ShowImportWindowsWidget(ViewableModule parent_module) : base(parent_module){
            
            ContentControlExtension.SetContentKey(label, "ShowImportWindows.importSecurity");
            label1.SetResourceReference(TextBlock.TextProperty, "ShowImportWindows.manualImport");
            label2.SetResourceReference(TextBlock.TextProperty, "ShowImportWindows.manualImportTutorials");
            // Each time the widget becomes visible a new background search starts, and its rows
            // are appended to dateSource.
            IsVisibleChanged += (s, e) =>
                {
                    if ((bool)e.NewValue)
                    {
                        searchPathAction = new Action(() =>
                        {
                     
                            findPro.getProducts();
                            FindThreeProductsPath();
               
                        });
                        // The task is started without being awaited, so Confirm can run before
                        // every product row has been added.
                        searchPathTask = Task.Factory.StartNew(searchPathAction);
                    }
                };
            ParentModule = parent_module;
            setDatagrid();
        }

        private Task forXP;
        private Action searchPathAction;
        private Task searchPathTask;   

        public string page_from;//调用该类的类
    }
}
