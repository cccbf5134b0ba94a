/*
 * Builds the configuration panel for one group of watch-assist alert items. It holds a two-level
 * tree of check boxes (parent groups and their items), a description pane that fills in when a
 * tree item is selected, and, for the "AllMarket" and "Block" groups, an extra scope section. Each
 * check box writes its state straight back into the model object it was built from, so the model
 * passed to the constructor is the state being edited. The tree's check boxes are stored by the
 * model's Identity, and SelectAll and UnSelectAll look them up through the parent TabItem's Tag,
 * so that Tag must equal the Identity. Block selections are read from a per-account JSON file and
 * updated by events from the plate edit view.
 */
using Weldalio.Core;
using Weldalio.Core.Auth.V1;
using Weldalio.EventAggragetor;
using Weldalio.Sdk;
using Weldalio.Sdk.Apm;
using Weldalio.UI;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;
using Weldalio.Widgets.WatchAssist;
using Weldalio.Widgets.NewElfKeyBoard;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using Weldalio.Core.Protocols;

namespace Weldalio.Widgets.WatchAssist
{
    /// <summary>
    /// WatchAssistConfigContentItem.xaml 的交互逻辑
    /// </summary>
    public partial class WatchAssistConfigContentItem : UserControl
    {
        /// <summary>
        /// Maps a model Identity to every header check box of its tree. LoadDefaultConfig removes
        /// an existing entry first, because Dictionary.Add throws on a duplicate key.
        /// </summary>
        readonly Dictionary<string, List<CheckBox>> allCheckBox = new Dictionary<string, List<CheckBox>>();
        /// <summary>
        /// Used as the out target of TryGetValue in SelectAll and UnSelectAll, so it holds the list
        /// from the last lookup.
        /// </summary>
        List<CheckBox> checkBoxs = new List<CheckBox>();
        /// <summary>
        /// Items whose Id is in this list appear in the tree only when the level-2 check in
        /// LoadDefaultConfig passes.
        /// </summary>
        readonly List<string> _volumeIdList = new List<string> { "592572", "592573", "592574", "592575", // 沪市成交量档位
                                                          "133990", "133991", "133994", "133995", // 深市成交量档位
                                                          "133794", "133795", "133796", "133797", "133996", "133998", "133997", "133999" };
        /// <summary>
        /// The model is edited in place. ItemParent must hold at least one parent with at least one
        /// item, because LoadDefaultConfig indexes the first of each.
        /// </summary>
        public WatchAssistConfigContentItem(WatchAssistItems watchAsssistItems)
        {
            InitializeComponent();
            // Must run after InitializeComponent, because it writes to named XAML elements.
            LoadDefaultConfig(watchAsssistItems);
        }

        private void LoadDefaultConfig(WatchAssistItems watchAsssistItems)
        {
            DataChoose.Text = Languages.GetCurrentLanguageText("数据项选择");
            AllChoose.Text = Languages.GetCurrentLanguageText("全选");
            AllNoChoose.Text = Languages.GetCurrentLanguageText("全不选");
            // Computed once. It gates both the "PullTransaction" parent group and the listed
            // volume ids below.
            bool usePulltransaction = AuthTokenExtension.IsLevel2(NewProtocol.CurrentToken.AuthPassport);
            // Fills the description pane from the first item of the first parent, so the right
            // side has content before any node is selected.
            CreateItem(watchAsssistItems.ItemParent[0].WatchAssistItems[0]);
            //提醒树
            WatchAssistItems.Items.Clear();
            // Collects the parent and child header boxes of this model in tree order. It becomes
            // this model's entry for select all and select none.
            List<CheckBox> checkBoxes = new List<CheckBox>();
            foreach (WatchAssistItemParent parentItem in watchAsssistItems.ItemParent)
            {
                // A skipped group adds nothing to checkBoxes, so select all never reaches it.
                if (!usePulltransaction && parentItem.Identity == "PullTransaction") continue;
                TreeViewCheckItem nodeViewCheckItem = new TreeViewCheckItem
                {
                    HeaderRefKey = Languages.GetCurrentLanguageText(parentItem.Name),
                    IsExpanded = true,
                    IsChecked = parentItem.IsChecked,
                    Margin = new Thickness(0,8,0,0)
                };
                // The header is cast to CheckBox, and the handlers below depend on it being one.
                CheckBox checkBox = nodeViewCheckItem.Header as CheckBox;
                if (parentItem.IsHalf)
                {
                    // A half-checked parent is shown only by a different background brush, not by
                    // a three-state check box.
                    checkBox.SetBackgroundKey(BrushKeys.T2);
                }
                // Checked and Unchecked fire only on a change, so the model flag follows the
                // user's clicks and the select all or none calls.
                checkBox.Checked += ((sender, e) => parentItem.IsChecked = true);
                checkBox.Unchecked += ((sender, e) => parentItem.IsChecked = false);
                checkBoxes.Add(checkBox);

                foreach (WatchAssistItem item in parentItem.WatchAssistItems)
                {
                    // A listed id is added only when level-2 passes. The continue stops the
                    // general call below from adding it a second time when it does pass.
                    if (_volumeIdList.Contains(item.Id))
                    {
                        if (usePulltransaction)
                        {
                            CreateTreeViewCheckItem(nodeViewCheckItem, item, checkBoxes, watchAsssistItems);
                        }
                        continue;
                    }
                    CreateTreeViewCheckItem(nodeViewCheckItem, item, checkBoxes, watchAsssistItems);
                }
                this.WatchAssistItems.Items.Add(nodeViewCheckItem);
            }
            // Rebuilding for an Identity that is already stored replaces its list instead of
            // failing on Add.
            if (allCheckBox.ContainsKey(watchAsssistItems.Identity))
            {
                allCheckBox.Remove(watchAsssistItems.Identity);
            }
            allCheckBox.Add(watchAsssistItems.Identity, checkBoxes);

            // AllMarket gets an exclusion-scope row of four fixed check boxes under the tree.
            if (watchAsssistItems.Identity.Equals("AllMarket"))
            {
                CenterPanel.Height = 282;
                this.WatchAssistItems.Height = 282;
                Des.Height = 282;
                panel.Height = 80;
                Choose.Height = 45;
                ChooseDescrption.Text = Languages.GetCurrentLanguageText("剔除范围选择");
                ChooseDescrption.Height = 22;
                ChooseDescrption.SetForegroundKey(BrushKeys.C2);
                DockPanel dockPanel = new DockPanel();
                dockPanel.LastChildFill = false;
                // The four boxes sit left to right. Each is filled only if the model's Checkboxes
                // holds a matching Identity, and a box without a match keeps no content and no
                // handlers.
                CheckBox checkBox1 = new CheckBox() { Margin = new Thickness(16, 0, 0, 0), MinHeight = 30 };
                CheckBox checkBox2 = new CheckBox() { Margin = new Thickness(30, 0, 0, 0), MinHeight = 30 };
                CheckBox checkBox3 = new CheckBox() { Margin = new Thickness(30, 0, 0, 0), MinHeight = 30 };
                CheckBox checkBox4 = new CheckBox() { Margin = new Thickness(30, 0, 0, 0), MinHeight = 30 };
                dockPanel.AddChild(checkBox1, Dock.Left);
                dockPanel.AddChild(checkBox2, Dock.Left);
                dockPanel.AddChild(checkBox3, Dock.Left);
                dockPanel.AddChild(checkBox4, Dock.Left);
                panel.Children.Add(dockPanel);
                // checkItem is the foreach variable. C# gives each iteration its own variable, so
                // each lambda writes back to its own model entry.
                foreach (Checkbox checkItem in watchAsssistItems.Checkboxes)
                {
                    switch (checkItem.Identity.ToString())
                    {
                        case "ST":
                            checkBox1.Content = Languages.GetCurrentLanguageText(checkItem.Name);
                            checkBox1.IsChecked = checkItem.IsChecked;
                            checkBox1.Checked += ((sender, e) => checkItem.IsChecked = true);
                            checkBox1.Unchecked += ((sender, e) => checkItem.IsChecked = false);
                            break;
                        case "Scitec":
                            checkBox2.Content = Languages.GetCurrentLanguageText(checkItem.Name);
                            checkBox2.IsChecked = checkItem.IsChecked;
                            checkBox2.Checked += ((sender, e) => checkItem.IsChecked = true);
                            checkBox2.Unchecked += ((sender, e) => checkItem.IsChecked = false);
                            break;
                        case "Entre":
                            checkBox3.Content = Languages.GetCurrentLanguageText(checkItem.Name);
                            checkBox3.IsChecked = checkItem.IsChecked;
                            checkBox3.Checked += ((sender, e) => checkItem.IsChecked = true);
                            checkBox3.Unchecked += ((sender, e) => checkItem.IsChecked = false);
                            break;
                        case "NewStock":
                            checkBox4.Content = Languages.GetCurrentLanguageText(checkItem.Name);
                            checkBox4.IsChecked = checkItem.IsChecked;
                            // Checking NewStock also loads the shared
                            // WatchAssistWidget.newStockSecurity list when it is empty. The count
                            // is tested again after the await because the static list may have
                            // been filled while the request was pending, and the second test keeps
                            // the stocks from being added twice.
                            checkBox4.Checked += (async (sender, e) =>
                            {
                                checkItem.IsChecked = true;
                                try
                                {
                                    if (WatchAssistWidget.newStockSecurity.Count == 0)
                                    {
                                        var newStocks = await WenCaiHttpQuery.GetInstance().GetNewStocks(1);
                                        if (WatchAssistWidget.newStockSecurity.Count == 0)
                                        {
                                            foreach (Core.Security security in newStocks)
                                            {
                                                WatchAssistWidget.newStockSecurity.Add(security);
                                            }
                                        }
                                    }
                                }
                                catch (Exception error)
                                {
                                    Logger.Info("web请求新股数据失败");
                                    StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo()
                                    {
                                        WidgetName = nameof(WatchAssistConfigContentItem),
                                        Business = nameof(LoadDefaultConfig),
                                        Message = "web请求新股数据失败"
                                    }, error);
                                }
                            });
                            checkBox4.Unchecked += ((sender, e) =>
                            {
                                // Unchecking empties the shared list, so the next check requests
                                // the data again.
                                WatchAssistWidget.newStockSecurity.Clear();
                                checkItem.IsChecked = false;
                            });
                            break;
                    }
                }
            }
            else if (watchAsssistItems.Identity.Equals("Block"))
            {
                // Block uses the same sizes as AllMarket, plus a clickable "choose" label and a
                // wrapping text that summarizes the chosen blocks.
                CenterPanel.Height = 282;
                this.WatchAssistItems.Height = 282;
                Des.Height = 282;
                panel.Height = 80;
                Choose.Height = 45;
                Choose.Width = 500;
                ChooseDescrption.Text = Languages.GetCurrentLanguageText("板块范围选择");
                ChooseDescrption.Height = 22;
                ChooseDescrption.SetForegroundKey(BrushKeys.C2);

                TextBlock textBlock2 = new TextBlock() {Margin = new Thickness(0, 0, 16, 0) };
                textBlock2.SetFontSizeKey(FontKeys.Small);
                textBlock2.Text = Languages.GetCurrentLanguageText("选择");
                textBlock2.VerticalAlignment = VerticalAlignment.Center;
                // This label works as a link: its MouseLeftButtonDown handler below opens the
                // plate edit dialog.
                Choose.AddChild(textBlock2, Dock.Right);
                TextBlock desTextBlock = new TextBlock() { Margin = new Thickness(16, 0, 0, 0), Height = 45 };
                desTextBlock.SetFontSizeKey(FontKeys.Small);
                desTextBlock.SetForegroundKey(BrushKeys.C2);
                desTextBlock.TextWrapping = TextWrapping.Wrap;
                string accout = NewProtocol.CurrentToken.Info.Account;
                string path = AppDomain.CurrentDomain.BaseDirectory + "users\\" + accout + "\\watchAssist_plateEdit.ini";
                // Starts empty, so GetBlock shows the prompt when no file exists.
                List<Config> config = new List<Config>();
                Dictionary<DiyBlocksPool.NativeId, string> dic = DiyBlocksPool.InitDiyBlocks();
                List<Sdk.BlockStockSubItem> blockStockSubItems = BlockStockManager.current.GetStragyBlockList();
                if (File.Exists(path))
                {
                    string items = File.ReadAllText(path);
                    config = JsonConvert.DeserializeObject<List<Config>>(items);
                    // Each saved entry's name is replaced by the current block name. Strategy
                    // blocks are checked first and DIY blocks second, so when both match, the DIY
                    // name wins because it is assigned last.
                    foreach (var i in config)
                    {
                        foreach (var b in blockStockSubItems)
                        {
                            // Ids are compared as strings, so a match depends only on their text
                            // form.
                            if (b.id.ToString().Equals(i.BlockId.ToString()))
                            {
                                i.Name = b.name;
                            }
                        }
                        foreach (var d in dic)
                        {
                            if (d.Key.Nativeid.ToString().Equals(i.BlockId.ToString()))
                            {
                                i.Name = d.Value;
                            }
                        }
                    }
                }
                desTextBlock.Text = GetBlock(config);
                // One edit view is created per control and reused on every opening. Its state
                // carries over between dialogs, and its ChooseBlock handler is attached only once.
                WatchAssistPlateEdit settingWindow = new WatchAssistPlateEdit();
                textBlock2.MouseLeftButtonDown += ((sender, e) =>
                {
                    WeldalioWindow window = new WeldalioWindow(false, false)
                    {
                        Height = 400,
                        Width = 450,
                        Content = settingWindow,
                        Topmost = true,
                        WindowStartupLocation = WindowStartupLocation.CenterScreen,
                        ResizeMode = ResizeMode.NoResize,
                        Resources = this.Resources,
                        Title = Languages.GetCurrentLanguageText("短线精灵板块编辑")
                    };
                    window.HideMaxAndMinBtn();
                    window.EnableEscapeQuit();
                    // Any mouse down in the dialog moves focus to its content.
                    window.PreviewMouseDown += ((a, b) =>
                    {
                        (window.Content as UIElement).Focus();
                    });
                    window.SetTitleContentByKey("WatchAssist.PlateEdit");
                    window.ShowDialog();
                    // The content is detached after the modal dialog returns, so the reused view
                    // can be hosted by a new window next time. A WPF element can have only one
                    // logical parent.
                    window.Content = null;
                });
                // A true state appends an entry, and a false state removes the first entry with
                // that tag. The summary text is refreshed either way. The list changes only in
                // memory here and is not written to the file.
                settingWindow.ChooseBlock += ((string tag, string text, bool state) =>
                {
                    if (state)
                    {
                        config.Add(new Config { BlockId = tag, Name = text, Type = "" });
                        desTextBlock.Text = GetBlock(config);
                    }
                    else
                    {
                        Config configItem = config.Where(p => p.BlockId == tag).FirstOrDefault();
                        if (configItem != null)
                        {
                            config.Remove(configItem);
                        }
                        desTextBlock.Text = GetBlock(config);
                    }
                });
                panel.Children.Add(desTextBlock);
            }
        }
        /// <summary>
        /// Joins the non-empty names with commas and appends the count. For example, names A and B
        /// give the translated form of "selected: A,B, 2 blocks in total". A result of 45 or more
        /// characters is cut to its first 42 plus "...", which makes 45. A null list, or a list
        /// where every name is empty, gives the prompt text.
        /// </summary>
        private string GetBlock(List<Config> value)
        {
            string text;
            string info = "";
            int count = 0;
            if (value == null) return Languages.GetCurrentLanguageText("请选择需要监控的板块");
            foreach (var i in value)
            {
                if (i.Name != "")
                {
                    count++;
                    info += Languages.GetCurrentLanguageText(i.Name) + ",";
                }

            }
            if (count != 0)
            {
                // The Substring drops the trailing comma that the loop adds after the last name.
                text = Languages.GetCurrentLanguageText("您已选择：") + info.Substring(0, info.Length - 1) + Languages.GetCurrentLanguageText("共") + count + Languages.GetCurrentLanguageText("个板块");
                if (text.Length >= 45)
                {
                    text = text.Substring(0, 42) + "...";
                }
            }
            else
            {
                text = Languages.GetCurrentLanguageText("请选择需要监控的板块");
            }
            return text;
        }
        /// <summary>
        /// 根据不同类型的WatchAssistItem创建TreeViewCheckItem及其对应的控件，并填充数据显示到UI界面。
        /// </summary>
        /// <param name="nodeViewCheckItem">TreeView节点。</param>
        /// <param name="item">WatchAssistItem类，含有每个提醒项的设置信息。</param>
        /// <param name="checkBoxes">用于保存CheckBox控件集合。</param>
        /// <param name="watchAsssistItem">要配置的WatchAssistItems。</param>
        private void CreateTreeViewCheckItem(TreeViewCheckItem nodeViewCheckItem, WatchAssistItem item, List<CheckBox> checkBoxes, WatchAssistItems watchAsssistItem)
        {
            //提醒树
            TreeViewCheckItem nodeItem = new TreeViewCheckItem
            {
                HeaderRefKey = Languages.GetCurrentLanguageText(item.Name),
                IsChecked = item.IsChecked,
                Margin = new Thickness(0,8,0,0)
            };
            // The header box joins the shared list, so select all and select none also reach this
            // item.
            CheckBox checkItem = nodeItem.Header as CheckBox;
            checkBoxes.Add(checkItem);
            checkItem.Checked += ((sender, e) => item.IsChecked = true);
            checkItem.Unchecked += ((sender, e) => item.IsChecked = false);
            // Selecting a node rebuilds the description pane for its item.
            nodeItem.Selected += ((sender, e) => CreateItem(item));
            nodeViewCheckItem.Items.Add(nodeItem);

        }

        /// <summary>
        /// Refills the right pane. It sets the name and description text, then for each
        /// ControlsTitle adds a heading, a row per regular control, and a range slider for each
        /// SilderArrange special control. Title is cleared first so the previous item's controls
        /// disappear. With no titles, the pane keeps only the text.
        /// </summary>
        private void CreateItem(WatchAssistItem watchAssistItem)
        {
            //提醒树子节点描述
            Descrption.Text = Languages.GetCurrentLanguageText(watchAssistItem.ItemDescription.Name);
            Descrption.SetForegroundKey(BrushKeys.C2);
            DescrptionDetail.Text = Languages.GetCurrentLanguageText(watchAssistItem.ItemDescription.Description);
            DescrptionDetail.SetForegroundKey(BrushKeys.C2);

            #region 提醒项描述
            Title.Children.Clear();
            if (watchAssistItem.ControlsTitle.Count == 0)
            {
                return;
            }
            foreach (WatchAssistItemControlsTitle item in watchAssistItem.ControlsTitle)
            {
                TextBlock textBlock = new TextBlock()
                {
                    Text = Languages.GetCurrentLanguageText(item.Name),
                    Height = 20,
                    Margin = new Thickness(0,8,0,0)
                };
                textBlock.SetFontSizeKey(FontKeys.Small);
                textBlock.SetForegroundKey(BrushKeys.C2);
                Title.Children.Add(textBlock);
                foreach (WatchAssistControl control in item.WatchAssistControls)
                {
                    #region 三角形文本控件
                    // A row is added for every regular control. If the Type is not
                    // TriangleTextBox, the row stays empty.
                    var panel1 = new StackPanel()
                    {
                        Orientation = Orientation.Horizontal,
                        HorizontalAlignment = HorizontalAlignment.Left
                    };
                    // Type is matched by the enum name's text, so the model string must be spelled
                    // exactly "TriangleTextBox".
                    if (control.Type == ItemType.TriangleTextBox.ToString())
                    {
                        TextBlock textBlock1 = new TextBlock()
                        {
                            Text = Languages.GetCurrentLanguageText(control.Name) + ":  " +
                                   Languages.GetCurrentLanguageText(control.Compare),
                            Height = 25,
                            Margin = new Thickness(0, 8, 8, 0)
                        };
                        textBlock1.SetFontSizeKey(FontKeys.Small);
                        textBlock1.SetForegroundKey(BrushKeys.C2);
                        panel1.Children.Add(textBlock1);
                        // The step, minimum and value are cast from the model's doubles to decimal
                        // for the numeric box.
                        var triangleTextBox = new NumericUpDownUnit()
                        {
                            Increment = (decimal) control.StepNumber,
                            Minimum = (decimal) control.MinValue,
                            Value = (decimal) control.Value,
                            Unit = control.Unit,
                            DecimalPlaces = control.Decimal,
                            Width = 120
                        };
                        // Writes the edit back to the model. A parsed value below Minimum is
                        // stored as Minimum: with Minimum 1, typing 0.5 stores 1. Empty text
                        // stores Minimum, and unparseable text leaves the model unchanged.
                        triangleTextBox.TextChanged += (sender, e) =>
                        {
                            double val = double.NaN;
                            if (!string.IsNullOrEmpty(triangleTextBox.Value.ToString()))
                            {
                                if (double.TryParse(triangleTextBox.Value.ToString(), out val))
                                {
                                    if (val < (double) triangleTextBox.Minimum)
                                    {
                                        control.Value = (double) triangleTextBox.Minimum;
                                    }
                                    else
                                    {
                                        control.Value = val;
                                    }
                                }
                            }
                            else
                            {
                                control.Value = (double) triangleTextBox.Minimum;
                            }
                        };
                        panel1.Children.Add(triangleTextBox);
                    }

                    #endregion
                    Title.Children.Add(panel1);
                }

                foreach (WatchAssistSpecialControl control in item.WatchAssistSpecialControls)
                {
                    #region 单滑块控件

                    if (control.Type == ItemType.SilderArrange.ToString())
                    {
                        var silderArrange = new SilderArrange
                        {
                            IsInfiniteMax = control.IsInfiniteMax,
                            Decimal = control.Decimal,
                            Minimum = control.MinValue,
                            Maximum = control.MaxValue,
                            SliderTickFrequency = control.Tick,
                            StartValue = control.StartValue,
                            EndValue = control.EndValue,
                            SilderWidth = control.Width,
                            TextValue = control.Name + "  "
                        };
                        // Both ends of the range are copied back to the model whenever the slider
                        // text changes.
                        silderArrange.SilderTextChanged += (() =>
                        {
                            control.StartValue = silderArrange.StartValue;
                            control.EndValue = silderArrange.EndValue;
                        });
                        Title.Children.Add(silderArrange);
                    }
                    #endregion
                }
            }
            #endregion
        }

        /// <summary>
        /// 全选
        /// </summary>
        /// <param name="sender">要设置的控件对象</param>
        /// <param name="e"></param>
        private void SelectAll(object sender, RoutedEventArgs e)
        {
            // The parent must be a TabItem whose Tag equals the Identity used when the tree was
            // loaded.
            string tag = (this.Parent as TabItem).Tag.ToString();
            allCheckBox.TryGetValue(tag, out checkBoxs);
            foreach (CheckBox checkBox in checkBoxs)
            {
                // Each box that changes raises Checked, and its handler writes true back to the
                // matching model item.
                checkBox.IsChecked = true;
            }
        }

        /// <summary>
        /// 全不选
        /// </summary>
        /// <param name="sender">要设置的控件对象</param>
        /// <param name="e"></param>
        private void UnSelectAll(object sender, RoutedEventArgs e)
        {
            string tag = (this.Parent as TabItem).Tag.ToString();
            allCheckBox.TryGetValue(tag, out checkBoxs);
            foreach (CheckBox checkBox in checkBoxs)
            {
                // Each box that changes raises Unchecked, and its handler writes false back to the
                // matching model item.
                checkBox.IsChecked = false;
            }
        }

        /// <summary>
        /// 提醒项类型
        /// </summary>
        private enum ItemType
        {
            /// <summary>
            /// These names are compared as text against each control's Type string in CreateItem.
            /// </summary>
            TriangleTextBox,
            SilderArrange
        }
    }
}
