/*
 * Walks a WPF visual tree from a given root, groups the interactive controls it finds under the
 * logical containers that enclose them, and offers the result for inspection, JSON export,
 * on-screen highlighting and simulated clicks. BuildElementTree runs a depth-first scan into
 * InternalElementGroup nodes and then copies them into the serializable UiElementTree. FlattenTree
 * converts such a tree back and walks it into an indented DisplayItem list for a panel. The
 * UIElement references carried through both trees let a caller pass a chosen item to
 * HighlightElement, ClearHighlight or ExecuteElementAction. Everything reads live controls, so
 * calls belong on the UI thread after layout has run, because visibility and
 * ActualWidth/ActualHeight decide what is kept.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media;

namespace Product.Voyager
{
    /// <summary>
    /// UI自动化测试专用服务类
    /// 提供与UI树交互、操作元素的外部接口
    /// 完全独立于视图层，UI层只负责调用
    /// </summary>
    public static class UiTestService
    {
        /// <summary>
        /// 获取根节点的可点击元素树
        /// </summary>
        /// <param name="root">推荐传入 MainWindow 或某个 Widget 容器</param>
        public static UiElementTree BuildElementTree(DependencyObject root)
        {
            // The scan yields the internal group tree; the public copy made from it drops
            // ContainerElement, ComponentName, ComponentId, ContentId and IsRoot, since
            // UiElementTree has no place for them.
            var tree = BuildClickableElementTreeInternal(root);
            return ConvertToPublicTree(tree);
        }

        /// <summary>
        /// 将树结构扁平化为带层级缩进的列表，用于生成面板
        /// </summary>
        public static List<DisplayItem> FlattenTree(UiElementTree tree)
        {
            // Groups rebuilt from the public tree keep IsRoot false, so the top node (named "Root"
            // for a tree from BuildElementTree) is itself listed as a header at level 0, with its
            // direct elements at level 1.
            var internalTree = ConvertToInternalTree(tree);
            var items = FlattenElementTreeInternal(internalTree);
            // DisplayText is evaluated here, once per item, so indent and label become fixed
            // strings; GroupName is set only for header items because only they carry a Group.
            return items.Select(item => new DisplayItem
            {
                IsGroupHeader = item.IsGroupHeader,
                Level = item.Level,
                DisplayText = item.DisplayText,
                ElementInfo = item.ElementInfo != null ? new VisualElementInfo
                {
                    Index = item.ElementInfo.Index,
                    Element = item.ElementInfo.Element,
                    Content = item.ElementInfo.Content,
                    Type = item.ElementInfo.Type
                } : null,
                GroupName = item.Group?.GroupName
            }).ToList();
        }

        /// <summary>
        /// 将整个UI测试树序列化为格式化的 JSON 字符串
        /// </summary>
        /// <param name="tree">公开的 UI 树（通常由 BuildElementTree 返回）</param>
        /// <returns>带缩进和换行的 JSON 字符串，编码为 UTF-8</returns>
        public static string SerializeTreeToJson(UiElementTree tree)
        {
            // 配置序列化选项
            var options = new JsonSerializerOptions
            {
                WriteIndented = true,                          // 格式化输出（便于阅读）
                Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping, // 防止中文被转义
                DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull, // 忽略 null 值
            };

            // Element is marked JsonIgnore and null lists are skipped, so a group with no elements
            // and no sub-containers serializes as just its Name.
            return JsonSerializer.Serialize(tree, options);
        }

        /// <summary>
        /// 高亮指定的元素（显示红色虚线边框）
        /// </summary>
        /// <param name="element">目标 UI 元素</param>
        /// <returns>返回高亮对象（用于清除和坐标计算）</returns>
        public static object HighlightElement(UIElement element)
        {
            // Returns null both for a null element and when no adorner layer exists above it;
            // ClearHighlight accepts that null and does nothing.
            if (element == null) return null;

            var adornerLayer = AdornerLayer.GetAdornerLayer(element);
            if (adornerLayer == null) return null;

            // 创建简单的高亮装饰器
            var highlightAdorner = new HighlightAdorner(element);
            // Each call adds a new adorner, so highlighting the same element twice draws two
            // borders and both returned tokens must be cleared.
            adornerLayer.Add(highlightAdorner);

            // The adorner itself is the token; ClearHighlight finds its layer again through
            // AdornedElement.
            return highlightAdorner;
        }

        /// <summary>
        /// 清除指定的高亮效果
        /// </summary>
        /// <param name="highlightToken">HighlightElement 返回的对象</param>
        public static void ClearHighlight(object highlightToken)
        {
            // Any object that is not a HighlightAdorner, including null, is ignored.
            if (highlightToken is HighlightAdorner adorner)
            {
                var element = adorner.AdornedElement;
                if (element != null)
                {
                    // The layer is looked up again at clear time rather than stored; if none is
                    // found then, nothing is removed.
                    AdornerLayer.GetAdornerLayer(element)?.Remove(adorner);
                }
            }
        }

        /// <summary>
        /// 执行元素操作（统一入口，自动根据类型选择最佳操作方式）
        /// 为 UiElementTree 的选中项提供自动化操作能力
        /// </summary>
        /// <param name="element">要操作的 UI 元素</param>
        /// <returns>操作结果信息（便于显示日志或状态）</returns>
        public static string ExecuteElementAction(UIElement element)
        {
            // Every outcome, including a thrown exception, comes back as a message string rather
            // than being rethrown, so callers only need to display the result.
            if (element == null) return "元素为空";

            try
            {
                // 1. 按钮类：优先真实触发 Click 事件（最安全、最可靠）
                if (element is ButtonBase buttonBase)
                {
                    // Calling the OnClick override runs the Click handlers, executes a bound
                    // Command and lets a ToggleButton change state.
                    typeof(ButtonBase).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic)
                        .Invoke(buttonBase, null);
                    // The message uses the control's ToString text, which for a content control
                    // such as Button is its type name followed by its content.
                    return $"已点击：{buttonBase}";
                }

                // 2. 复选框：直接切换 IsChecked 状态
                if (element is System.Windows.Controls.CheckBox checkbox)
                {
                    checkbox.IsChecked = !checkbox.IsChecked;
                    return $"已切换 CheckBox 状态";
                }

                // 3. 文本框等可编辑控件：给焦点
                if (element is TextBox textBox)
                {
                    // The TextBox only receives focus; no text is entered.
                    textBox.Focus();
                    return $"已聚焦 TextBox";
                }

                // 4. 通用兜底：给焦点（很多自定义控件支持）
                element.Focus();
                return "已聚焦元素";
            }
            catch (Exception ex)
            {
                // Exceptions raised inside the invoked OnClick, such as from Click handlers or a
                // Command, arrive wrapped in a TargetInvocationException, so Message is the
                // wrapper's text.
                return $"操作失败：{ex.Message}";
            }
        }

        #region 核心方法实现

        /// <summary>
        /// Builds the internal group tree with a nested depth-first walk: Traverse decides for each
        /// node whether it opens a new group, becomes a clickable element of the current group, or
        /// is only passed through, and TraverseVisualChildrenInternal feeds it each visual child.
        /// The root itself is never classified, only its descendants. A null root yields an empty
        /// root group named "空根".
        /// </summary>
        public static InternalElementGroup BuildClickableElementTreeInternal(DependencyObject root)
        {
            if (root == null)
                return new InternalElementGroup { GroupName = "空根", IsRoot = true };

            var rootGroup = new InternalElementGroup { GroupName = "Root", IsRoot = true };
            // Guards against classifying the same object twice within one scan.
            var visited = new HashSet<DependencyObject>();
            // Numbers clickable elements from 1 in depth-first visiting order across all groups,
            // so an index is unique for the whole scan but not restarted per group; containers
            // take no number.
            int globalIndex = 1; // 全局序号计数器

            // 递归遍历
            void Traverse(DependencyObject obj, InternalElementGroup currentGroup)
            {
                // Nodes rejected below for visibility or size are returned before being added to
                // visited.
                if (obj == null || visited.Contains(obj))
                    return;

                // 可见性预检（提前剪枝，直接跳过整棵不可见子树）
                if (obj is UIElement ui)
                {
                    if (!ui.IsVisible) return;     // IsVisible 已包含所有祖先（Collapsed/Hidden等）
                    if (obj is FrameworkElement fe)
                    {
                        // Elements at or under 0.01 in either actual dimension, which includes
                        // anything not yet laid out, are dropped together with all their
                        // descendants.
                        if (fe.ActualWidth <= 0.01 || fe.ActualHeight <= 0.01) return;
                    }
                }

                visited.Add(obj);

                // 先应用模板（确保 TemplatePart 可用）
                if (obj is FrameworkElement fe2)
                    fe2.ApplyTemplate();

                // 先判断容器（决定作用域切换）
                if (IsContainerInternal(obj))
                {
                    // A container opens a new group attached to the current one; controls found
                    // inside it are collected into the new group, not the enclosing one.
                    string containerName = GetContainerNameInternal(obj);
                    var container = new InternalElementGroup
                    {
                        GroupName = containerName,
                        ContainerElement = obj as UIElement,
                        IsRoot = false
                    };
                    // ===== 获取 LayoutContent 的 ContentId =====
                    if (obj is Weldalio.LayoutManager.Layout.LayoutContent lc)
                    {
                        // A null ContentId is stored as an empty string, as in every branch below.
                        container.ContentId = lc.ContentId ?? "";
                    }
                    // 备用：反射检查 DockingLayout 属性（兼容其他控件）
                    else
                    {
                        // A public DockingLayout property is read by reflection and its object's
                        // ContentId used; only when no such property exists is a ContentId
                        // property on the DataContext tried. If nothing matches, ContentId keeps
                        // its "" default.
                        var dockingProp = obj.GetType().GetProperty("DockingLayout");
                        if (dockingProp != null)
                        {
                            var dockingLayout = dockingProp.GetValue(obj);
                            if (dockingLayout != null)
                            {
                                var cidProp = dockingLayout.GetType().GetProperty("ContentId");
                                if (cidProp != null)
                                    container.ContentId = cidProp.GetValue(dockingLayout)?.ToString() ?? "";
                            }
                        }
                        else if (obj is FrameworkElement fe3 && fe3.DataContext != null)
                        {
                            var dataType = fe3.DataContext.GetType();
                            var cidDataProp = dataType.GetProperty("ContentId");
                            if (cidDataProp != null)
                                container.ContentId = cidDataProp.GetValue(fe3.DataContext)?.ToString() ?? "";
                        }
                    }
                    // ===== 获取 ComponentName（通过 MCP 接口）=====
                    if (obj is Weldalio.Context.Interface.MCP.IMcpGetDataInterface mcp)
                    {
                        // Only containers implementing the MCP data interface supply these two
                        // values; others keep the empty defaults.
                        container.ComponentName = mcp.ComponentName;
                        container.ComponentId = mcp.ComponentId;
                    }

                    // The group is attached before its children are walked, so the order of Nodes
                    // follows visual-tree order.
                    currentGroup.Nodes.Add(container);

                    // SealedContainer 密封：只记录容器名，内部完全不展开
                    if (obj is Weldalio.Sdk.ISealedContainerInterface)
                        return;
                    // Returning here means a container is never also recorded as a clickable
                    // element, even if its type would pass IsClickableInternal.
                    TraverseVisualChildrenInternal(obj, container);
                    return; // 容器内部元素 & 继续遍历全部由 TraverseVisualChildrenInternal 处理
                }

                // 收集可点击元素（只加到当前容器）
                if (obj is UIElement uiEle && IsClickableInternal(uiEle))
                {
                    // The element's text comes from LayoutAnalyzer.GetButtonText.
                    string content = ExtractSafeContentInternal(uiEle);

                    // The index is read before it is incremented, so the first element found gets
                    // 1.
                    currentGroup.Elements.Add(new InternalVisualElementInfo
                    {
                        Index = globalIndex++,
                        Element = uiEle,
                        Content = content
                    });
                }

                // 普通节点必须继续遍历子元素！
                TraverseVisualChildrenInternal(obj, currentGroup);
            }
            /// <summary>
            /// 遍历可视树子节点
            /// </summary>
            /// <param name="parent">父元素（必须能转为 Visual）</param>
            /// <param name="group">当前所属分组（用于收集元素或创建子分组）</param>
            void TraverseVisualChildrenInternal(DependencyObject parent, InternalElementGroup group)
            {
                // A Visual3D child still reaches Traverse but stops here, so 3D content is never
                // descended into.
                if (parent is not Visual visualParent)
                    return;

                int count = VisualTreeHelper.GetChildrenCount(visualParent);
                for (int i = 0; i < count; i++)
                {
                    try
                    {
                        var child = VisualTreeHelper.GetChild(visualParent, i);
                        if (child is Visual || child is System.Windows.Media.Media3D.Visual3D)
                        {
                            Traverse(child, group);
                        }
                    }
                    catch (InvalidOperationException)
                    {
                        // 极少数情况PresentationSource为空，直接跳过
                        continue;
                    }
                }
            }

            // 从根开始
            TraverseVisualChildrenInternal(root, rootGroup);

            return rootGroup;
        }

        /// <summary>
        /// 扁平化为线性列表（带层级缩进）
        /// </summary>
        private static List<InternalDisplayItem> FlattenElementTreeInternal(InternalElementGroup root)
        {
            // Produces a pre-order list: each group's header, then its own elements, then its
            // sub-groups recursively. Example: a root holding element A and container W, which
            // holds B, gives A at level 1, header W at level 1 and B at level 2.
            var result = new List<InternalDisplayItem>();

            void Walk(InternalElementGroup group, int containerLevel)
            {
                // 加入容器自身作为一个显示项（根容器除外）
                if (!group.IsRoot)
                {
                    result.Add(new InternalDisplayItem
                    {
                        Group = group,
                        Level = containerLevel
                    });
                }

                // 输出当前容器下的直接元素（比容器多缩进一级）
                foreach (var ele in group.Elements)
                {
                    // Elements come before any sub-group, so an element that sits visually after a
                    // nested container still appears above it in the list.
                    result.Add(new InternalDisplayItem
                    {
                        ElementInfo = ele,
                        Level = containerLevel + 1
                    });
                }

                // 递归处理子容器（内层容器的 Level + 1）
                foreach (var child in group.Nodes)
                {
                    Walk(child, containerLevel + 1);   // 子容器正常缩进
                }
            }

            // 从根容器开始（根容器本身 Level=0）
            Walk(root, 0);

            return result;
        }

        // ==================== 转换方法 ====================

        private static UiElementTree ConvertToPublicTree(InternalElementGroup group)
        {
            // Empty lists are left null on the public tree, which SerializeTreeToJson then omits.
            var tree = new UiElementTree { Name = group.GroupName };

            if (group.Elements.Count > 0)
            {
                tree.Elements = group.Elements.Select(elem => new UiElementInfo
                {
                    Index = elem.Index,
                    Element = elem.Element,
                    ElementType = elem.Type,
                    Content = elem.Content
                }).ToList();
            }

            if (group.Nodes.Count > 0)
            {
                tree.Nodes = group.Nodes.Select(ConvertToPublicTree).ToList();
            }

            return tree;
        }
        private static InternalElementGroup ConvertToInternalTree(UiElementTree tree)
        {
            // Type is not copied because InternalVisualElementInfo computes it from Element;
            // entries read back from JSON have no Element and therefore get "Unknow".
            var group = new InternalElementGroup { GroupName = tree.Name };

            if (tree.Elements != null)
            {
                group.Elements = tree.Elements.Select(elem => new InternalVisualElementInfo
                {
                    Index = elem.Index,
                    Element = elem.Element,
                    Content = elem.Content
                }).ToList();
            }

            if (tree.Nodes != null)
            {
                group.Nodes = tree.Nodes.Select(ConvertToInternalTree).ToList();
            }

            return group;
        }
        /// <summary>
        /// 判断对象是否派生自 MTPluginBase 泛型基类
        /// </summary>
        private static bool IsMTPluginBaseInternal(object obj)
        {
            if (obj == null) return false;

            // Starts from the runtime type and walks up the BaseType chain, comparing each generic
            // class's definition with the three-parameter MTPluginBase, so a class several levels
            // below a closed MTPluginBase counts; interfaces are not checked.
            var type = obj.GetType();

            // 递归向上查找泛型基类
            while (type != null)
            {
                if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Weldalio.Plugins.MTPluginBase<,,>))
                {
                    return true;
                }

                type = type.BaseType;
            }

            return false;
        }
        /// <summary>
        /// 获取容器的友好名称
        /// 优先使用映射表翻译，其次使用通用逻辑
        /// </summary>
        /// <param name="container">容器（通常是 Widget）</param>
        /// <returns>映射表命中时返回以 "Widget" 结尾的名称</returns>
        private static string GetContainerNameInternal(DependencyObject container)
        {
            // Tries, in order: exact short type name in the map, the Widget's Name as a plugin ID,
            // map keys contained in the full type name, the full type name as a plugin ID, then
            // per-type fallbacks.
            if (container == null) return "未知容器";

            // 1. 首先尝试类名映射（最高优先级）
            string typeName = container.GetType().Name;
            // Example: a container of type FavoriteStockWidget returns "自选股Widget".
            if (ContainerNameMap.TryGetValue(typeName, out string chineseName))
            {
                return chineseName + "Widget";
            }

            // 2. 通过 ID 查找中文名（插件容器）
            string chineseFromID = GetChineseNameByPluginIDInternal((container as Weldalio.Sdk.ModuleModel.Widget)?.Name);
            // Only a Widget's Name is looked up; other containers pass null and fall through.
            if (!string.IsNullOrEmpty(chineseFromID)) return chineseFromID;

            // 3. 尝试使用 FullName 匹配
            string fullTypeName = container.GetType().FullName;
            // Substring match, so a full name ending in MyFavoriteStockWidget still maps to
            // "自选股Widget"; when several keys occur in the name, the first one met in dictionary
            // enumeration wins.
            foreach (var kvp in ContainerNameMap)
            {
                if (fullTypeName?.Contains(kvp.Key) == true)
                {
                    return kvp.Value + "Widget";
                }
            }

            // 4. 使用完整类型名作为插件 ID 查找中文名
            chineseFromID = GetChineseNameByPluginIDInternal(fullTypeName);
            if (!string.IsNullOrEmpty(chineseFromID)) return chineseFromID;

            // 5. 通用后备逻辑（按优先级）
            if (container is Page page)
                return page.Title ?? page.Name ?? "页面";

            // An unnamed Widget falls back to its short type name.
            if (container is Weldalio.Sdk.ModuleModel.Widget widget)
                return string.IsNullOrEmpty(widget.Name) ? widget.GetType().Name : widget.Name;

            if (container is FrameworkElement fe && !string.IsNullOrEmpty(fe.Name))
                return fe.Name;

            if (container is GroupBox gb)
                return gb.Header?.ToString() ?? "分组框";

            if (container is TabItem ti)
                return ti.Header?.ToString() ?? "选项卡";

            // Unlike the map hits, this fallback returns the bare type name with no "Widget"
            // suffix.
            if (container is Window win)
                return win.Title ?? "主窗口";

            // 6. 最终兜底：直接返回容器的类型名称（不带 "Widget" 后缀）
            return typeName;
        }

        // 静态映射表（可根据业务持续扩充）
        private static readonly Dictionary<string, string> ContainerNameMap = new()
        {
            { "BlockStockBarWidget", "板块导航栏" },
            { "VoyagerMainWidget", "主窗口" },
            { "TitleBarWidget", "一级导航" },
            { "FunctionSearchWidget", "功能搜索工具栏" },
            { "LeftSideBarWidget", "侧边栏" },
            { "FavoriteStockRecommendWidget", "自选股荐股" },
            { "FavoriteStockWidget", "自选股" },
        };

        /// <summary>
        /// 根据插件 ID 查找对应的中文名称
        /// </summary>
        /// <param name="pluginID">插件 ID</param>
        /// <returns>中文名称，未找到返回 null</returns>
        private static string GetChineseNameByPluginIDInternal(string pluginID)
        {
            // Reverse lookup: values are compared with case-sensitive ordinal string equality and
            // the first key whose value matches is returned; an empty ID or no match gives null.
            if (string.IsNullOrEmpty(pluginID))
                return null;

            foreach (var kvp in McpComponent.ChineseToPluginID)
            {
                if (kvp.Value == pluginID)
                {
                    return kvp.Key;
                }
            }
            return null;
        }
        /// <summary>
        /// 判断一个UI元素是否是可点击（交互）元素
        /// 这是界面测试、繁荣度分析、UI库存统计的核心判定方法
        /// </summary>
        private static bool IsClickableInternal(UIElement element)
        {
            // Disabled or hit-test-invisible controls are excluded here, so they never appear in
            // the tree at all.
            if (element == null) return false;

            // 1. 必须可见、启用、可命中测试
            if (!element.IsVisible || !element.IsEnabled || !element.IsHitTestVisible)
                return false;

            //排除系统按钮，最大最小化、关闭
            if (element is Weldalio.UI.Controls.SystemButton)
                return false;

            // 2. ScrollBar 内部的 RepeatButton（箭头） -> 排除！这些是辅助滚动，不是业务交互按钮
            if (element is RepeatButton && IsInScrollBarInternal(element))
                return false;

            // 3. 只有以下类型才视为"可点击/可交互元素"（用于统计UI库存）
            return element is ButtonBase               // Button、ToggleButton、RadioButton
                || element is TextBox                  // 文本框（可能触发事件）
                || element is System.Windows.Controls.CheckBox                 // 复选框
                || element is System.Windows.Controls.RadioButton              // 单选按钮
                || element is ComboBox                 // 下拉框
                || element is ListBoxItem              // 子列表项
                || element is ListViewItem             // 列表子项
                || element is TreeViewItem             // 树节点
                || element is Weldalio.UI.Controls.PageTag                      // 自定义导航按钮
                || element is Weldalio.NanoApps.LegacyPages.SaveableDragTabItem // 自定义按钮
                || element is TabItem                  // 选项卡
                || element is Weldalio.UI.Controls.ThreeStatesButton;
        }

        /// <summary>
        /// 检查一个元素是否是 ScrollBar (滚动条) 的一部分，而不只是普通按钮。
        /// </summary>
        private static bool IsInScrollBarInternal(DependencyObject element)
        {
            // 从当前元素开始，一路向父级查找
            var parent = VisualTreeHelper.GetParent(element);
            // Any ScrollBar ancestor, however far up the visual chain, counts, so RepeatButtons
            // anywhere inside a ScrollBar's template are excluded.
            while (parent != null)
            {
                // 只要找到一个父元素是 ScrollBar，就认定这个元素是滚动条的一部分
                if (parent is ScrollBar)
                {
                    return true;
                }
                // 继续向上寻找
                parent = VisualTreeHelper.GetParent(parent);
            }
            // 遍历完所有父级都没发现 ScrollBar
            return false;
        }

        /// <summary>
        /// 提取UI元素的文本内容
        /// </summary>
        /// <param name="element">UI 元素</param>
        /// <returns>提取到的文本描述</returns>
        private static string ExtractSafeContentInternal(UIElement element)
        {
            // The text is whatever LayoutAnalyzer.GetButtonText returns for this element.
            return LayoutAnalyzer.GetButtonText(element);
        }

        /// <summary>
        /// 判断元素是否是逻辑容器
        /// </summary>
        /// <param name="obj">待判断的元素</param>
        /// <returns>true 表示该元素作为容器单独分组</returns>
        private static bool IsContainerInternal(DependencyObject obj)
        {
            // A UserControl counts only by name suffix, ignoring case: "QuotePanel" or "newsview"
            // qualify, while "Header" or an unnamed one does not and is traversed as an ordinary
            // node whose clickable descendants join the enclosing group.
            if (obj == null) return false;

            // 按业务规则判断：Page、Widget、MTPluginBase 派生类、GroupBox、Expander，以及有意义命名的 UserControl
            return obj is Page
                || obj is Weldalio.Sdk.ModuleModel.Widget
                || IsMTPluginBaseInternal(obj)
                || obj is GroupBox
                || obj is Expander
                || (obj is System.Windows.Controls.UserControl uc && IsMeaningfulUserControlInternal(uc)); // 特殊处理 UserControl，进一步提升判断粒度

            // 排除“纯视图封装容器”：只有名称以 Panel/View/Module 结尾的 UserControl 才视为逻辑容器
            bool IsMeaningfulUserControlInternal(System.Windows.Controls.UserControl uc)
            {
                // 排除没命名的通用视图壳
                if (string.IsNullOrEmpty(uc.Name)) return false;

                // 逻辑容器（如Panel, View, Module）保留，其他纯粹的壳排除
                return uc.Name.EndsWith("Panel", StringComparison.OrdinalIgnoreCase)
                    || uc.Name.EndsWith("View", StringComparison.OrdinalIgnoreCase)
                    || uc.Name.EndsWith("Module", StringComparison.OrdinalIgnoreCase);
            }
        }
        #endregion

        // 高亮装饰器类
        private class HighlightAdorner : Adorner
        {
            private readonly Pen _pen;

            public HighlightAdorner(UIElement adornedElement) : base(adornedElement)
            {
                // A 2-pixel dashed red pen; the stroke is centred on the rectangle edge, so half
                // of it falls outside the element's bounds.
                _pen = new Pen(Brushes.Red, 2)
                {
                    DashStyle = DashStyles.Dash
                };
                IsHitTestVisible = false; // 不拦截鼠标事件
            }

            protected override void OnRender(DrawingContext drawingContext)
            {
                var element = AdornedElement;
                if (element == null) return;

                // The rectangle runs from (0,0) to RenderSize in the element's local coordinates,
                // tracing the element's own bounds.
                var rect = new Rect(element.RenderSize);
                drawingContext.DrawRectangle(null, _pen, rect);
            }
        }
    }

    // ==================== 内部数据结构 ====================

    /// <summary>
    /// 内部使用的UI元素分组信息
    /// </summary>
    public class InternalElementGroup
    {
        /// <summary>
        /// Defaults give every group a name, empty ID strings and non-null lists, so groups made by
        /// object initializers can be appended to without null checks.
        /// </summary>
        public string GroupName { get; set; } = "Unnamed";
        public UIElement ContainerElement { get; set; }
        public bool IsRoot { get; set; }

        // MCP 配置
        public string ComponentName { get; set; } = "";
        public string ComponentId { get; set; } = "";
        public string ContentId { get; set; } = "";

        /// <summary>
        /// Elements holds clickable controls directly inside this group; Nodes holds nested
        /// container groups.
        /// </summary>
        public List<InternalVisualElementInfo> Elements { get; set; } = new List<InternalVisualElementInfo>();
        public List<InternalElementGroup> Nodes { get; set; } = new List<InternalElementGroup>();
    }

    /// <summary>
    /// 内部使用的视觉元素详细信息
    /// </summary>
    public class InternalVisualElementInfo
    {
        public int Index { get; set; }
        /// <summary>
        /// Type below is derived from Element by a switch tested top to bottom, so a control
        /// matching several arms gets the first one's label; ListViewItem gets "子列表" through its
        /// ListBoxItem base, and a null Element or a clickable type with no arm, such as a plain
        /// TextBox or TreeViewItem, gets "Unknow".
        /// </summary>
        public UIElement Element { get; set; }
        public string Content { get; set; }

        /// <summary>
        /// 自动识别控件类型（用于界面繁荣度分析）
        /// </summary>
        public string Type => Element switch
        {
            Weldalio.UI.Controls.WeldalioTag => "三级导航按钮",
            Weldalio.UI.Controls.PageTag => "一级导航按钮",
            Weldalio.UI.Controls.WeldalioIconButton => "图标按钮",
            Weldalio.UI.Controls.WeldalioFuncSecodaryBoardButton => "功能按钮",
            Weldalio.UI.Controls.ThreeStatesButton => "侧边栏按钮",
            Weldalio.NanoApps.LegacyPages.SaveableDragTabItem => "可拖拽标签按钮",

            Weldalio.UI.Controls.WeldalioBorderComboBox => "下拉框",
            ListBoxItem => "子列表",
            Weldalio.UI.Controls.SystemButton => "系统按钮",
            ButtonBase => "按钮",
            Weldalio.UI.Controls.WeldalioSearchTextBox => "搜索框",
            TabItem => "选项卡",

            _ => "Unknow"
        };

        /// <summary>
        /// 格式化显示文本（适合日志、UI显示）
        /// </summary>
        public string DisplayText => $"[{Index:D2}] {Type}: \"{Content}\"";
    }

    /// <summary>
    /// 内部使用的扁平化显示项
    /// </summary>
    public class InternalDisplayItem
    {
        /// <summary>
        /// FlattenElementTreeInternal sets exactly one of ElementInfo and Group on each item;
        /// IsGroupHeader only tests Group.
        /// </summary>
        public InternalVisualElementInfo ElementInfo { get; set; }
        public InternalElementGroup Group { get; set; }
        public int Level { get; set; }
        public bool IsGroupHeader => Group != null;

        /// <summary>
        /// Example: Level 2, Index 7, Type "按钮", Content "OK" gives eight spaces then [07] 按钮:
        /// "OK"; an item with neither part set returns "(未知项)" without indent.
        /// </summary>
        public string DisplayText
        {
            get
            {
                if (IsGroupHeader)
                    return GetIndent(Level) + $"📁 [{Group.GroupName}]";
                else if (ElementInfo != null)
                    return GetIndent(Level) + $"{ElementInfo.DisplayText}";
                else
                    return "(未知项)";
            }
        }

        /// <summary>
        /// Four spaces per level; level 0 gives an empty string.
        /// </summary>
        public static string GetIndent(int level) => new string(' ', level * 4);
    }

    /// <summary>
    /// Serializable form of the scan; Elements and Nodes are null rather than empty when a group
    /// has none.
    /// </summary>
    public class UiElementTree
    {
        public string Name { get; set; }
        public List<UiElementInfo> Elements { get; set; }
        public List<UiElementTree> Nodes { get; set; }
    }

    public class UiElementInfo
    {
        /// <summary>
        /// The scan-wide index assigned during BuildElementTree.
        /// </summary>
        public int Index { get; set; }

        // ===== 运行时引用（序列化时会被完全忽略！）=====
        [JsonIgnore]
        public UIElement Element { get; set; }

        // ===== 所有可序列化的真实属性 =====
        public string ElementType { get; set; }
        public string Content { get; set; }
    }

    /// <summary>
    /// 供UI显示使用的扁平化显示结构
    /// 适合直接 ItemsSource 绑定到ItemsControl、ComboBox、ListBox等
    /// </summary>
    public class DisplayItem
    {
        /// <summary>
        /// 是否是容器标题（分组头）
        /// </summary>
        public bool IsGroupHeader { get; set; }

        /// <summary>
        /// 层级缩进（0 = 根，容器比其父容器多一级，元素比所属容器多一级）
        /// </summary>
        public int Level { get; set; }

        /// <summary>
        /// 格式化后的可直接绑定的显示文本（带缩进、前缀）
        /// 例如：    [01] 按钮: "行情"
        ///     📁 [板块导航栏Widget]
        /// </summary>
        public string DisplayText { get; set; }

        /// <summary>
        /// 原始元素信息（用于点击时定位、高亮、截图等）
        /// </summary>
        public VisualElementInfo ElementInfo { get; set; }

        /// <summary>
        /// 容器名称（仅在 IsGroupHeader=true 时有值）
        /// </summary>
        public string GroupName { get; set; }
    }

    /// <summary>
    /// Public copy of an element used by DisplayItem; Type here is a stored string taken from the
    /// internal computed Type at flatten time, and DisplayText uses the same format as the internal
    /// class.
    /// </summary>
    public class VisualElementInfo
    {
        /// <summary>
        /// 全局自增序号
        /// </summary>
        public int Index { get; set; }

        /// <summary>
        /// 对应的原始 UI 元素
        /// </summary>
        public UIElement Element { get; set; }

        /// <summary>
        /// 控件类型描述（用于界面繁荣度分析）
        /// </summary>
        public string Type { get; set; }

        public string Content { get; set; }

        /// <summary>
        /// 格式化显示（适合日志、UI显示）
        /// </summary>
        public string DisplayText => $"[{Index:D2}] {Type}: \"{Content}\"";
    }
}
