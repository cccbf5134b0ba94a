/*
 * Builds one tab's configuration panel for watch-assist items and binds its check boxes and
 * editors straight back to the model objects it was given. The constructor runs LoadDefaultConfig.
 * That method fills a tree of parent and child check boxes and records them in allCheckBox under
 * the model's Identity. It also adds a lower range area for the AllMarket and Block identities.
 * Selecting a child node calls CreateItem, which rebuilds the detail area with that item's
 * description and value editors. SelectAll and UnSelectAll later find the stored check boxes
 * through the parent TabItem's Tag.
 */
using Weldalio.Core;
using Weldalio.Core.Auth.V1;
using Weldalio.Core.DataModel;
using Weldalio.Core.Protocols;
using Weldalio.Sdk;
using Weldalio.Sdk.Apm;
using Weldalio.UI;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;
using Weldalio.Util;
using Weldalio.Widgets;
using Weldalio.Widgets.NewElfKeyBoard;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace Weldalio.Plugins.WatchAssist
{
    /// <summary>
    /// Interaction logic for WatchAssistConfigContentItem.xaml.
    /// </summary>
    public partial class WatchAssistConfigContentItem : UserControl
    {
        /// <summary>
        /// Check boxes per configuration identity, filled by LoadDefaultConfig and read by
        /// SelectAll and UnSelectAll. An existing entry for the same identity is replaced, not
        /// merged, so each key holds one list.
        /// </summary>
        readonly Dictionary<string, List<CheckBox>> allCheckBox = new Dictionary<string, List<CheckBox>>();
        /// <summary>
        /// Receives the list found by the select-all handlers. LoadDefaultConfig builds its own
        /// local list instead, so this field stays an empty list until one of those handlers runs.
        /// </summary>
        List<CheckBox> checkBoxs = new List<CheckBox>();
        // "剑通宝1","剑通宝2","剑通宝3","剑通宝4","专业版量优选1","专业版量优选2","专业版量优选3","专业版量优选4","专享量优选1","专享量优选2","专享量优选3","专享量优选4","扩展版量优选3","量优选3","扩展版量优选4","量优选4"
        readonly List<string> _volumeIdList = new List<string>
        {
            "592572","592573","592574","592575",
            "133990","133991","133994","133995","133794","133795","133796","133797",
            "133996","133998","133997","133999"
        };

        #region 方法

        #region public method
        /// <summary>
        /// 初始化界面
        /// </summary>
        /// <param name="watchAsssistItems"></param>
        public WatchAssistConfigContentItem(WatchAssistItems watchAsssistItems)
        {
            InitializeComponent();
            // Loading uses the named XAML elements, so it must come after InitializeComponent.
            this.LoadDefaultConfig(watchAsssistItems);
        }

        /// <summary>
        /// Assumes ItemParent and the first parent's WatchAssistItems are non-empty, because the
        /// first child is shown in the detail area before any node is selected. Level-2 rights are
        /// read once and decide two things: whether the PullTransaction group appears, and whether
        /// ids in _volumeIdList get nodes. Example: without Level-2, a parent holding id 592572 and
        /// one other id gets a node only for the other id.
        /// </summary>
        private void LoadDefaultConfig(WatchAssistItems watchAsssistItems)
        {
            this.DataChoose.Text = Languages.GetCurrentLanguageText("数据项选择");
            this.AllChoose.Text = Languages.GetCurrentLanguageText("全选");
            this.AllNoChoose.Text = Languages.GetCurrentLanguageText("全不选");
            bool isLevel2 = NewProtocol.CurrentToken.AuthPassport.IsLevel2ExHS();
            #region 信息提示界面
            // The first item of the first group is shown even when that group is later skipped for
            // missing Level-2 rights, so the panel opens with a description filled in.
            this.CreateItem(watchAsssistItems.ItemParent[0].WatchAssistItems[0]);
            #endregion
            #region 可用监控项
            this.WatchAssistItems.Items.Clear();
            // Collects parent and child check boxes in tree order, and this is the list
            // allCheckBox stores. The field of the same name is not touched here.
            var checkBoxs = new List<CheckBox>();

            foreach (WatchAssistItemParent parentItem in watchAsssistItems.ItemParent)
            {
                //非Level-2不显示 PullTransaction 分组
                if (!isLevel2 && parentItem.Identity == "PullTransaction")
                {
                    continue;
                }

                var parentHeader = new TreeViewCheckItem()
                {
                    HeaderRefKey = Languages.GetCurrentLanguageText(parentItem.Name),
                    IsExpanded = true,
                    IsChecked = parentItem.IsChecked,
                    Margin = new Thickness(0, 8, 0, 0),
                };
                // The handlers and the select-all list rely on the TreeViewCheckItem header being
                // a CheckBox.
                var parentCheckbox = parentHeader.Header as CheckBox;
                // A partly checked group is marked only by a different background brush. IsChecked
                // itself keeps the model's value.
                if (parentItem.IsHalf)
                {
                    parentCheckbox.SetBackgroundKey(BrushKeys.T2);
                }
                // The lambdas capture the per-iteration parentItem, so each box writes back to its
                // own group model.
                parentCheckbox.Checked += (sender, e) => { parentItem.IsChecked = true; };
                parentCheckbox.Unchecked += (sender, e) => { parentItem.IsChecked = false; };
                // Parents go into the same list as their children, so select-all toggles both.
                checkBoxs.Add(parentCheckbox);
                foreach (WatchAssistItem item in parentItem.WatchAssistItems)
                {
                    //成交量优选仅Level-2可用
                    if (_volumeIdList.Contains(item.Id))
                    {
                        // Volume ids get nodes only with Level-2 rights. All other ids always get
                        // one.
                        if (isLevel2)
                        {
                            this.CreateTreeViewCheckItem(parentHeader, item, checkBoxs);
                        }
                    }
                    else
                    {
                        this.CreateTreeViewCheckItem(parentHeader, item, checkBoxs);
                    }
                }


                // The parent is added after its children are attached. If every child was filtered
                // out, the group appears empty.
                this.WatchAssistItems.Items.Add(parentHeader);
            }
            // Removing an existing key first avoids the duplicate-key exception that
            // Dictionary.Add throws.
            if (this.allCheckBox.ContainsKey(watchAsssistItems.Identity))
            {
                this.allCheckBox.Remove(watchAsssistItems.Identity);
            }
            this.allCheckBox.Add(watchAsssistItems.Identity, checkBoxs);
            #endregion

            #region 剔除范围选择
            // Only AllMarket and Block get the lower range area. Any other identity keeps the
            // panel heights set in XAML.
            if (watchAsssistItems.Identity == "AllMarket")
            {
                this.CenterPanel.Height = 282;
                this.WatchAssistItems.Height = 282;
                this.Des.Height = 282;
                this.panel.Height = 80;
                this.ChooseDescrption.Text = Languages.GetCurrentLanguageText("剔除范围选择");
                this.ChooseDescrption.Height = 22;
                this.ChooseDescrption.SetForegroundKey(BrushKeys.C2);

                // All five exclusion boxes are created even when Checkboxes has no matching entry.
                // Such a box stays unlabelled and unbound.
                DockPanel dockPanel = new DockPanel() { LastChildFill = false };
                var ST = new CheckBox() { Margin = new Thickness(0, 0, 0, 0) };
                var Scitec = new CheckBox() { Margin = new Thickness(16, 0, 0, 0) };
                var Entre = new CheckBox() { Margin = new Thickness(16, 0, 0, 0) };
                var NewStock = new CheckBox() { Margin = new Thickness(16, 0, 0, 0) };
                var BeiJingStocks = new CheckBox() { Margin = new Thickness(16, 0, 0, 0) };
                dockPanel.AddChild(ST, Dock.Left);
                dockPanel.AddChild(Scitec, Dock.Left);
                dockPanel.AddChild(Entre, Dock.Left);
                dockPanel.AddChild(NewStock, Dock.Left);
                dockPanel.AddChild(BeiJingStocks, Dock.Left);
                this.panel.Children.Add(dockPanel);

                // Each entry is matched by its identity text to one of the five boxes, and unknown
                // identities are ignored. A repeated identity adds a second pair of handlers to
                // the same box.
                foreach (var checkItem in watchAsssistItems.Checkboxes)
                {
                    switch (checkItem.Identity.ToString())
                    {
                        case "ST":
                            ST.Content = Languages.GetCurrentLanguageText(checkItem.Name);
                            // IsChecked is set before subscribing, so the initial value raises no
                            // Checked handler.
                            ST.IsChecked = checkItem.IsChecked;
                            ST.Checked += (sender, e) => { checkItem.IsChecked = true; };
                            ST.Unchecked += (sender, e) => { checkItem.IsChecked = false; };
                            break;
                        case "Scitec":
                            Scitec.Content = Languages.GetCurrentLanguageText(checkItem.Name);
                            Scitec.IsChecked = checkItem.IsChecked;
                            Scitec.Checked += (sender, e) => { checkItem.IsChecked = true; };
                            Scitec.Unchecked += (sender, e) => { checkItem.IsChecked = false; };
                            break;
                        case "Entre":
                            Entre.Content = Languages.GetCurrentLanguageText(checkItem.Name);
                            Entre.IsChecked = checkItem.IsChecked;
                            Entre.Checked += (sender, e) => { checkItem.IsChecked = true; };
                            Entre.Unchecked += (sender, e) => { checkItem.IsChecked = false; };
                            break;
                        case "NewStock":
                            NewStock.Content = Languages.GetCurrentLanguageText(checkItem.Name);
                            // Because the handlers are attached after this line, the new-stock
                            // fetch does not run at load time even when the box starts checked.
                            NewStock.IsChecked = checkItem.IsChecked;
                            // Fills the shared WatchAssistMTPlugin.newStockSecurity list only when
                            // it is empty. The count is tested again after the await because
                            // another check may have filled the list while the request was
                            // pending, which would otherwise append the same fetch twice.
                            NewStock.Checked += async (sender, e) =>
                            {
                                checkItem.IsChecked = true;
                                try
                                {
                                    if (WatchAssistMTPlugin.newStockSecurity.Count == 0)
                                    {
                                        var securities = await Singleton<WenCaiHttpQuery>.GetInstance().GetNewStocks(1);
                                        if (WatchAssistMTPlugin.newStockSecurity.Count == 0)
                                        {
                                            foreach (Security security in securities)
                                            {
                                                WatchAssistMTPlugin.newStockSecurity.Add(security);
                                            }
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // A failed request is logged and reported, but the box stays
                                    // checked. The shared list then stays empty until the box is
                                    // unchecked and checked again.
                                    Logger.Info("web请求新股数据失败");
                                    StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo
                                    {
                                        WidgetName = "WatchAssistConfigContentItem",
                                        Business = "LoadDefaultConfig",
                                        Message = "web请求新股数据失败"
                                    }, ex);
                                }

                            };
                            // Unchecking clears the shared list, so the next check fetches fresh
                            // data.
                            NewStock.Unchecked += (sender, e) =>
                            {
                                WatchAssistMTPlugin.newStockSecurity.Clear();
                                checkItem.IsChecked = false;
                            };
                            break;
                        case "BeiJingStocks":
                            BeiJingStocks.Content = Languages.GetCurrentLanguageText(checkItem.Name);
                            BeiJingStocks.IsChecked = checkItem.IsChecked;
                            BeiJingStocks.Checked += (sender, e) => { checkItem.IsChecked = true; };
                            BeiJingStocks.Unchecked += (sender, e) => { checkItem.IsChecked = false; };
                            break;
                    }
                }
            }
            #endregion
            #region 板块范围选择
            else if (watchAsssistItems.Identity == "Block")
            {
                // Uses the same heights as AllMarket. The lower area instead shows a summary of
                // the chosen blocks and a clickable text added to Choose.
                this.CenterPanel.Height = 282;
                this.WatchAssistItems.Height = 282;
                this.Des.Height = 282;
                this.panel.Height = 80;
                this.ChooseDescrption.Text = Languages.GetCurrentLanguageText("板块范围选择");
                this.ChooseDescrption.Height = 22;
                this.ChooseDescrption.SetForegroundKey(BrushKeys.C2);

                var Blockchoose = new TextBlock { Margin = new Thickness(0, 0, 16, 0) };
                Blockchoose.SetFontSizeKey(FontKeys.Small);
                Blockchoose.Text = Languages.GetCurrentLanguageText("选择");
                Choose.AddChild(Blockchoose, Dock.Right);

                var Description = new TextBlock();
                Description.SetFontSizeKey(FontKeys.Small);
                Description.SetForegroundKey(BrushKeys.C2);
                Description.TextWrapping = TextWrapping.Wrap;

                string account = NewProtocol.CurrentToken.Info.Account;
                // Selections come from watchAssist_plateEdit.ini, a JSON list of
                // WatchAssistBlockConfig in the current account's folder under users beside the
                // application.
                string filePath = AppDomain.CurrentDomain.BaseDirectory + @"users\" + account + @"\watchAssist_plateEdit.ini";
                List<WatchAssistBlockConfig> value = new List<WatchAssistBlockConfig>();
                var DiyMap = DiyBlocksPool.InitDiyBlocks();
                var blockList = BlockStockManager.current.GetStragyBlockList();
                // With no file, value stays an empty list and the summary shows the prompt text.
                if (File.Exists(filePath))
                {
                    string contents = File.ReadAllText(filePath);
                    value = JsonConvert.DeserializeObject<List<WatchAssistBlockConfig>>(contents);
                    // Stored names are refreshed by id, with strategy blocks checked first and DIY
                    // blocks after, so the DIY name wins when both match. Ids are compared as
                    // strings; for example, block id 885 matches a stored BlockId of "885".
                    // Entries with no match keep their stored name.
                    foreach (var item in value)
                    {
                        foreach (var block in blockList)
                        {
                            if (block.id.ToString().Equals(item.BlockId.ToString()))
                            {
                                item.Name = block.name;
                            }
                        }
                        foreach (var diy in DiyMap)
                        {
                            if (diy.Key.Nativeid.ToString().Equals(item.BlockId.ToString()))
                            {
                                item.Name = diy.Value;
                            }
                        }
                    }
                }
                // value is the same list that the ChooseBlock handler edits, so the summary
                // follows the in-memory selections.
                Description.Text = GetBlock(value);

                // One editor instance is reused each time the dialog opens. Its Content is set to
                // null after ShowDialog returns so the editor can be hosted again the next time.
                var settingWindow = new WatchAssistPlateEdit(string.Empty);
                Blockchoose.MouseLeftButtonDown += (sender, e) =>
                 {
                     var btn = new WeldalioWindow(false);
                     btn.Height = 400;
                     btn.Width = 450;
                     btn.Content = settingWindow;
                     btn.Topmost = true;
                     btn.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                     btn.ResizeMode = ResizeMode.NoResize;
                     // The dialog shares this control's resources, so the editor resolves the same
                     // theme keys.
                     btn.Resources = this.Resources;
                     btn.Title = Languages.GetCurrentLanguageText("短线精灵板块编辑");
                     btn.HideMaxAndMinBtn();
                     WeldalioWindow weldalioWindow = btn;
                     weldalioWindow.EnableEscapeQuit();
                     // Any mouse press in the dialog moves focus to the editor content.
                     weldalioWindow.PreviewMouseDown += delegate (object d, MouseButtonEventArgs g)
                     {
                         (weldalioWindow.Content as UIElement).Focus();
                     };
                     weldalioWindow.SetTitleContentByKey("WatchAssist.PlateEdit");
                     // Blocks until the dialog closes. ChooseBlock events raised meanwhile have
                     // already updated value and the summary.
                     btn.ShowDialog();
                     btn.Content = null;
                 };
                // state true appends an entry with the given id and text. state false removes the
                // first entry with that id. Appending does not check for an existing id, so a
                // repeated true adds a duplicate that the summary counts twice. The type argument
                // is not used, and Type is stored empty.
                settingWindow.ChooseBlock += (string tag, string text, bool state, string type) =>
                {
                    if (state)
                    {
                        value.Add(new WatchAssistBlockConfig { BlockId = tag, Name = text, Type = "" });
                        Description.Text = GetBlock(value);
                        return;
                    }
                    var blockValue = value.FirstOrDefault(p => p.BlockId == tag);
                    if (blockValue != null)
                    {
                        value.Remove(blockValue);
                    }
                    Description.Text = GetBlock(value);
                };
                this.panel.Children.Add(Description);
            }
            #endregion
        }

        /// <summary>
        /// Builds the summary text from the entries with non-empty names: a prefix, the names
        /// joined by commas, then the count. Null input, or no named entries, gives the prompt
        /// text. A result of 45 or more characters is cut to 42 characters plus "...", so the text
        /// is at most 45 characters long. For example, a 60-character result becomes its first 42
        /// characters followed by the ellipsis.
        /// </summary>
        private static string GetBlock(List<WatchAssistBlockConfig> value)
        {
            string res;
            int count = 0;
            if (value == null)
            {
                return Languages.GetCurrentLanguageText("请选择需要监控的板块");
            }
            StringBuilder sb = new StringBuilder();
            foreach (WatchAssistBlockConfig item in value)
            {
                if (item.Name != "")
                {
                    count++;
                    sb.Append(Languages.GetCurrentLanguageText(item.Name) + ",");
                }
            }
            string nameStr = sb.ToString();
            if (count != 0)
            {
                // The Substring drops the comma appended after the last name.
                res = Languages.GetCurrentLanguageText("您已选择：") + nameStr.Substring(0, nameStr.Length - 1) + Languages.GetCurrentLanguageText("共") + count + Languages.GetCurrentLanguageText("个板块");
                if (res.Length >= 45)
                {
                    res = res.Substring(0, 42) + "...";
                }
            }
            else
            {
                res = Languages.GetCurrentLanguageText("请选择需要监控的板块");
            }
            return res;
        }

        #endregion

        #region private method
        /// <summary>
        /// Adds one child node under the given parent, appends its header check box to the caller's
        /// list, and binds its checked state to the item. Selecting the node rebuilds the detail
        /// area through CreateItem for this item.
        /// </summary>
        private void CreateTreeViewCheckItem(TreeViewCheckItem nodeViewCheckItem, WatchAssistItem item, List<CheckBox> checkBoxes)
        {
            var childHeader = new TreeViewCheckItem()
            {
                HeaderRefKey = Languages.GetCurrentLanguageText(item.Name),
                IsChecked = item.IsChecked,
                Margin = new Thickness(0, 8, 0, 0)
            };
            var ccx = childHeader.Header as CheckBox;
            checkBoxes.Add(ccx);
            ccx.Checked += (sender, e) => { item.IsChecked = true; };
            ccx.Unchecked += (sender, e) => { item.IsChecked = false; };

            childHeader.Selected += (sender, e) => { this.CreateItem(item); };
            nodeViewCheckItem.Items.Add(childHeader);
        }

        /// <summary>
        /// A Height of NaN means WPF sizes the block to its content. Localized text falls back to
        /// empty when the lookup returns null.
        /// </summary>
        private static TextBlock NewTextBlock(string text, Thickness margin, double height = double.NaN, HorizontalAlignment align = HorizontalAlignment.Left)
        {
            var textBlock = new TextBlock
            {
                Text = Languages.GetCurrentLanguageText(text) ?? "",
                Margin = margin,
                HorizontalAlignment = align,
                Height = height
            };
            textBlock.SetFontSizeKey(FontKeys.Small);
            textBlock.SetForegroundKey(BrushKeys.C2);
            return textBlock;
        }

        /// <summary>
        /// The value names are compared with the Type strings from the model, so renaming a value
        /// changes which controls CreateItem builds.
        /// </summary>
        enum ItemType
        {
            TriangleTextBox,
            SilderArrange
        }

        /// <summary>
        /// Replaces the detail area for one item. It sets the description texts, clears Title, and
        /// adds a heading plus controls for each control title. Only TriangleTextBox controls get
        /// an editor; any other control type still adds an empty row panel. Special controls other
        /// than SilderArrange add nothing. Each editor writes its value straight back to the model
        /// object it came from.
        /// </summary>
        private void CreateItem(WatchAssistItem watchAssistItem)
        {
            this.Descrption.Text = Languages.GetCurrentLanguageText(watchAssistItem.ItemDescription.Name);
            this.DescrptionDetail.Text = Languages.GetCurrentLanguageText(watchAssistItem.ItemDescription.Description);
            this.Title.Children.Clear();
            // With no control titles, the earlier controls are already cleared and only the
            // description remains.
            if (watchAssistItem.ControlsTitle.Count == 0)
            {
                return;
            }
            foreach (WatchAssistItemControlsTitle controlsTitle in watchAssistItem.ControlsTitle)
            {
                // 加载元素标题
                var title = NewTextBlock(controlsTitle.Name, new Thickness(0, 8, 0, 4), 20);
                this.Title.Children.Add(title);

                foreach (var WatchAssistControl in controlsTitle.WatchAssistControls)
                {
                    var stackPanel = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Left };
                    // The row is horizontal unless the model says exactly "Vertical".
                    if (string.Equals(WatchAssistControl.Oriental, "Vertical"))
                    {
                        stackPanel.Orientation = Orientation.Vertical;
                    }
                    if (WatchAssistControl.Type == ItemType.TriangleTextBox.ToString())
                    {
                        //最前面的文本       
                        // 加载文本信息
                        string textBlockText = Languages.GetCurrentLanguageText(WatchAssistControl.Name) + ":  " + Languages.GetCurrentLanguageText(WatchAssistControl.Compare);

                        // 创建条件
                        stackPanel.Children.Add(NewTextBlock(textBlockText, new Thickness(0, 4, 8, 2), align: HorizontalAlignment.Left));

                        var triangleTextBox = new WeldalioNumericUpDownTextBox
                        {
                            HorizontalAlignment = HorizontalAlignment.Left,
                            Margin = new Thickness(0, 2, 8, 4),
                            DecimalPlaces = WatchAssistControl.Decimal,
                            Increment = (decimal)(WatchAssistControl.StepNumber),
                            Minimum = (decimal)(WatchAssistControl.MinValue),
                            Unit = WatchAssistControl.Unit,
                            Value = (decimal)(WatchAssistControl.Value)
                        };
                        // Maximum is set only when the model gives one; otherwise the box keeps
                        // its own default.
                        if (WatchAssistControl.MaxValue != null)
                        {
                            triangleTextBox.Maximum = (decimal)(WatchAssistControl.MaxValue);
                        }

                        triangleTextBox.Width = 120;
                        // On each text change, the current numeric value is written back, raised
                        // to Minimum when it is below it. The value is converted to text and
                        // parsed as a double. For example, with Minimum 1, a value of 0.5 is
                        // stored as 1.
                        triangleTextBox.TextChanged += (sender, e) =>
                             {
                                 if (!string.IsNullOrEmpty(triangleTextBox.Value.ToString()))
                                 {
                                     double resultValue;
                                     if (double.TryParse(triangleTextBox.Value.ToString(), out resultValue))
                                     {
                                         WatchAssistControl.Value = resultValue < (double)triangleTextBox.Minimum ? (double)triangleTextBox.Minimum : resultValue;
                                     }
                                 }
                                 else
                                 {
                                     // When the value's text is empty, the model falls back to
                                     // Minimum.
                                     WatchAssistControl.Value = (double)triangleTextBox.Minimum;
                                 }
                             };

                        stackPanel.Children.Add(triangleTextBox);
                        // The appendix text after the box appears only when the model supplies
                        // one.
                        if (!string.IsNullOrEmpty(WatchAssistControl.Appendix))
                        {
                            string textBlockTextAppendix = Languages.GetCurrentLanguageText(WatchAssistControl.Appendix) ?? "";
                            stackPanel.Children.Add(NewTextBlock(textBlockTextAppendix, new Thickness(0, 8, 4, 0), align: HorizontalAlignment.Left));
                        }
                    }
                    this.Title.Children.Add(stackPanel);
                }

                foreach (var WatchAssistSpecialControl in controlsTitle.WatchAssistSpecialControls)
                {
                    if (WatchAssistSpecialControl.Type == ItemType.SilderArrange.ToString())
                    {
                        var silderArr = new SilderArrange()
                        {
                            IsInfiniteMax = WatchAssistSpecialControl.IsInfiniteMax,
                            Decimal = WatchAssistSpecialControl.Decimal,
                            Minimum = WatchAssistSpecialControl.MinValue,
                            Maximum = WatchAssistSpecialControl.MaxValue,
                            SliderTickFrequency = WatchAssistSpecialControl.Tick,
                            StartValue = WatchAssistSpecialControl.StartValue,
                            EndValue = WatchAssistSpecialControl.EndValue,
                            SilderWidth = WatchAssistSpecialControl.Width,
                            TextValue = WatchAssistSpecialControl.Name + "  ",
                        };
                        // Each text change copies both ends back to the model, so the model holds
                        // the last range shown.
                        silderArr.SilderTextChanged += () =>
                                        {
                                            WatchAssistSpecialControl.StartValue = silderArr.StartValue;
                                            WatchAssistSpecialControl.EndValue = silderArr.EndValue;
                                        };
                        this.Title.Children.Add(silderArr);
                    }
                }
            }
        }
        #endregion

        #region event handler
        /// <summary>
        /// Finds the check boxes by the parent TabItem's Tag text. This works only while the
        /// control sits directly in a TabItem whose Tag equals the Identity used at construction.
        /// The list found is stored in the checkBoxs field. Setting IsChecked raises each box's
        /// Checked handler, which updates its model. The range check boxes below the tree are not
        /// in the list and keep their state.
        /// </summary>
        private void SelectAll(object sender, RoutedEventArgs e)
        {
            // 全选按钮
            string key = (this.Parent as TabItem).Tag.ToString();
            this.allCheckBox.TryGetValue(key, out this.checkBoxs);
            foreach (CheckBox item in this.checkBoxs)
            {
                item.IsChecked = true;
            }
        }

        /// <summary>
        /// Mirror of SelectAll, using the same lookup rule. Each cleared box updates its model
        /// through its Unchecked handler, and the range check boxes are left as they are.
        /// </summary>
        private void UnSelectAll(object sender, RoutedEventArgs e)
        {
            // 全不选
            string key = (this.Parent as TabItem).Tag.ToString();
            this.allCheckBox.TryGetValue(key, out this.checkBoxs);
            foreach (CheckBox item in this.checkBoxs)
            {
                item.IsChecked = false;
            }
        }
        #endregion
        #endregion
    }
}
