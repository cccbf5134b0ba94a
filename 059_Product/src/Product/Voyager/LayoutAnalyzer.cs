/*
 * Reads the live WPF visual tree of the application's main window and turns navigation controls
 * and buttons into lists or small trees of WeldalioFeature records, each with a display name, a
 * parent label and a center point in main-window coordinates. Each public builder first calls
 * UpdateLayout on the main window so sizes and positions are current, and the navigation builders
 * time themselves with a Stopwatch that is logged in a finally block.
 * BuildClientChildrenFeaturesByCurPage combines the top page tags, the left sidebar buttons and
 * the buttons under the widget containers. It attaches those buttons to the page node that
 * PageNameToTitleTag picks for the current path, naming each one through GetButtonText.
 * GetDataComponentWidgets gathers data-capable widgets from the window and the floating dock
 * center and appends their visible title to ComponentName. ToCamelCaseJson turns a feature list
 * into indented camelCase JSON.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using Weldalio.Context.Interface.MCP;
using Weldalio.LayoutManager;
using Weldalio.NanoApps.LegacyPages;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.StockWarn;
using Weldalio.Sdk.Util;
using Weldalio.UI.Controls;
using Weldalio.UI.Controls.Windows;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System.Diagnostics;
using Weldalio.Context.Misc;
namespace Product.Voyager
{
    /// <summary>
    /// Holds no state of its own; everything is read from Application.Current.MainWindow at call
    /// time, so callers must be on the thread that owns that window.
    /// </summary>
    public static class LayoutAnalyzer
    {
        /// <summary>
        /// Parent label given to every top-level feature built here: page tags, second-level tabs
        /// and sidebar buttons. Nested button features instead carry their page node's Name as
        /// Parent.
        /// </summary>
        private const string ParentClient = "client";
        
        /// <summary>
        /// Builds one feature per PageTag found anywhere under the main window, in visual-tree
        /// order, and copies each tag's checked state. Returns an empty list when there is no main
        /// window.
        /// </summary>
        public static List<WeldalioFeature> GetFirstNavigateInfo()
        {
            LoggerAi.Step("正在获取当前一级导航结构");
            // Because the stopwatch is stopped and logged in the finally block, the timing line is
            // written on early returns and on exceptions too.
            Stopwatch _sw = Stopwatch.StartNew();
            var features = new List<WeldalioFeature>();
            try
            {
                var mainWindow = Application.Current?.MainWindow;
                if (mainWindow == null) return features;
                
                // Forces any pending measure and arrange pass so that ActualWidth, ActualHeight
                // and PointToScreen, used by GetScreenCenter, reflect the current layout.
                mainWindow.UpdateLayout();
                foreach (var PageTag in VirtualTreeHelpers.FindVisualChildren<PageTag>(mainWindow))
                {
                    var point = GetScreenCenter(PageTag);
                    // The element name is turned into the dotted key form. For example, a tag
                    // named TitleTag_Transaction becomes "TitleTag.Transaction", the same shape as
                    // the values in PageNameToTitleTag.
                    var tag = (PageTag.Name ?? string.Empty).Replace("_", ".");
                    // The switch below gives two tags fixed Chinese labels. Every other tag uses
                    // its Content text, and this dotted copy is the fallback when Content is null.
                    var tempTag = tag;
                    // 获取顶部菜单一级导航
                    string ButtonText = tag switch
                    {          
                        "TitleTag.Transaction" => "交易",
                        "TitleTag.ExPand" => "扩展",
                        _ => PageTag.Content?.ToString() ?? tempTag
                    };
                    // Coordinates are rounded to one decimal, so a center at 123.456 is stored as
                    // 123.5. Children starts empty because only the page builder fills it.
                    features.Add(new WeldalioFeature
                    {
                        Name = ButtonText,
                        Parent = ParentClient,
                        X = Math.Round(point.X, 1),
                        Y = Math.Round(point.Y, 1),
                        Children = new List<WeldalioFeature>(),
                        Tag = tag,
                        IsChecked = PageTag.IsChecked.Value
                    });
                }
            }
            finally
            {
                // Runs whether the loop finished, returned early or threw.
                _sw.Stop();
                LoggerAi.Info($"[耗时] GetFirstNavigateInfo: {_sw.ElapsedMilliseconds} ms");
            }
            return features;
        }
        /// <summary>
        /// 获取二级导航栏 tab_item 按钮信息
        /// </summary>
        public static List<WeldalioFeature> GetSecondNavigateInfo()
        {
            // Handles two possible layouts. It prefers a SecondNaviWidgetContainer with TabItem
            // tabs and falls back to a SetableDragControl with SaveableDragTabItem tabs. If
            // neither is present it logs and returns an empty list.
            LoggerAi.Step("正在获取当前二级导航结构");
            Stopwatch _sw = Stopwatch.StartNew();
            var features = new List<WeldalioFeature>();
            try
            {
                var mainWindow = Application.Current?.MainWindow;
                if (mainWindow == null) return features;

                // Refreshes layout before looking up containers and measuring tab centers.
                mainWindow.UpdateLayout();
                // Only the first matching container in traversal order is used; any further
                // instances are ignored.
                var secondNaviWidgetsContainer = FindVisualChildren<SecondNaviWidgetContainer>(mainWindow).FirstOrDefault();
                if (secondNaviWidgetsContainer == null)
                {
                    // Fallback path, reached only when no SecondNaviWidgetContainer exists in the
                    // window.
                    var _SetableDrag = FindVisualChildren<SetableDragControl>(mainWindow).FirstOrDefault();
                    if (_SetableDrag == null)
                    {
                        LoggerAi.Info("未找到 SecondNaviWidgetContainer，跳过二级导航提取");
                        return features;
                    }
                    var allSecondButtons_internalPage = VirtualTreeHelpers.FindVisualChildren<SaveableDragTabItem>(_SetableDrag);
                    if (allSecondButtons_internalPage == null)
                    {
                        LoggerAi.Info("未找到 SaveableDragTabItem 容器，跳过二级导航提取");
                        return features;
                    }
                    foreach (var button in allSecondButtons_internalPage)
                    {
                        // IsVisible is false when the tab or any ancestor is hidden or collapsed,
                        // so tabs the user cannot see are left out.
                        if (!button.IsVisible)
                            continue;
                        var point = GetScreenCenter(button);
                        // The header text serves as both Name and Tag, and becomes an empty string
                        // when the header is null.
                        var tag = button.Header?.ToString() ?? string.Empty;
                        features.Add(new WeldalioFeature
                        {
                            Name = tag,
                            Parent = ParentClient,
                            X = Math.Round(point.X, 1),
                            Y = Math.Round(point.Y, 1),
                            Children = new List<WeldalioFeature>(),
                            Tag = tag,
                            IsChecked = button.IsSelected
                        });
                    }
                    // Returning here skips the TabItem path below; the finally block still logs
                    // the elapsed time.
                    return features;
                }
                // Every TabItem under the container is considered, including ones nested in deeper
                // content, subject to the visibility check below.
                var allSecondButtons = VirtualTreeHelpers.FindVisualChildren<TabItem>(secondNaviWidgetsContainer);
                if (allSecondButtons == null)
                {
                    LoggerAi.Info("未找到 TabItem 容器，跳过二级导航提取");
                    return features;
                }
                foreach (var button in allSecondButtons)
                {
                    if (!button.IsVisible)
                        continue;
                    var point = GetScreenCenter(button);
                    var tag = button.Header?.ToString() ?? string.Empty;

                    features.Add(new WeldalioFeature
                    {
                        Name = tag,
                        Parent = ParentClient,
                        X = Math.Round(point.X, 1),
                        Y = Math.Round(point.Y, 1),
                        Children = new List<WeldalioFeature>(),
                        Tag = tag,
                        IsChecked = button.IsSelected
                    });
                }
            }
            finally
            {
                // Logs the elapsed time for both the fallback path and the main path.
                _sw.Stop();
                LoggerAi.Info($"[耗时] GetSecondNavigateInfo: {_sw.ElapsedMilliseconds} ms");
            }
            return features;
        }
        /// <summary>
        /// 获取支持可获取数据的组件
        /// </summary>
        public static List<IMcpGetDataInterface> GetDataComponentWidgets()
        {
            // Unlike the navigation builders, this method is not timed or wrapped in try/finally.
            // Widgets from the main window's tree are processed first, then those held by the
            // floating dock center. The output list does not remove duplicates, so an instance
            // returned by both sources is added twice.
            LoggerAi.Step("获取支持可获取数据的组件");
            var ListdataWidgets = new List<IMcpGetDataInterface>();

            var mainWindow = Application.Current?.MainWindow;
            if (mainWindow == null) return ListdataWidgets;

            // Brings the visual tree up to date so the title bars searched in ProcessWidgets are
            // present.
            mainWindow.UpdateLayout();
            
            var dataWidgets = VirtualTreeHelpers.FindVisualChildren<IMcpGetDataInterface>(mainWindow);
            ProcessWidgets(dataWidgets, ListdataWidgets);

            // When no floating dock center is registered, only the widgets found in the main
            // window are returned.
            var floatingDockCenter = LayoutCenterFactory.Instance.GetSingletonCenter<IFloatingDockCenter>();
            if (floatingDockCenter != null)
            {
                // OfType keeps only the dock contents that implement the data interface; other
                // contents are dropped.
                var floatingWidgets = floatingDockCenter.GetContents().OfType<IMcpGetDataInterface>();
                ProcessWidgets(floatingWidgets, ListdataWidgets);
            }
            return ListdataWidgets;
        }
        /// <summary>
        /// Skips widgets whose IsCanVisble is false and adds every other widget to output, whether
        /// or not a title is found. For FrameworkElement widgets it appends a title to
        /// ComponentName, changing the widget itself. It looks first for a TitleTextComponent with
        /// TextBlock content, and only when none exists does it look for a PluginTitleBar label.
        /// </summary>
        private static void ProcessWidgets(IEnumerable<IMcpGetDataInterface> widgets, List<IMcpGetDataInterface> output)
        {
            foreach (var widget in widgets)
            {
                if (!widget.IsCanVisble)
                    continue;
                // Widgets that are not FrameworkElements cannot be searched for a title bar and
                // are added unchanged.
                var xx = widget as FrameworkElement;
                if (xx != null)
                {
                    var titleComponent = FindChildByType(xx, typeof(PrefabComponent.UI.TitleBar.TitleTextComponent)) as PrefabComponent.UI.TitleBar.TitleTextComponent;
                    if (titleComponent != null)
                    {
                        var titleText = (titleComponent.Content as TextBlock)?.Text;
                        if (!string.IsNullOrEmpty(titleText))
                        {
                            var name = widget.ComponentName;
                            // Any earlier "| " suffix is cut off so that repeated calls replace
                            // the title instead of stacking it. For example, "Quote| Old" with
                            // title "New" becomes "Quote| New", not "Quote| Old| New".
                            int sepIdx = name.IndexOf("| ");
                            if (sepIdx >= 0) name = name.Substring(0, sepIdx);
                            widget.ComponentName = name + "| " + titleText;
                        }
                    }
                    else
                    {
                        // Reached only when no TitleTextComponent exists anywhere under the
                        // widget.
                        var pluginTitleBar = FindChildByType(xx, typeof(Weldalio.Plugins.PluginTitleBar)) as Weldalio.Plugins.PluginTitleBar;
                        if (pluginTitleBar != null)
                        {
                            var titleLabelText = pluginTitleBar.TitleLabel?.Content?.ToString();
                            if (!string.IsNullOrEmpty(titleLabelText))
                            {
                                var name = widget.ComponentName;
                                int sepIdx = name.IndexOf("| ");
                                if (sepIdx >= 0) name = name.Substring(0, sepIdx);
                                widget.ComponentName = name + "| " + titleLabelText;
                            }
                        }
                    }
                }
                // Added even when no title text was found, keeping its existing ComponentName.
                output.Add(widget);
            }
        }
        /// <summary>
        /// Depth-first pre-order search that returns the first descendant whose type is targetType
        /// or derives from it. The parent itself is never tested. A child's whole subtree is
        /// searched before the next sibling, so a deep match under an earlier child wins over a
        /// shallow match in a later one. Returns null when nothing matches or parent is null.
        /// </summary>
        public static DependencyObject? FindChildByType(DependencyObject? parent, Type targetType)
        {
            if (parent == null) return null;
            int childCount = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < childCount; i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                if (child != null)
                {
                    if (targetType.IsAssignableFrom(child.GetType()))
                        return child;
                    var result = FindChildByType(child, targetType);
                    if (result != null)
                        return result;
                }
            }
            return null;
        }
        /// <summary>
        /// 获取当前路径对应的 main_tab 中的按钮，并挂载到 ParentPage 节点的 Children 下
        /// </summary>
        public static List<WeldalioFeature> BuildClientChildrenFeaturesByCurPage()
        {
            // Produces the top-level page tags and the left sidebar buttons, then attaches every
            // visible, named button in the widget containers to the page node for the current
            // path. Exits early with only the top-level entries when the path is unmapped, no
            // container exists, no button qualifies or no page node carries the mapped tag.
            LoggerAi.Step("正在获取当前页面结构");
            Stopwatch _sw = Stopwatch.StartNew();
            var features = new List<WeldalioFeature>();
            try
            {
                var mainWindow = Application.Current?.MainWindow;
                if (mainWindow == null) return features;

                mainWindow.UpdateLayout();
                // Same page-tag extraction as GetFirstNavigateInfo, except that IsChecked is not
                // set here.
                foreach (var PageTag in VirtualTreeHelpers.FindVisualChildren<PageTag>(mainWindow))
                {
                    var point = GetScreenCenter(PageTag);
                    var tag = (PageTag.Name ?? string.Empty).Replace("_", ".");
                    var tempTag = tag;
                    // 获取顶部菜单一级导航
                    string ButtonText = tag switch
                    {          
                        "TitleTag.Transaction" => "交易",
                        "TitleTag.ExPand" => "扩展",
                        _ => PageTag.Content?.ToString() ?? tempTag
                    };
                    features.Add(new WeldalioFeature
                    {
                        Name = ButtonText,
                        Parent = ParentClient,
                        X = Math.Round(point.X, 1),
                        Y = Math.Round(point.Y, 1),
                        Children = new List<WeldalioFeature>(),
                        Tag = tag,
                    });
                }
                // Only the first LeftSideBarWidget is read. Only its ThreeStatesButtons whose
                // tooltip is a TextBlock become features, named with the "侧边栏_" prefix. No Tag is
                // set on them, so they can never match the page lookup below.
                var leftSide = FindVisualChildren<LeftSideBarWidget>(mainWindow).FirstOrDefault();
                if (leftSide != null)
                {
                    foreach (var button in FindVisualChildren<ThreeStatesButton>(leftSide))
                    {
                        var fe = button as FrameworkElement;
                        var tooltip = fe.ToolTip as TextBlock;
                        var point = GetScreenCenter(fe);
                        if (tooltip != null)
                        {
                            features.Add(new WeldalioFeature
                            {
                                Name = "侧边栏_" + tooltip.Text,
                                Parent = ParentClient,
                                X = Math.Round(point.X, 1),
                                Y = Math.Round(point.Y, 1),
                                Children = new List<WeldalioFeature>(),
                            });
                        }

                    }
                }
                // The current page path is translated to the dotted title-tag form. A path missing
                // from PageNameToTitleTag ends the method with only the top-level and sidebar
                // features.
                var curPath = BratenorData.GetCurPath();

                if (!PageNameToTitleTag.TryGetValue(curPath, out var currentTabPageKey))
                    return features;

                // Both WidgetContainer and DragTabControl elements are treated as button roots,
                // and the list is materialized so it can be counted and iterated.
                var widgetContainers = (from c in FindVisualChildren<WidgetContainer>(mainWindow) select (FrameworkElement)c)
                                       .Concat(from c in FindVisualChildren<DragTabControl>(mainWindow) select (FrameworkElement)c)
                                       .ToList();

                if (widgetContainers.Count == 0)
                {
                    LoggerAi.Info("未找到 main_tab 容器，跳过按钮提取");
                    return features;
                }

                // A set is used because, when one container lies inside another, the inner
                // container's buttons are found from both roots and must be kept only once.
                var allButtons = new HashSet<FrameworkElement>();
                foreach (var widgetContainer in widgetContainers)
                {
                    // Keeps only elements that are visible and have a non-zero laid-out size. It
                    // drops RepeatButtons, TransparentButtons and DataGridColumnHeaders. The walk
                    // also yields TabItems, ThreeStatesButtons and Labels, which pass the same
                    // filter.
                    var buttons = FindButtonVisualChildren<ButtonBase>(widgetContainer)
                        .Where(btn => btn.IsVisible &&
                                      btn.ActualWidth > 0 &&
                                      btn.ActualHeight > 0 &&
                                      !(btn is RepeatButton) &&
                                      !(btn is TransparentButton) &&
                                      !(btn is DataGridColumnHeader))
                        .ToList();

                    allButtons.UnionWith(buttons);
                }

                if (!allButtons.Any())
                {
                    LoggerAi.Info("main_tab 中无有效按钮");
                    return features;
                }

                // The node is matched by its dotted Tag. When no page tag carries the mapped key,
                // the collected buttons are discarded.
                var currentTabPageNode = features.FirstOrDefault(t => t.Tag == currentTabPageKey);
                if (currentTabPageNode != null)
                {
                    foreach (var button in allButtons)
                    {
                        var text = GetButtonText(button);
                        // Buttons for which GetButtonText finds nothing, including unrecognized
                        // types, are left out.
                        if (string.IsNullOrEmpty(text))
                            continue;

                        var center = GetScreenCenter(button);
                        // Parent is the page node's display Name, not its Tag, so it matches the
                        // name shown on the top-level node.
                        currentTabPageNode.Children.Add(new WeldalioFeature
                        {
                            Name = text,
                            X = Math.Round(center.X, 1),
                            Y = Math.Round(center.Y, 1),
                            Parent = currentTabPageNode.Name,
                            Children = new List<WeldalioFeature>()
                        });
                    }
                }
            }
            finally
            {
                // Logged on every exit path, including the early returns above.
                _sw.Stop();
                LoggerAi.Info($"[耗时] BuildClientChildrenFeaturesByCurPage: {_sw.ElapsedMilliseconds} ms");
            }
            return features;
        }
        /// <summary>
        /// 将特征树序列化为驼峰命名的 JSON 字符串
        /// </summary>
        public static string ToCamelCaseJson(List<WeldalioFeature> features)
        {
            // Property names are written in camelCase, output is indented, and properties holding
            // null are left out of the JSON instead of being written as null.
            JsonSerializerSettings settings = new JsonSerializerSettings
            {
                ContractResolver = new CamelCasePropertyNamesContractResolver(),
                Formatting = Formatting.Indented,
                NullValueHandling = NullValueHandling.Ignore
            };
            return JsonConvert.SerializeObject(features, settings);
        }
        /// <summary>
        /// 获取按钮上可见文本
        /// </summary>
        /// <param name="button">按钮</param>
        /// <returns>按钮上可见文本，如果无则返回空字符串</returns>
        public static string GetButtonText(UIElement button)
        {
            // Type checks run in order and the first match wins, so a control matching several
            // branches takes the earliest one. The final ButtonBase branch handles any remaining
            // button. Any exception is logged and turned into an empty string, so callers always
            // receive a non-null string.
            try
            {
                string result;
                if (button is AnimatableBell)
                {
                    result = "股票预警按钮";
                }
                else if (button is WeldalioSearchTextBox search)
                {
                    result = search.Text ?? string.Empty;
                }
                else if (button is WeldalioTag weldalioTag)
                {
                    // A Block in the tag's Tag property takes priority over the tag's Content.
                    if (weldalioTag.Tag is Weldalio.Core.Block block)
                    {
                        result = block.name;
                    }
                    else if (weldalioTag.Content is Split_Button sb)
                    {
                        // When the split button's title is null, the result is " 下拉按钮" with a
                        // leading space.
                        result = sb.title?.Text + " 下拉按钮";
                    }
                    else
                    {
                        result = weldalioTag.Content?.ToString() ?? string.Empty;
                    }
                }
                else if (button is WeldalioIconButton iconBtn)
                {
                    // Uses the tooltip's string form, which is the text only when the tooltip is a
                    // plain string.
                    result = iconBtn.ToolTip?.ToString() ?? string.Empty;
                }
                else if (button is DragTabItem dragItem)
                {
                    result = dragItem.Header?.ToString() ?? string.Empty;
                }
                else if (button is SaveableDragTabItem saveableDragTabItem)
                {
                    result = saveableDragTabItem.Header?.ToString() ?? string.Empty;
                }
                else if (button is TabItem tabItem)
                {
                    result = tabItem.Header?.ToString() ?? string.Empty;
                }
                else if (button is WeldalioTextToggleButton textToggle && textToggle.Content is TextBlock tb1)
                {
                    result = tb1.Text;
                }
                else if (button is ThreeStatesButton threeStates && threeStates.ToolTip is TextBlock tb2)
                {
                    result = tb2.Text;
                }
                else if (button is WeldalioBorderComboBox comboBox)
                {
                    // Lists every item numbered from 1, each followed by "|". For example, items A
                    // and B give "1:A|2:B|". An empty combo box gives "", which callers then skip.
                    string allItems = "";
                    int itemIndex = 1;
                    foreach (var item in comboBox.Items)
                    {
                        allItems += $"{itemIndex++}:{item}|";
                    }
                    result = allItems;
                }
                else if (button is ListBoxItem listBoxItem)
                {
                    // Content that is itself a visual is searched for visible TextBlock text. The
                    // content's string form is used only when that search comes back blank.
                    if (listBoxItem.Content is DependencyObject contentVisual)
                    {
                        string text = ExtractTextFromVisual(contentVisual);
                        if (!string.IsNullOrWhiteSpace(text))
                        {
                            result = text;
                        }
                        else
                        {
                            result = listBoxItem.Content?.ToString() ?? string.Empty;
                        }
                    }
                    else
                    {
                        result = listBoxItem.Content?.ToString() ?? string.Empty;
                    }
                }
                else if (button is SystemButton systemButton)
                {
                    if (systemButton.Content is Weldalio.UI.Controls.WeldalioIcon icon)
                    {
                        // The three standard window buttons get Chinese labels, and any other icon
                        // key is returned unchanged.
                        switch (icon.IconGeometryKey)
                        {
                            case "DrawingGroup.MinBtn":
                                result = "最小化";
                                break;
                            case "DrawingGroup.RestoreBtn":
                                result = "还原";
                                break;
                            case "DrawingGroup.CloseBtn":
                                result = "关闭";
                                break;
                            default:
                                result = icon.IconGeometryKey;
                                break;
                        }
                    }
                    else
                    {
                        result = string.Empty;
                    }
                }
                else if (button is PageTag pageTag)
                {
                    // A PageTag holding a WeldalioCustomComboBox reports the combo box's current
                    // text instead of the control's string form.
                    if (pageTag.Content is WeldalioCustomComboBox weldalioComboBox)
                    {
                        result = weldalioComboBox.Text;
                    }
                    else
                    {
                        result = pageTag.Content?.ToString() ?? string.Empty;
                    }
                }                
                else if (button is WeldalioTextButton textButton)
                {
                    if (textButton.Content is WeldalioIcon icon)
                    {
                        // Only the drop-down arrow icon is translated; any other icon key is
                        // returned as it is.
                        result = icon.IconGeometryKey == "Geometry.DropDownArrow" ? "下拉按钮" : icon.IconGeometryKey;
                    }
                    else
                    {
                        result = "文字按钮";
                    }
                }
                else if (button is ButtonBase baseButton)
                {
                    // Content is resolved in a fixed order: null gives empty, two known
                    // GalvoLinIcon keys get labels, other icons give their key, visual content
                    // gives its joined text, and anything else gives its string form.
                    var content = baseButton.Content;
                    if (content == null)
                    {
                        result = string.Empty;
                    }
                    else if (content is GalvoLinIcon drawingIcon)
                    {
                        switch (drawingIcon.IconGeometryKey)
                        {
                            case "System.Setting":
                                result = "系统设置按钮";
                                break;
                            case "DrawingGroup.NotificationCenterWithNormal":
                                result = "消息中心按钮";
                                break;
                            default:
                                result = drawingIcon.IconGeometryKey;
                                break;
                        }
                    }
                    else if (content is Weldalio.UI.Controls.WeldalioIcon icon)
                    {
                        result = icon.IconGeometryKey;
                    }
                    else if (content is DependencyObject contentVisual)
                    {
                        string text = ExtractTextFromVisual(contentVisual);
                        if (!string.IsNullOrWhiteSpace(text))
                        {
                            result = text;
                        }
                        else
                        {
                            result = content.ToString();
                        }
                    }
                    else
                    {
                        // Non-visual content, such as a plain string, is returned through its own
                        // ToString.
                        result = content.ToString();
                    }
                }
                else
                {
                    result = string.Empty;
                }
                return result;
            }
            catch (Exception ex)
            {
                // Only the message is logged, and the caller receives an empty string so the
                // button is skipped.
                LoggerAi.Error("GetButtonText 异常: " + ex.Message);
                return string.Empty;
            }
        }
        /// <summary>
        /// 从可视树中收集所有可见文本并以空格拼接
        /// </summary>
        private static string ExtractTextFromVisual(DependencyObject? obj)
        {
            // Returns "" for null. Otherwise it walks the tree depth-first and collects the
            // trimmed text of each visible TextBlock in visit order, joined with single spaces.
            // For example, TextBlocks "Buy" and " 100 " give "Buy 100".
            if (obj == null)
                return string.Empty;

            List<string> texts = new();

            void CollectText(DependencyObject? dObj)
            {
                if (dObj == null)
                    return;

                // Hidden TextBlocks and text that is blank after trimming are ignored.
                if (dObj is TextBlock tb && tb.IsVisible)
                {
                    string text = tb.Text?.Trim();
                    if (!string.IsNullOrEmpty(text))
                        texts.Add(text);
                }

                // 使用 VisualTreeHelper 遍历子节点
                if (dObj is System.Windows.Media.Visual visual)
                {
                    int childCount = System.Windows.Media.VisualTreeHelper.GetChildrenCount(visual);
                    for (int i = 0; i < childCount; i++)
                    {
                        var child = System.Windows.Media.VisualTreeHelper.GetChild(visual, i);
                        CollectText(child);
                    }
                }
            }

            //  确保控件已应用模板，否则内部 TextBlock 不在可视树中
            if (obj is FrameworkElement fe)
            {
                // Only the root's template is applied here; nested controls contribute text only
                // if their own templates are already in place.
                fe.ApplyTemplate();
            }

            CollectText(obj);
            return string.Join(" ", texts);
        }
        /// <summary>
        /// Converts the element's top-left corner to screen coordinates and adds half its actual
        /// size. It then maps the result back into main-window coordinates, so all reported points
        /// share the window as origin. For example, a screen top-left of (300,200) with a size of
        /// 80×24 gives a screen center of (340,212) before conversion. Returns (0,0) for a null
        /// element or no main window. PointToScreen throws when the element is not connected to a
        /// presentation source.
        /// </summary>
        public static Point GetScreenCenter(FrameworkElement button)
        {
            if (button == null || Application.Current?.MainWindow == null)
                return new Point(0, 0);

            Point topLeft = button.PointToScreen(new Point(0, 0));
            Point center = new Point(
                topLeft.X + button.ActualWidth / 2,
                topLeft.Y + button.ActualHeight / 2
            );
            return Application.Current.MainWindow.PointFromScreen(center);
        }

        /// <summary>
        /// Depth-first pre-order search for the first descendant of type T whose Name equals
        /// childName exactly. The parent itself is not tested, and null is returned when nothing
        /// matches.
        /// </summary>
        public static T? FindChild<T>(DependencyObject parent, string childName)
            where T : FrameworkElement
        {
            if (parent == null)
                return null;

            int childrenCount = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < childrenCount; i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                if (child is T typedChild && typedChild.Name == childName)
                    return typedChild;

                T? result = FindChild<T>(child, childName);
                if (result != null)
                    return result;
            }
            return null;
        }

        /// <summary>
        /// Maps page names to the dotted title-tag keys produced from PageTag names. The current
        /// path is looked up here with the default case-sensitive comparer to choose which page
        /// node receives the container buttons.
        /// </summary>
        public static readonly Dictionary<string, string> PageNameToTitleTag = 
                new Dictionary<string, string>
                {
                    // 中文顶部菜单对应关系
                    { PageNames.FavouritesPage, "TitleTag.SelfStock" },
                    { PageNames.QuotationPage, "TitleTag.StockDetail" },
                    { PageNames.ChineseMarketPage, "TitleTag.ShanghaiShenzhen" },
                    { PageNames.HkPage, "TitleTag.HKStock" },
                    { PageNames.UsaPage, "TitleTag.UsaStock" },
                    { PageNames.UkPage, "TitleTag.UKStock" },
                    { PageNames.GlobalMarketPage, "TitleTag.GlobalMarket" },
                    { PageNames.ExpandPage, "TitleTag.ExPand" },
                    { PageNames.IwencaiPage, "TitleTag.Iwencai" },
                    { PageNames.DiscoveryPage, "TitleTag.Discovery" },
                    { PageNames.InfoPage, "TitleTag.Infomation"}
                };
        /// <summary>
        /// Lazy depth-first pre-order iterator over all descendants assignable to T, excluding
        /// parent itself. Matches nested inside other matches are also yielded. The tree is walked
        /// only as the result is enumerated, and a null parent yields nothing.
        /// </summary>
        public static IEnumerable<T> FindVisualChildren<T>(DependencyObject parent)
            where T : DependencyObject
        {
            if (parent != null)
            {
                int childrenCount = VisualTreeHelper.GetChildrenCount(parent);
                for (int i = 0; i < childrenCount; i++)
                {
                    var child = VisualTreeHelper.GetChild(parent, i);

                    if (child is T result)
                        yield return result;

                    foreach (T recursiveResult in FindVisualChildren<T>(child))
                        yield return recursiveResult;
                }
            }
        }
        /// <summary>
        /// Lazily yields every descendant that is a ButtonBase, DragTabItem, TabItem,
        /// ThreeStatesButton or Label. The checks run in order, so each element is yielded at most
        /// once even if it fits several types.
        /// </summary>
        public static IEnumerable<FrameworkElement> FindButtonVisualChildren<T>(DependencyObject parent)
           where T : DependencyObject
        {
            if (parent == null)
                yield break;

            int childrenCount = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < childrenCount; i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);

                // An element matching an earlier check is never tested against the later ones.
                if (child is ButtonBase button)
                    yield return button;
                else if (child is DragTabItem dragItem)
                    yield return dragItem;
                else if (child is TabItem tabItem)
                    yield return tabItem;
                else if (child is ThreeStatesButton threeStatesButton)
                    yield return threeStatesButton;
                else if (child is Label label)
                    yield return label;

                // The walk continues into matched elements too, so buttons nested inside a tab
                // item or another button are also returned.
                foreach (var buttonChild in FindButtonVisualChildren<T>(child))
                    yield return buttonChild;
            }
        }
    }
}
