/*
 * Hosts a Python indicator script editor: an AvalonEdit text editor, two lists of script files
 * (system scripts and user-written scripts) and a candle chart used to try the script out. Picking
 * a file in either list reads it into the editor, and the two lists clear each other's selection.
 * Test copies the editor text into the chart's CandleFormulaPack and recomputes it. Save writes
 * the text back to the selected file. List items rename, create and delete files on disk and
 * record changed names in IndicatorKeys and RemoveIndicatorKeys. The lists and chart are built in
 * the Loaded handler, so LeftModule, LeftSystemModule and CandleChartGroup stay null until the
 * control has loaded.
 */
using ICSharpCode.AvalonEdit;
using ICSharpCode.AvalonEdit.Highlighting;
using ICSharpCode.AvalonEdit.Highlighting.Xshd;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Xml;
using Weldalio.UI.Controls;
using Weldalio.Core;

namespace Module.Charting
{
    /// <summary>
    /// Interaction logic for FuncEditor.xaml
    /// </summary>
    public partial class FuncEditor : UserControl
    {
        /// <summary>
        /// Chart group created in the Loaded handler; GetFormulaPack checks it for null because the
        /// Test button is wired before it exists.
        /// </summary>
        Widget CandleChartGroup;

        /// <summary>
        /// List of system scripts, built with IsUsers false; linked to LeftModule through
        /// GroupOtherModule.
        /// </summary>
        private PythonLeftModule LeftSystemModule;
        /// <summary>
        /// List of user-written scripts, built with IsUsers true; the Add and Save buttons look at
        /// this list first.
        /// </summary>
        private PythonLeftModule LeftModule;

        /// <summary>
        /// 代码编辑器
        /// </summary>
        public TextEditor edi = new TextEditor();

        /// <summary>
        /// 自编脚本文件列表
        /// </summary>
        public List<string> IndicatorKeys = new List<string>();

        /// <summary>
        /// 移除的自编脚本文件列表
        /// </summary>
        public List<string> RemoveIndicatorKeys = new List<string>();

        /// <summary>
        /// Loads the highlighting and wires the Test, Save and collapse buttons at once, but builds
        /// the side lists and the chart only when Loaded fires.
        /// </summary>
        public FuncEditor()
        {

                InitializeComponent();
                Editor.Child = this.edi;
                edi.ShowLineNumbers = true;
                // The highlighting definition comes from an embedded resource; if it is absent the
                // constructor throws, so the control cannot be created at all.
                using (System.IO.Stream s = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("Module.Charting.SeriesPacks.CustomHighlighting.xshd"))
                {
                    if (s == null)
                        throw new InvalidOperationException("Could not find embedded resource");
                    using (XmlReader reader = new XmlTextReader(s))
                    {
                        edi.SyntaxHighlighting = ICSharpCode.AvalonEdit.Highlighting.Xshd.HighlightingLoader.Load(
                            reader, HighlightingManager.Instance);
                    }
                }
                // Builds the left panel in order: system header, system list, user header, user
                // list, then the Add button, and puts the chart in StackMain.
                this.Loaded += (sender, e) =>
                {
                    //指标系统模块
                    var SystemModuleHead = new Border() { Height = 26 };
                    SystemModuleHead.BorderThickness = new Thickness(0, 1, 0, 0);
                    BorderExtension.SetBorderBrushKey(SystemModuleHead, "Brush.Mask");
                    TextBlock SystemModuleHeadText = new TextBlock()
                    {
                        Padding = new Thickness(2, 0, 0, 0),
                        Height = 26,
                        VerticalAlignment = VerticalAlignment.Center
                    };
                    SystemModuleHeadText.Text = "系统指标";
                    SystemModuleHead.Child = SystemModuleHeadText;
                    LeftPanel.Children.Add(SystemModuleHead);
                    // The PythonLeftModule constructor calls ReloadItems, so the system script
                    // files are read from disk here.
                    LeftSystemModule = new PythonLeftModule(false, this);
                    LeftPanel.Children.Add(LeftSystemModule);

                    //自选模块
                    Border CustomModuleHeadborder = new Border() { Height = 30 };
                    TextBlock CustomModuleHead = new TextBlock()
                    {
                        Padding = new Thickness(2, 0, 0, 0),
                        VerticalAlignment = VerticalAlignment.Center
                    };
                    CustomModuleHead.Text = "自编指标";
                    TextBlockExtension.SetFontSizeKey(CustomModuleHead, "FontSize.Bigger");
                    CustomModuleHeadborder.Child = CustomModuleHead;
                    LeftPanel.Children.Add(CustomModuleHeadborder);
                    // The user list gets the same FuncEditor, so items in both lists write to the
                    // same IndicatorKeys and RemoveIndicatorKeys.
                    LeftModule = new FuncEditor.PythonLeftModule(true, this);
                    // Linking the lists both ways lets each selection handler clear the other list
                    // and lets IsNameRepeat check names across both lists.
                    LeftModule.GroupOtherModule = LeftSystemModule;
                    LeftSystemModule.GroupOtherModule = LeftModule;
                    LeftPanel.Children.Add(LeftModule);
                    Button addbtn = new Button() { Content = "添加指标", HorizontalAlignment = HorizontalAlignment.Center };
                    // AddItem makes a blank user item that picks a free "testN" name and selects
                    // it, which creates and loads its file.
                    addbtn.Click += (sender1, e1) => { LeftModule.AddItem();
                    e.Handled = true;
                    };
                    LeftPanel.Children.Add(addbtn);

                    // The chart widget comes from ModuleHost and is set up through interface
                    // casts. It is a candle chart with three indicator packs, one of which is the
                    // function pack that GetFormulaPack looks for.
                    CandleChartGroup = ModuleHost.GetViewableModule(InternalKeys.ChartGroup).CreateWidget();
                    CandleChartGroup.CastGroup = WidgetGroups.InLayout;
                    (CandleChartGroup as IChartGroupConfigurable).chart_style_type = ChartGroupType.GeneralChart;
                    (CandleChartGroup as IChartFamilySettable).family = chart_family.Candle;
                    (CandleChartGroup as i_indictorKeys_settable).indicatorKeys = new List<string>() { indictorskeys.CandlePack, indictorskeys.CandleMaPack, indictorskeys.CandleFunctionPack };
                    (CandleChartGroup as IChartGroupConfigurable).is_can_be_foucs = true;
                    (CandleChartGroup as IChartGroupConfigurable).show_tag = false;
                    (CandleChartGroup as IChartGroupConfigurable).is_candle_db_click = false;
                    (CandleChartGroup as IChartGroupConfigurable).menu_is_show_info_mine_bar = false;
                    (CandleChartGroup as IChartGroupConfigurable).is_show_deputy_bar = false;
                    (CandleChartGroup as IChartGroupConfigurable).is_quotation_chart_group = false;
                    (CandleChartGroup as IChartGroupConfigurable).menu_is_show_cross_line = true;
                    (CandleChartGroup as ISecuritySettable).security = new Security("USZA", "300033");

                    StackMain.Children.Add(CandleChartGroup);
                    DockPanel.SetDock(CandleChartGroup, Dock.Top);
                };



                // Captured by the closepad handler and kept across clicks; false means the chart
                // area is expanded.
                bool is_close = false;
                closepad.Click += (sender, e) =>
                {
                    if (!is_close)
                    {
                        // Only non-Button children are collapsed, so any button in StackMain stays
                        // visible and usable.
                        foreach (var child in StackMain.Children)
                        {
                            if (!(child is Button) )
                                (child as FrameworkElement).Visibility = Visibility.Collapsed;

                        }
                        // The collapsed row is 13 units high; expanding sets it back to 200.
                        row0.Height = new GridLength(13);
                        is_close = true;
                    }
                    else
                    {
                        foreach (var child in StackMain.Children)
                        {
                            if (!(child is Button))
                                (child as FrameworkElement).Visibility = Visibility.Visible;
                        }

                        row0.Height = new GridLength(200);
                        is_close = false;
                    }

                };

                // Test: gets the formula pack from the chart, replaces its code with the editor
                // text and recomputes. It does nothing if the chart is not loaded or has no
                // CandleFormulaPack.
                btnTest.Click += (sender, e) =>
                {
                    var formula = GetFormulaPack();
                    if (formula != null)
                    {
                        formula.PythonCode = edi.Text;
                        try
                        {
                            // Any exception from the recompute, such as a script error, is caught
                            // and its message shown in TextState instead of the success text.
                            formula.UpdateSeriseFromMainSeries(false, true, true);
                            TextState.Text = "测试成功";
                        }
                        catch(Exception ex)
                        {
                           TextState.Text = ex.Message;
                        }
                    }

                };

            // Save is wired outside the Loaded handler and reads LeftModule, so it relies on the
            // lists having been built.
            btnSave.Click += new RoutedEventHandler(this.btnSave_Click);
        }




        /// <summary>
        /// 报错提示
        /// </summary>
        /// <param name="tips">提示信息</param>
        /// <param name="parentWindow"></param>
        public void BanTip(string tips, WeldalioWindow parentWindow)
        {
            // Shows a modal notice whose result is ignored. ShowDialog blocks until the user
            // closes it, so callers go on only afterwards.
            NotifyBox notifyBox = new NotifyBox();
            notifyBox.Mode = NotifyType.MB_OKCANCEL;
            notifyBox.MessageContent.Text = tips;
            notifyBox.MessageContent.TextWrapping = TextWrapping.Wrap;
            notifyBox.MessageTitle.Visibility = Visibility.Collapsed;
            ContentControlExtension.SetContentKey(notifyBox.RightButton, "Common.DialogCancel"); //取消 

            WeldalioIcon image = new WeldalioIcon("DrawingGroup.About");
            notifyBox.ImageLabel.Content = image;
            notifyBox.ImageLabel.Visibility = Visibility.Visible;

            image.Width = 30;
            image.Height = 30;
            notifyBox.ImageLabel.VerticalContentAlignment = VerticalAlignment.Center;
            notifyBox.ImageLabel.HorizontalContentAlignment = HorizontalAlignment.Left;

            // MakeNotifyWindow is given the main window, but the owner is then set to
            // parentWindow, which is the window the dialog centers on.
            Window window = notifyBox.MakeNotifyWindow(notifyBox, 310, 140, WindowStartupLocation.CenterOwner, Application.Current.MainWindow, "提示");
            window.Owner = parentWindow;
            window.ShowInTaskbar = false;
            window.ShowDialog();
        }



        /// <summary>
        /// 获取当前打开的CandleFormulaPack指标
        /// </summary>
        /// <returns></returns>
        public CandleFormulaPack GetFormulaPack()
        {
            // Scans the chart grid's children in order and returns the series pack of the first
            // one that is a CandleFormulaPack, or null if there is none or the chart is not built
            // yet. The foreach casts every child to ChartWidget, so a child of any other type
            // throws InvalidCastException.
            if (CandleChartGroup != null && CandleChartGroup is chart_group_Widget)
            {
                foreach (ChartWidget childreChartWidget in (CandleChartGroup as chart_group_Widget).chart_grid.Children)
                {
                    if (childreChartWidget.series_pack is CandleFormulaPack)
                    {
                        return childreChartWidget.series_pack as CandleFormulaPack;
                    }
                }
            }
            return null;
        }


        /// <summary>
        /// python块
        /// </summary>
        public class PythonNameModuleItem : UserControl
        {
            //原块名
            public string FilePath = "";
            //父模块
            public PythonLeftModule parentModule;

            //编辑栏
            public bool EnableEdit = true;

            /// <summary>
            /// LastChildFill is false, so the name text and the rename box keep their own width
            /// instead of stretching.
            /// </summary>
            public DockPanel MainPanel = new DockPanel() { LastChildFill = false };
            public TextBlock blockName = new TextBlock() { TextTrimming = TextTrimming.CharacterEllipsis, Padding = new Thickness(10, 0, 1, 0) };
            public TextBlock blockCount = new TextBlock() { Width = 75 };
            /// <summary>
            /// Rename box, visible only while editing; isEdit is read from its visibility.
            /// </summary>
            public TextBox blockChangedName = new TextBox() { Visibility = Visibility.Collapsed, MinWidth = 50 };
            private WeldalioIcon editimage = new WeldalioIcon("DrawingGroup.Edit");
            private WeldalioIcon saveimage = new WeldalioIcon("DrawingGroup.Save");
            private WeldalioIcon deleimage = new WeldalioIcon("DrawingGroup.Delete");
            /// <summary>
            /// Tooltip text of the edit button outside edit mode; while editing, the tooltip holds
            /// the old name instead (see isEdit).
            /// </summary>
            private static readonly string EditString = "编辑";
            private static readonly string SaveString = "保存";
            /// <summary>
            /// Edit/save toggle, hidden until the mouse is over the item.
            /// </summary>
            public Label btn_edit = new Label
            {
                Visibility = Visibility.Hidden,
                BorderThickness = new Thickness(0),
                ToolTip = EditString,
                Padding = new Thickness(0),
                Margin = new Thickness(-1, 0, 6, 0),
                Width = 12,
                Background = System.Windows.Media.Brushes.Transparent,
                Height = 20,
                VerticalContentAlignment = VerticalAlignment.Center,
            };

            /// <summary>
            /// Delete button. Clicking it deletes the file at once, without the IsRemoveBlockTip
            /// confirmation.
            /// </summary>
            public Label btn_dele = new Label
            {
                Visibility = Visibility.Hidden,
                BorderThickness = new Thickness(0),
                Padding = new Thickness(0),
                Margin = new Thickness(0, 0, 1, 0),
                ToolTip = "删除指标",
                Width = 12,
                Background = System.Windows.Media.Brushes.Transparent,
                Height = 18,
                VerticalContentAlignment = VerticalAlignment.Center,
            };
            public int count = 0;
            /// <summary>
            /// Set by IsRemoveBlockTip on confirmed removal; isChanged is also set after a
            /// successful rename.
            /// </summary>
            public bool isChanged = false;
            public bool isRemove = false;
            public bool isWatchChanged = false;

            /// <summary>
            /// An empty name means a new item. It tries test1, test2, … until IsNameRepeat finds no
            /// visible item in either list with that name, case-insensitive. For example, if test1
            /// and test2 exist it picks test3. The helper's path becomes the item's name and the
            /// new key is recorded. If the helper throws, a tip is shown and the constructor
            /// returns before building any content.
            /// </summary>
            public PythonNameModuleItem(string name, bool isWatch, bool isUsers, PythonLeftModule module)
            {
                parentModule = module;
                if (name == "")
                {
                    int i = 1;
                    string new_name = "test" + i.ToString();
                    while (true)
                    {
                        if (!IsNameRepeat(new_name))
                        { break; }

                        i++;
                        new_name = "test" + i.ToString();
                    }
                    try
                    {
                        name = Helpers.GetFormulaPythonPath(new_name, true, false, new Period(PeridType.GA, ""));
                        parentModule.parentEditor.IndicatorKeys.Add(new_name);

                    }
                    catch (Exception ex)
                    {
                        BanTip("修改文件名失败！", Helpers.get_nearest_parent_with_type<WeldalioWindow>(this));
                        return;
                    }


                }

                // For a path ending in test3.py the displayed name is "test3"; FilePath keeps the
                // full path.
                string name_no_ex = System.IO.Path.GetFileNameWithoutExtension(name);
                FilePath = name;

                this.Height = 22;

                MainPanel.Width = 172;
                DockPanelExtension.SetBackgroundKey(MainPanel, "Brush.Transparent");

                blockName.Text = name_no_ex;

                // Children docked Right are placed from the right edge in the order added, so
                // delete is rightmost and edit sits just left of it.
                MainPanel.Children.Add(btn_dele);
                MainPanel.Children.Add(btn_edit);
                DockPanel.SetDock(btn_edit, Dock.Right);
                DockPanel.SetDock(btn_dele, Dock.Right);
                MainPanel.Children.Add(blockName);
                MainPanel.Children.Add(blockChangedName);

                btn_edit.Content = editimage;
                btn_dele.Content = deleimage;

                TextBlockExtension.SetForegroundKey(blockName, "Brush.Text");

                // Toggles edit mode. Turning it off only runs the key bookkeeping in the isEdit
                // setter; the file on disk is renamed only by set_name.
                btn_edit.PreviewMouseLeftButtonDown += (sender, e) => { isEdit = !isEdit; };

                // Deletes the file if it exists, then updates the keys: a name not in
                // IndicatorKeys goes to RemoveIndicatorKeys, then it is removed from
                // IndicatorKeys. The list is then rebuilt from disk, which drops this item. A
                // failed delete shows a tip and leaves the keys and the list alone.
                btn_dele.PreviewMouseLeftButtonDown += (sender, e) =>
                {

                    if (System.IO.File.Exists(FilePath.ToString()))
                    {
                        try
                        {
                            System.IO.File.Delete(FilePath.ToString());

                        }
                        catch (Exception ex)
                        {
                            BanTip("删除失败！", Helpers.get_nearest_parent_with_type<WeldalioWindow>(this));
                            return;
                        }
                    }



                    string filename = System.IO.Path.GetFileNameWithoutExtension(FilePath);

                    if (!parentModule.parentEditor.IndicatorKeys.Contains(filename))
                    {
                        parentModule.parentEditor.RemoveIndicatorKeys.Add(filename);
                    }
                    parentModule.parentEditor.IndicatorKeys.Remove(filename);
                    // Uses this item's isUsers flag, so the list it belongs to is reloaded: the
                    // user list for true, the system list for false.
                    parentModule.ReloadItems(isUsers);


                };

                // Enter commits the rename through the same checks as losing focus.
                this.KeyDown += (sender, e) =>
                {
                    if (e.Key == System.Windows.Input.Key.Return)
                    {
                        set_name();

                    }
                };

                // Each time the rename box appears it is refilled with the current name and
                // scrolled to the end.
                blockChangedName.IsVisibleChanged += (sender, e) =>
                {
                    if ((bool)e.NewValue)
                    {
                        blockChangedName.Text = string.Empty;
                        blockChangedName.AppendText(this.name);
                        blockChangedName.ScrollToEnd();
                    }
                };

                // Only commits while the item is visible, so items already collapsed by
                // IsRemoveBlockTip are not renamed.
                blockChangedName.LostFocus += (sender, e) =>
                {
                    if (this.IsVisible)
                    {
                        set_name();
                    }
                };


                // Hover shows or hides the buttons; the isHover setter ignores it while editing.
                MainPanel.MouseEnter += (sender, e) => { isHover = true; };
                MainPanel.MouseLeave += (sender, e) => { isHover = false; };


                this.Content = MainPanel;

            }

            /// <summary>
            /// Asks for confirmation before removing. Only a true dialog result counts. It then
            /// sets the three flags and collapses both the item and its ListBoxItem. No file is
            /// touched here, and collapsed items are no longer counted by IsNameRepeat.
            /// </summary>
            public void IsRemoveBlockTip(WeldalioWindow parentWindow)
            {
                NotifyBox notifyBox = new NotifyBox();
                notifyBox.Mode = NotifyType.MB_OKCANCEL;

                notifyBox.MessageContent.Padding = new Thickness(0);
                notifyBox.MessageContent.Inlines.Add("是否删除\"");
                // The name sits in its own TextBlock with MaxWidth 160 so that a long name cannot
                // widen the message.
                notifyBox.MessageContent.Inlines.Add(new TextBlock() { Text = this.name, MaxWidth = 160 });
                notifyBox.MessageContent.Inlines.Add("\"及板块中的股票?");

                notifyBox.MessageContent.TextWrapping = TextWrapping.Wrap;
                notifyBox.MessageTitle.Visibility = Visibility.Collapsed;
                ContentControlExtension.SetContentKey(notifyBox.LeftButton, "Common.DialogDelete"); //删除
                ContentControlExtension.SetContentKey(notifyBox.RightButton, "Common.DialogCancel"); //取消 

                WeldalioIcon image = new WeldalioIcon("DrawingGroup.About");
                notifyBox.ImageLabel.Content = image;
                notifyBox.ImageLabel.Visibility = Visibility.Visible;

                image.Width = 30;

                notifyBox.ImageLabel.VerticalContentAlignment = VerticalAlignment.Center;
                notifyBox.ImageLabel.HorizontalContentAlignment = HorizontalAlignment.Left;
                // Cast straight to WeldalioWindow; the caption bar logo can be hidden only once
                // the window has loaded.
                WeldalioWindow module_window1 = (WeldalioWindow)notifyBox.MakeNotifyWindow(notifyBox, 310, 140, WindowStartupLocation.CenterOwner, Application.Current.MainWindow, "确认");

                module_window1.Loaded += (sender3, e3) =>
                {
                    module_window1.CaptionBar.logo_image_box.Visibility = Visibility.Collapsed;
                };

                module_window1.Owner = parentWindow;
                module_window1.ShowInTaskbar = false;
                bool? ret = module_window1.ShowDialog();
                // False and null both count as cancel and leave the item unchanged.
                if (ret == true)
                {
                    isChanged = true;
                    isRemove = true;
                    isWatchChanged = true;

                    var parent = Helpers.get_nearest_parent_with_type<ListBoxItem>(this);

                    if (parent != null)
                    {
                        parent.Visibility = Visibility.Collapsed;
                    }

                    this.Visibility = Visibility.Collapsed;
                }
            }

            /// <summary>
            /// 报错提示
            /// </summary>
            /// <param name="tips">提示信息</param>
            /// <param name="parentWindow"></param>
            public void BanTip(string tips, WeldalioWindow parentWindow)
            {
                // Same modal notice as FuncEditor.BanTip, a copy kept on the item so it can be
                // called here.
                NotifyBox notifyBox = new NotifyBox();
                notifyBox.Mode = NotifyType.MB_OKCANCEL;
                notifyBox.MessageContent.Text = tips;
                notifyBox.MessageContent.TextWrapping = TextWrapping.Wrap;
                notifyBox.MessageTitle.Visibility = Visibility.Collapsed;
                ContentControlExtension.SetContentKey(notifyBox.RightButton, "Common.DialogCancel"); //取消 

                WeldalioIcon image = new WeldalioIcon("DrawingGroup.About");
                notifyBox.ImageLabel.Content = image;
                notifyBox.ImageLabel.Visibility = Visibility.Visible;

                image.Width = 30;
                image.Height = 30;
                notifyBox.ImageLabel.VerticalContentAlignment = VerticalAlignment.Center;
                notifyBox.ImageLabel.HorizontalContentAlignment = HorizontalAlignment.Left;

                Window window = notifyBox.MakeNotifyWindow(notifyBox, 310, 140, WindowStartupLocation.CenterOwner, Application.Current.MainWindow, "提示");
                window.Owner = parentWindow;
                window.ShowInTaskbar = false;
                window.ShowDialog();
            }

            /// <summary>
            /// True while the rename box is shown. Entering edit mode puts the current name in the
            /// edit button's tooltip; leaving reads it back to see what changed. If the text is
            /// unchanged, no key is touched.
            /// </summary>
            public bool isEdit
            {
                get { return blockChangedName.Visibility == Visibility.Visible; }
                set
                {
                    // Editing disabled means setting either value does nothing at all.
                    if (EnableEdit == false)
                    {
                        return;
                    }

                    if (value)
                    {
                        btn_edit.Content = saveimage;
                        btn_edit.ToolTip = blockName.Text;

                        blockName.Visibility = Visibility.Collapsed;
                        blockChangedName.Visibility = Visibility.Visible;

                        blockChangedName.Focus();//键盘焦点
                    }
                    else
                    {
                        // Leaving edit mode when not editing does nothing, so the second isEdit =
                        // false in set_name cannot run the key update twice.
                        if (!isEdit) return;
                        string oldname = btn_edit.ToolTip.ToString();
                        btn_edit.ToolTip = EditString;
                        btn_edit.Content = editimage;
                        blockName.Visibility = Visibility.Visible;
                        blockChangedName.Visibility = Visibility.Collapsed;
                        if (oldname == blockChangedName.Text) return;

                        // Example: renaming "test1", added this session and so in IndicatorKeys,
                        // to "abc" just swaps the keys. Renaming "ma", which is not in
                        // IndicatorKeys, also puts "ma" in RemoveIndicatorKeys.
                        if (!parentModule.parentEditor.IndicatorKeys.Contains(oldname))
                        {
                            parentModule.parentEditor.RemoveIndicatorKeys.Add(oldname);
                        }
                        parentModule.parentEditor.IndicatorKeys.Remove(oldname);

                        parentModule.parentEditor.IndicatorKeys.Add(blockChangedName.Text);
                    }

                }
            }

            /// <summary>
            /// Write-only: shows both buttons on hover and hides them otherwise, but never while
            /// editing or when editing is disabled.
            /// </summary>
            public bool isHover
            {
                set
                {
                    if (this.isEdit || EnableEdit == false) return;
                    if (value)
                    {
                        btn_edit.Visibility = Visibility.Visible;
                        btn_dele.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        btn_edit.Visibility = Visibility.Hidden;
                        btn_dele.Visibility = Visibility.Hidden;
                    }
                }
            }


            /// <summary>
            /// Commits the rename box. Empty text first gets a generated name: "New1", then
            /// "test2", "test3", … until one is unused. Then it checks length, characters and
            /// duplicates. Each failure shows a tip, clears the box and stays in edit mode, so the
            /// next commit falls back to a generated name.
            /// </summary>
            public void set_name()
            {
                if (string.IsNullOrEmpty(blockChangedName.Text))
                {
                    int i = 1;
                    blockChangedName.Text = "New" + i.ToString();
                    while (true)
                    {
                        if (!IsNameRepeat(blockChangedName.Text))
                        { break; }

                        i++;
                        blockChangedName.Text = "test" + i.ToString();
                    }
                    // Leaves edit mode with the generated name already in the box, so the key
                    // change is recorded for it.
                    isEdit = false;
                }

                if (blockChangedName.Text != this.name)
                {
                    // Names longer than 8 characters are rejected; exactly 8 passes.
                    if (blockChangedName.Text.Length > 8)
                    {
                        BanTip("名称必须在8个字符以内", Helpers.get_nearest_parent_with_type<WeldalioWindow>(this));
                        blockChangedName.Text = string.Empty;
                        return;
                    }

                    // Rejects any of \ / : * < > | in the name.
                    if (Regex.IsMatch(blockChangedName.Text, @"[\\/:*<>|]"))
                    {

                        BanTip("不能包含特殊字符", Helpers.get_nearest_parent_with_type<WeldalioWindow>(this));
                        blockChangedName.Text = string.Empty;
                        return;
                    }


                    if (IsNameRepeat(blockChangedName.Text))
                    {

                        BanTip("名称重复", Helpers.get_nearest_parent_with_type<WeldalioWindow>(this));
                        blockChangedName.Text = string.Empty;
                        return;
                    }

                    // Edit mode ends, and the key change is recorded, before the file is touched.
                    // The displayed name changes only after the file step succeeds.
                    isEdit = false;

                    // No path yet: creates an empty file at the helper's path for the new name and
                    // adopts it.
                    if (string.IsNullOrEmpty(FilePath.ToString()))
                    {
                        try
                        {
                            string p = Helpers.GetFormulaPythonPath(blockChangedName.Text, true, false, new Period(PeridType.GA, ""));
                            File.Create(p).Dispose();
                            FilePath = p;
                        }
                        catch (Exception ex)
                        {
                            BanTip("修改文件名失败！", Helpers.get_nearest_parent_with_type<WeldalioWindow>(this));
                            return;
                        }

                    }
                    else if (File.Exists(FilePath.ToString()))
                    {
                        // The file is moved within its folder, keeping a .py extension. For
                        // example, dir\ma.py renamed to "abc" becomes dir\abc.py. File.Move throws
                        // if the target already exists, and that shows the failure tip.
                        string p = System.IO.Path.GetDirectoryName(FilePath.ToString()) + "\\" + blockChangedName.Text + ".py";

                        try
                        {
                            System.IO.File.Move(FilePath.ToString(), p);
                            FilePath = p;

                        }
                        catch (Exception ex)
                        {
                            BanTip("修改文件名失败！", Helpers.get_nearest_parent_with_type<WeldalioWindow>(this));
                            return;
                        }
                    }
                    else
                    {
                        BanTip("修改文件名失败！", Helpers.get_nearest_parent_with_type<WeldalioWindow>(this));
                        return;
                    }

                    isChanged = true;
                    name = blockChangedName.Text;
                }
            }

            /// <summary>
            /// Compares lower-cased names. In its own list it skips itself and items that are not
            /// Visible; in the other list it checks every Visible item. Without a parent list, no
            /// name counts as repeated.
            /// </summary>
            private bool IsNameRepeat(string name)
            {
                name = name.ToLower();
                if (parentModule == null)
                {
                    return false;
                }
                foreach (PythonNameModuleItem item in parentModule.Items)
                {
                    if (item != this && item.Visibility == Visibility.Visible && item.name.ToLower() == name)
                    {
                        return true;
                    }
                }

                if (parentModule.GroupOtherModule != null)
                {
                    foreach (PythonNameModuleItem item in parentModule.GroupOtherModule.Items)
                    {
                        if (item.Visibility == Visibility.Visible && item.name.ToLower() == name)
                        {
                            return true;
                        }
                    }
                }


                return false;
            }

            /// <summary>
            /// The displayed name. A tooltip is set only for names longer than 4 characters, since
            /// longer names may be cut off with an ellipsis.
            /// </summary>
            public string name
            {
                get { return blockName.Text; }
                set
                {
                    blockName.Text = value;
                    if (value.Length > 4)
                    {
                        blockName.ToolTip = value;
                    }
                    else
                    {
                        blockName.ToolTip = null;
                    }
                }
            }
        }


        /// <summary>
        /// Python指标模块列表
        /// </summary>
        public class PythonLeftModule : UserControl
        {
            /// <summary>
            /// Sibling list: selecting here clears its selection, and name checks look at its items
            /// too.
            /// </summary>
            public PythonLeftModule GroupOtherModule;          //组合模块另外一个模块
            public FuncEditor parentEditor;

            /// <summary>
            /// Parallel to list_box.Items: each ListBoxItem holds the matching entry as its
            /// Content, and both are cleared and filled together.
            /// </summary>
            public List<PythonNameModuleItem> Items = new List<PythonNameModuleItem>();

            /// <summary>
            /// Set while this list's selection is being cleared by the sibling, so this handler
            /// returns early instead of clearing the sibling back.
            /// </summary>
            public bool ischanging = false;

            public ListBox list_box = new ListBox();

            /// <summary>
            /// Loads the items first, then wraps the ListBox in a border that becomes the content.
            /// </summary>
            public PythonLeftModule(bool IsUsers, FuncEditor funcEditor)
            {
                parentEditor = funcEditor;
                this.ReloadItems(IsUsers);

                // The inactive selection uses the active color, so the selected script stays
                // highlighted when the list loses focus.
                list_box.Resources["ListBoxItem.SelectedInactive.Background"] = Theme.ResourceBrush("ListBoxItem.SelectedActive.Background");


                Border border = new Border() { BorderThickness = new Thickness(1, 1, 1, 0) };
                border.Child = list_box;
                BorderExtension.SetBorderBrushKey(border, "Brush.Mask");
                ListBoxExtension.SetBackgroundKey(list_box, "Brush.Window");

                this.Content = border;


                // On a real selection it clears the sibling's selection, then loads the selected
                // file into the shared editor.
                list_box.SelectionChanged += (sender, e) =>
                {
                    if (ischanging == true)
                    {
                        return;
                    }
                    if (GroupOtherModule != null)
                    {
                        GroupOtherModule.ischanging = true;
                        GroupOtherModule.list_box.SelectedItem = null;
                        GroupOtherModule.ischanging = false;
                    }

                    if (list_box.SelectedItem == null)
                        return;

                    // Relies on every entry being a ListBoxItem whose Content is a
                    // PythonNameModuleItem, as AddItem and ReloadItems build them.
                    var file_path = ((list_box.SelectedItem as ListBoxItem).Content as PythonNameModuleItem).FilePath;

                    if (string.IsNullOrEmpty(file_path))
                        return;

                    try
                    {
                        // Creates the folder if needed, and OpenOrCreate creates an empty file if
                        // none exists, so a new item's file appears on disk when it is first
                        // selected. The text is read with Encoding.Default.
                        var floder = Path.GetDirectoryName(file_path);
                        if (!Directory.Exists(floder))
                        {
                            Directory.CreateDirectory(floder);
                        }
                        using (System.IO.FileStream fs = new System.IO.FileStream(file_path, System.IO.FileMode.OpenOrCreate))
                        {
                            using (System.IO.StreamReader sr = new System.IO.StreamReader(fs, Encoding.Default))
                            {
                                string codesfile = sr.ReadToEnd();
                                parentEditor.edi.Text = codesfile;
                            }
                        }
                    }
                    catch
                    {
                        // Any read failure leaves the editor empty rather than showing the
                        // previous file.
                        this.parentEditor.edi.Text = "";
                    }
                };
            }

            /// <summary>
            /// Adds a new item with a generated name to the end of this list and selects it. Its
            /// file is created and loaded by the selection handler, and the editor gets focus once
            /// the item has loaded.
            /// </summary>
            public void AddItem()
            {
                PythonNameModuleItem item = CreateSubItem("", true);
                var li = new ListBoxItem()
                {
                    Content = item,
                    BorderThickness = new Thickness(0, 0, 0, 1)
                };
                ContentControlExtension.SetBorderBrushKey(li, "Brush.Mask");
                ListBoxItemExtension.SetBackgroundKey(li, "Brush.Window");
                list_box.Items.Add(li);
                Items.Add(item);
                // Clearing first makes selecting li a selection change, so the sibling list is
                // cleared and the file loaded.
                list_box.SelectedItem = null;
                list_box.SelectedItem = li;
                item.Loaded += (sender, e) =>
                {
                    parentEditor.edi.Focus();
                };
            }

            /// <summary>
            /// Rebuilds both collections from the files the helper returns; each path becomes an
            /// item. Any selection is lost.
            /// </summary>
            public void ReloadItems(bool IsUsers)
            {
                list_box.Items.Clear();
                Items.Clear();

                var PythonFiles = Helpers.GetFormulaPythonPathFiles(IsUsers, true, true);
                foreach (var file in PythonFiles)
                {
                    PythonNameModuleItem item = CreateSubItem(file, IsUsers);
                    var li = new ListBoxItem()
                    {
                        Content = item,
                        BorderThickness = new Thickness(0, 0, 0, 1)
                    };
                    ContentControlExtension.SetBorderBrushKey(li, "Brush.Mask");
                    ListBoxItemExtension.SetBackgroundKey(li, "Brush.Window");
                    list_box.Items.Add(li);
                    Items.Add(item);
                }

            }


            /// <summary>
            /// Every item is created with its isWatch argument set to true.
            /// </summary>
            private PythonNameModuleItem CreateSubItem(string name, bool isUsers)
            {
                PythonNameModuleItem item = new PythonNameModuleItem(name, true, isUsers, this);
                return item;
            }

            /// <summary>
            /// 获取第一个item对象
            /// </summary>
            /// <returns></returns>
            public PythonNameModuleItem GetFirstItem()
            {
                foreach (PythonNameModuleItem item in this.Items)
                {
                    return item;
                }
                return null;
            }

        }




        /// <summary>
        /// Saves to the selected item's file, preferring the user list; since each list clears the
        /// other's selection, usually only one has a selection. It returns silently if nothing is
        /// selected, the path is empty or the file is missing, so it never creates a file.
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var tmodule_item = LeftModule.list_box.SelectedItem as ListBoxItem;
                if (tmodule_item == null)
                {
                    tmodule_item = LeftSystemModule.list_box.SelectedItem as ListBoxItem;
                }

                if (tmodule_item == null)
                    return;

                var file_path = (tmodule_item.Content as PythonNameModuleItem).FilePath;


                if (string.IsNullOrEmpty(file_path) || !File.Exists(file_path))
                    return;

                // FileMode.Create truncates the file, so the whole file is replaced with the
                // editor text, written as UTF-8.
                using (FileStream fileStream = new FileStream(file_path, FileMode.Create))
                {

                    using (StreamWriter sw = new StreamWriter(fileStream, Encoding.UTF8))
                    {
                        //开始写入
                        sw.Write(edi.Text);

                        BanTip("保存成功！", Helpers.get_nearest_parent_with_type<WeldalioWindow>(this));
                    }
                }
            }
            catch
            {
                // Any exception, whether opening, writing or from the tip itself, shows the
                // failure tip instead.
                BanTip("异常！保存失败。", Helpers.get_nearest_parent_with_type<WeldalioWindow>(this));
            }
        }
    }
}
