/*
 * Moves, removes and inserts widgets in the docking layout of the visible favourites page, and
 * returns each outcome as a JObject carrying success, page and message fields, plus data on
 * success. Each public method checks its arguments and the page name on the calling thread. It
 * then runs the layout work synchronously through the WPF application dispatcher, and the delegate
 * writes the response into a captured local that the method returns. Inside that delegate the page
 * is found in the main window's visual tree and its docking manager is fetched. A target pane
 * comes either from a named widget's parent pane or from a scan of the layout tree for a pane at
 * the requested edge. Insertion either edits the root panel or a pane group directly, or hands a
 * new pane to the floating dock center's DropToTarget. Exceptions are logged and turned into error
 * responses instead of propagating.
 */
namespace Product.Voyager
{
    using Weldalio.Sdk;
    using System;
    using System.Text.Json;
    using System.Collections.Generic;
    using System.Windows;
    using MethodDecorator.Fody.Interfaces;
    using MethodDecorator.Fody.OrderingPrecedence;
    using System.Linq;
    using Autofac;
    using System.Net.Http;
    using Weldalio.Util;
    using Weldalio.Core.DataModel;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using System.Windows.Threading;

    /// <summary>
    /// 页面布局处理器类，实现了 IMcpPageLayout 接口
    /// 专门用于 MCP 协议中窗口布局相关的操作处理
    /// </summary>
    public class McpPageLayout : IMcpPageLayout
    {
        /// <summary>
        /// 自选股页面固定 MT 块 ComponentId
        /// </summary>
        private const string FavoriteBlockMTId = "FavoriteBlockMT";

        #region 移动操作

        /// <summary>
        /// 移动指定组件到某个位置
        /// 对应 Swan 上的函数：
        /// - 移动到页面左/右/上/下 → position = "left/right/top/bottom", targetWidgetId = null
        /// - 移动到组件左/右/上/下 → position = "widget_left/widget_right/widget_top/widget_bottom", targetWidgetId = 组件ID
        /// - 叠加在某个组件上层 → position = "overlay", targetWidgetId = 组件ID
        /// </summary>
        /// <param name="operationWidgetId">要移动的组件ID</param>
        /// <param name="position">定位方式：left/right/top/bottom（页面级别）或 widget_left/widget_right/widget_top/widget_bottom/overlay（组件级别）</param>
        /// <param name="targetWidgetId">目标组件ID，当 position 为 widget_* 或 overlay 时必须指定</param>
        /// <param name="pageName">页面名称，默认 "自选股"</param>
        /// <returns>操作结果</returns>
        public JObject MoveWidget(string operationWidgetId, string position, string? targetWidgetId = null, string pageName = "自选股")
        {
            // Dispatcher.Invoke rethrows exceptions from its delegate on the calling thread, so
            // this catch also covers failures in the layout work, not just in argument checks.
            try
            {
                if (string.IsNullOrEmpty(operationWidgetId))
                {
                    return CreateErrorResponse(pageName, "operationWidgetId 不能为空");
                }

                if (string.IsNullOrEmpty(position))
                {
                    return CreateErrorResponse(pageName, "position 不能为空");
                }

                // Lowercasing before validation lets "LEFT" or "Widget_Top" match the lowercase
                // entries in PagePositions and WidgetPositions. The lowered value is also what
                // gets echoed back in the response data.
                position = position.ToLower();

                // Valid values are the four page edges plus the five widget-level positions; any
                // other string returns an error that lists both sets.
                if (!PagePositions.Concat(WidgetPositions).ToArray().Contains(position))
                {
                    return CreateErrorResponse(pageName,
                        $"position 无效。可选值：\n" +
                        $"- 页面级别: {string.Join(", ", PagePositions)}\n" +
                        $"- 组件级别: {string.Join(", ", WidgetPositions)} (需配合 targetWidgetId 使用)");
                }

                // Every widget-level position, overlay included, needs a target widget. A
                // page-level position may still carry a targetWidgetId, but GetTargetPane then
                // ignores it and scans for an edge pane.
                if (WidgetPositions.Contains(position) && string.IsNullOrEmpty(targetWidgetId))
                {
                    return CreateErrorResponse(pageName, $"组件级别定位(position={position})需要指定 targetWidgetId");
                }

                // This check runs after the position checks, so a bad position on an unsupported
                // page reports the position error first.
                if (!pageName.Equals("自选股", StringComparison.OrdinalIgnoreCase))
                {
                    return CreateErrorResponse(pageName, $"目前仅支持自选股页面，暂不支持 {pageName}");
                }

                // Assigned only inside the dispatcher delegate; it is still null afterwards only
                // if the delegate returned without setting it.
                JObject? result = null;

                // Application.Current is null when no WPF application is running, and then no
                // layout is touched.
                var dispatcher = System.Windows.Application.Current?.Dispatcher;
                if (dispatcher == null)
                {
                    return CreateErrorResponse(pageName, "无法获取 UI 线程调度器");
                }

                // Invoke blocks until the delegate has run on the UI thread, which is why result
                // can be read right after it returns. Called from the UI thread, it runs the
                // delegate inline.
                dispatcher.Invoke(() =>
                {
                    var favouritePage = FindFavouritePage();
                    if (favouritePage == null)
                    {
                        result = CreateErrorResponse(pageName, "未找到自选股页面，请确保已在自选股页面");
                        return;
                    }

                    var dockingManager = GetDockingManagerFromPage(favouritePage);
                    if (dockingManager == null)
                    {
                        result = CreateErrorResponse(pageName, "无法获取布局管理器");
                        return;
                    }

                    // Scans every anchorable under the root panel and matches the ComponentId
                    // exposed by content implementing IMcpGetDataInterface. Other content never
                    // matches, and with duplicate ids the first one enumerated wins.
                    var operationWidget = dockingManager.GetLayoutContentFromRootPanel<Weldalio.LayoutManager.Layout.LayoutAnchorable>()
                        .FirstOrDefault(a => (a?.Content as Weldalio.Context.Interface.MCP.IMcpGetDataInterface)?.ComponentId == operationWidgetId);

                    if (operationWidget == null)
                    {
                        result = CreateErrorResponse(pageName, $"未找到组件: {operationWidgetId}");
                        return;
                    }

                    // For widget-level positions this is the target widget's parent pane; for page
                    // positions it is the pane found at that edge of the layout tree.
                    var targetPane = GetTargetPane(favouritePage, dockingManager, position, targetWidgetId);
                    if (targetPane == null)
                    {
                        result = CreateErrorResponse(pageName, "未找到可放置的目标面板");
                        return;
                    }

                    // Used only by the non-overlay branch below, where, for example, "widget_left"
                    // becomes AnchorablePaneDockLeft.
                    var dropType = GetDropTargetType(position);

                    // Overlay adds the existing anchorable straight into the target pane's
                    // children, so it ends up sharing that pane with the target widget.
                    if (position == "overlay")
                    {
                        targetPane.Children.Add(operationWidget);
                    }
                    else
                    {
                        // Any other position wraps the widget in a fresh pane and lets the
                        // floating dock center place it relative to targetPane according to
                        // dropType.
                        var newPane = new Weldalio.LayoutManager.Layout.LayoutAnchorablePane(operationWidget);
                        Weldalio.LayoutManager.LayoutCenterFactory.Instance.GetSingletonCenter<Weldalio.LayoutManager.IFloatingDockCenter>()
                            .DropToTarget(newPane, targetPane, dropType);
                    }

                    // For example, position "widget_top" with target "w1" gives "组件 w1 的 上方",
                    // while "left" gives "页面 左侧".
                    var positionDesc = WidgetPositions.Contains(position)
                        ? $"组件 {targetWidgetId} 的 {GetPositionDesc(position)}"
                        : $"页面 {GetPositionDesc(position)}";

                    // The response echoes the lowered position, and targetWidgetId falls back to
                    // "page" when none was given.
                    result = CreateSuccessResponse(pageName, $"成功将组件 {operationWidgetId} 移动到 {positionDesc}", new JObject
                    {
                        ["widgetId"] = operationWidgetId,
                        ["position"] = position,
                        ["targetWidgetId"] = targetWidgetId ?? "page"
                    });
                });

                // The fallback error covers a delegate that finished without assigning result.
                return result ?? CreateErrorResponse(pageName, "未知错误");
            }
            catch (Exception ex)
            {
                // The full exception goes to the log, while the caller only sees its Message.
                LoggerAi.Error($"[McpPageLayout] MoveWidget 异常: {ex}");
                return CreateErrorResponse(pageName, $"执行异常: {ex.Message}");
            }
        }

        #endregion

        #region 移除操作

        /// <summary>
        /// 移除指定组件
        /// 对应 Swan 上的函数：removeWidget(operationWidgetId)
        /// </summary>
        /// <param name="operationWidgetId">要移除的组件ID</param>
        /// <param name="pageName">页面名称，默认 "自选股"</param>
        /// <returns>操作结果</returns>
        public JObject RemoveWidget(string operationWidgetId, string pageName = "自选股")
        {
            // Same pattern as MoveWidget: every failure path returns an error JObject, and nothing
            // is thrown to the caller.
            try
            {
                if (string.IsNullOrEmpty(operationWidgetId))
                {
                    return CreateErrorResponse(pageName, "operationWidgetId 不能为空");
                }

                // Removal takes no position, so the page name is the only check after the id.
                if (!pageName.Equals("自选股", StringComparison.OrdinalIgnoreCase))
                {
                    return CreateErrorResponse(pageName, $"目前仅支持自选股页面，暂不支持 {pageName}");
                }

                var dispatcher = System.Windows.Application.Current?.Dispatcher;
                if (dispatcher == null)
                {
                    return CreateErrorResponse(pageName, "无法获取 UI 线程调度器");
                }

                JObject? result = null;

                // All lookups and the close run on the UI thread, because they touch live layout
                // and visual objects.
                dispatcher.Invoke(() =>
                {
                    var favouritePage = FindFavouritePage();
                    if (favouritePage == null)
                    {
                        result = CreateErrorResponse(pageName, "未找到自选股页面，请确保已在自选股页面");
                        return;
                    }

                    var dockingManager = GetDockingManagerFromPage(favouritePage);
                    if (dockingManager == null)
                    {
                        result = CreateErrorResponse(pageName, "无法获取布局管理器");
                        return;
                    }

                    // Same ComponentId lookup as in MoveWidget, so only content implementing
                    // IMcpGetDataInterface can be removed.
                    var operationWidget = dockingManager.GetLayoutContentFromRootPanel<Weldalio.LayoutManager.Layout.LayoutAnchorable>()
                        .FirstOrDefault(a => (a?.Content as Weldalio.Context.Interface.MCP.IMcpGetDataInterface)?.ComponentId == operationWidgetId);

                    if (operationWidget == null)
                    {
                        result = CreateErrorResponse(pageName, $"未找到组件: {operationWidgetId}");
                        return;
                    }

                    // The title is captured before Close, so the response can still report it once
                    // the anchorable is closed.
                    var title = operationWidget.Title;

                    // Removal goes through the anchorable's own Close, not through a direct edit
                    // of its parent pane's children.
                    operationWidget.Close();

                    result = CreateSuccessResponse(pageName, $"成功移除组件 {operationWidgetId}", new JObject
                    {
                        ["widgetId"] = operationWidgetId,
                        ["title"] = title
                    });
                });

                return result ?? CreateErrorResponse(pageName, "未知错误");
            }
            catch (Exception ex)
            {
                LoggerAi.Error($"[McpPageLayout] RemoveWidget 异常: {ex}");
                return CreateErrorResponse(pageName, $"执行异常: {ex.Message}");
            }
        }
        #endregion

        #region 插入操作

        /// <summary>
        /// 插入指定组件
        /// 对应 Swan 上的函数：insertWidget(pluginId, position, targetWidgetId)
        /// </summary>
        /// <param name="pluginId">组件ID</param>
        /// <param name="position">定位方式：left/right/top/bottom（页面级别）或 widget_left/widget_right/widget_top/widget_bottom/overlay（组件级别）</param>
        /// <param name="targetWidgetId">目标组件ID，当 position 为 widget_* 或 overlay 时必须指定</param>
        /// <param name="pageName">页面名称，默认 "自选股"</param>
        /// <returns>操作结果</returns>
        public JObject InsertWidget(string pluginId, string position, string? targetWidgetId = null, string pageName = "自选股")
        {
            try
            {
                // pluginId names a plugin to instantiate, not a ComponentId that already exists on
                // the page.
                if (string.IsNullOrEmpty(pluginId))
                {
                    return CreateErrorResponse(pageName, "pluginId 不能为空");
                }

                if (string.IsNullOrEmpty(position))
                {
                    return CreateErrorResponse(pageName, "position 不能为空");
                }

                position = position.ToLower();

                if (!PagePositions.Concat(WidgetPositions).ToArray().Contains(position))
                {
                    return CreateErrorResponse(pageName,
                        $"position 无效。可选值：\n" +
                        $"- 页面级别: {string.Join(", ", PagePositions)}\n" +
                        $"- 组件级别: {string.Join(", ", WidgetPositions)} (需配合 targetWidgetId 使用)");
                }

                if (WidgetPositions.Contains(position) && string.IsNullOrEmpty(targetWidgetId))
                {
                    return CreateErrorResponse(pageName, $"组件级别定位(position={position})需要指定 targetWidgetId");
                }

                if (!pageName.Equals("自选股", StringComparison.OrdinalIgnoreCase))
                {
                    return CreateErrorResponse(pageName, $"目前仅支持自选股页面，暂不支持 {pageName}");
                }

                // The plugin lookup runs before the dispatcher call, so an unknown plugin id
                // returns an error without touching the layout.
                var pluginInfo = Weldalio.Plugin.Interface.PluginInfoFactory.GetPlugin(pluginId);
                if (pluginInfo == null)
                {
                    return CreateErrorResponse(pageName, $"未找到组件: {pluginId}");
                }

                JObject? result = null;


                var dispatcher = System.Windows.Application.Current?.Dispatcher;
                if (dispatcher == null)
                {
                    return CreateErrorResponse(pageName, "无法获取 UI 线程调度器");
                }

                dispatcher.Invoke(() =>
                {
                    var favouritePage = FindFavouritePage();
                    if (favouritePage == null)
                    {
                        result = CreateErrorResponse(pageName, "未找到自选股页面，请确保已在自选股页面");
                        return;
                    }

                    var dockingManager = GetDockingManagerFromPage(favouritePage);
                    if (dockingManager == null)
                    {
                        result = CreateErrorResponse(pageName, "无法获取布局管理器");
                        return;
                    }

                    // Stays empty when the created content does not implement
                    // IMcpGetDataInterface.
                    string componentId = "";
                    // The branch depends on targetWidgetId, not on position. With no target (only
                    // page positions pass validation then), the widget goes into the root panel.
                    // With a target, even "left" goes through GetTargetPane, which finds an edge
                    // pane, and then through InsertWidgetToPane with DockLeft.
                    if (string.IsNullOrEmpty(targetWidgetId))
                    {
                        if (!InsertWidgetToRootPanel(dockingManager, pluginId, pluginInfo, position, out componentId))
                        {
                            result = CreateErrorResponse(pageName, "插入组件失败");
                            return;
                        }

                        // pluginName in the response comes from the plugin's
                        // Director.FriendlyName, the same text used as the new anchorable's title.
                        result = CreateSuccessResponse(pageName, $"成功在页面 {GetPositionDesc(position)} 插入组件 {pluginId}", new JObject
                        {
                            ["pluginId"] = pluginId,
                            ["pluginName"] = pluginInfo.Director.FriendlyName,
                            ["componentId"] = componentId,
                            ["position"] = position,
                            ["targetWidgetId"] = "page"
                        });
                    }
                    else
                    {
                        // Widget-level positions use the target widget's parent pane; a page
                        // position given with a target id uses the edge scan instead.
                        var targetPane = GetTargetPane(favouritePage, dockingManager, position, targetWidgetId);
                        if (targetPane == null)
                        {
                            result = CreateErrorResponse(pageName, "未找到可放置的目标面板");
                            return;
                        }

                        // On failure the pane may still have been found, but the caller only
                        // receives the generic insert error; details are in the log.
                        if (!InsertWidgetToPane(targetPane, pluginId, pluginInfo, position, out componentId))
                        {
                            result = CreateErrorResponse(pageName, "插入组件失败");
                            return;
                        }

                        var positionDesc = $"组件 {targetWidgetId} 的 {GetPositionDesc(position)}";
                        result = CreateSuccessResponse(pageName, $"成功在 {positionDesc} 插入组件 {pluginId}", new JObject
                        {
                            ["pluginId"] = pluginId,
                            ["pluginName"] = pluginInfo.Director.FriendlyName,
                            ["componentId"] = componentId,
                            ["position"] = position,
                            ["targetWidgetId"] = targetWidgetId
                        });
                    }
                });

                // The fallback error covers a delegate that returned without assigning result.
                return result ?? CreateErrorResponse(pageName, "未知错误");
            }
            catch (Exception ex)
            {
                LoggerAi.Error($"[McpPageLayout] InsertWidget 异常: {ex}");
                return CreateErrorResponse(pageName, $"执行异常: {ex.Message}");
            }
        }

        #endregion

        #region 辅助方法

        /// <summary>
        /// 查找自选股页面
        /// </summary>
        private Weldalio.NanoApps.LegacyPages.FavouritePage? FindFavouritePage()
        {
            // MainWindow is null before the application has assigned one.
            var mainWindow = System.Windows.Application.Current?.MainWindow;
            if (mainWindow == null)
            {
                return null;
            }

            // Searches the main window's visual tree for every FavouritePage instance.
            var favouritePages = Weldalio.Sdk.Util.VirtualTreeHelpers.FindVisualChildren<Weldalio.NanoApps.LegacyPages.FavouritePage>(mainWindow);
            foreach (var page in favouritePages)
            {
                // The first visible instance is returned, so hidden instances are skipped; if none
                // is visible the result is null.
                if (page.IsVisible)
                {
                    return page;
                }
            }

            return null;
        }

        /// <summary>
        /// 获取页面的布局管理器
        /// </summary>
        private Weldalio.NanoApps.LegacyPages.PluginDockingManager? GetDockingManagerFromPage(Weldalio.NanoApps.LegacyPages.FavouritePage page)
        {
            // May return null, and every caller checks for that before using the manager.
            return page.GetDockingManager();
        }

        /// <summary>
        /// 获取目标面板
        /// </summary>
        private Weldalio.LayoutManager.Layout.LayoutAnchorablePane? GetTargetPane(
            Weldalio.NanoApps.LegacyPages.FavouritePage page,
            Weldalio.NanoApps.LegacyPages.PluginDockingManager dockingManager,
            string position,
            string? targetWidgetId)
        {
            // Guards against a null manager even though the parameter is declared non-nullable.
            if (dockingManager == null)
            {
                return null;
            }

            // Only widget-level positions with a target id use the target's pane; every other case
            // falls through to the edge scan.
            if (WidgetPositions.Contains(position) && !string.IsNullOrEmpty(targetWidgetId))
            {
                return FindPaneByWidgetId(dockingManager, targetWidgetId);
            }
            else
            {
                // Null here means no non-empty pane sits at the requested end of a container with
                // the matching orientation.
                var pane = FindPaneByPosition(dockingManager, position);
                if (pane != null)
                {
                    return pane;
                }
                return null;
            }
        }

        /// <summary>
        /// 根据位置获取面板
        /// 遍历布局树，找到与目标位置相关的面板
        /// </summary>
        private Weldalio.LayoutManager.Layout.LayoutAnchorablePane? FindPaneByPosition(
            Weldalio.NanoApps.LegacyPages.PluginDockingManager dockingManager,
            string position)
        {
            // A layout without a root panel yields no pane.
            var rootPanel = dockingManager.Layout.RootPanel;
            if (rootPanel == null)
            {
                return null;
            }

            // IsHorizontal selects the axis the pane's container must split along, and IsFirst
            // selects its first child rather than its last. For example, "bottom" maps to (false,
            // false), meaning the last child of a vertical container.
            var positionMap = new Dictionary<string, (bool IsHorizontal, bool IsFirst)>
            {
                { "left", (true, true) },
                { "right", (true, false) },
                { "top", (false, true) },
                { "bottom", (false, false) }
            };

            // Widget-level positions and overlay are not in the map and return null; lowercasing
            // again keeps this lookup independent of the caller.
            if (!positionMap.TryGetValue(position.ToLower(), out var target))
            {
                return null;
            }

            // The search starts from the root panel itself, so its direct children are checked
            // against the root's orientation.
            return FindPaneByPositionRecursive(rootPanel, target.IsHorizontal, target.IsFirst, position);
        }

        /// <summary>
        /// 递归查找指定位置的面板
        /// </summary>
        private Weldalio.LayoutManager.Layout.LayoutAnchorablePane? FindPaneByPositionRecursive(
            Weldalio.LayoutManager.Layout.ILayoutContainer? container,
            bool targetIsHorizontal,
            bool targetIsFirst,
            string position)
        {
            // Null containers end that branch of the search.
            if (container == null)
            {
                return null;
            }

            // The children are copied to a list, so i and children.Count index a fixed snapshot.
            var children = container.Children.ToList();
            for (int i = 0; i < children.Count; i++)
            {
                var child = children[i];

                // Depth-first: nested panels and groups are searched before later siblings, and
                // the first match anywhere wins. For example, a horizontal root [vertical panel[A,
                // B], C] with target "left" finds no match inside the vertical panel, and C is
                // last rather than first, so the result is null.
                if (child is Weldalio.LayoutManager.Layout.LayoutPanel panel)
                {
                    var isHorizontal = panel.Orientation == System.Windows.Controls.Orientation.Horizontal;
                    var result = FindPaneByPositionRecursive(panel, targetIsHorizontal, targetIsFirst, position);
                    if (result != null)
                    {
                        return result;
                    }
                }
                else if (child is Weldalio.LayoutManager.Layout.LayoutAnchorablePaneGroup group)
                {
                    var isHorizontal = group.Orientation == System.Windows.Controls.Orientation.Horizontal;
                    var result = FindPaneByPositionRecursive(group, targetIsHorizontal, targetIsFirst, position);
                    if (result != null)
                    {
                        return result;
                    }
                }
                else if (child is Weldalio.LayoutManager.Layout.LayoutAnchorablePane pane && pane.ChildrenCount > 0)
                {
                    // These stay false when the container is neither a LayoutPanel nor a pane
                    // group, so panes directly under any other container never match.
                    bool isContainerHorizontal = false;
                    bool isContainerFirst = false;
                    bool isContainerLast = false;

                    // Position is judged by the pane's index among all its siblings, panels and
                    // groups included.
                    if (container is Weldalio.LayoutManager.Layout.LayoutPanel containerPanel)
                    {
                        isContainerHorizontal = containerPanel.Orientation == System.Windows.Controls.Orientation.Horizontal;
                        isContainerFirst = i == 0;
                        isContainerLast = i == children.Count - 1;
                    }
                    else if (container is Weldalio.LayoutManager.Layout.LayoutAnchorablePaneGroup containerGroup)
                    {
                        isContainerHorizontal = containerGroup.Orientation == System.Windows.Controls.Orientation.Horizontal;
                        isContainerFirst = i == 0;
                        isContainerLast = i == children.Count - 1;
                    }

                    // A pane matches when its container splits along the target axis and the pane
                    // sits at the requested end. For example, "right" maps to (true, false), so
                    // the third of three children in a horizontal panel matches. A lone child
                    // counts as both first and last, so it matches either end of its axis.
                    var matchesTarget =
                        (isContainerHorizontal && targetIsHorizontal && (targetIsFirst && isContainerFirst || !targetIsFirst && isContainerLast)) ||
                        (!isContainerHorizontal && !targetIsHorizontal && (targetIsFirst && isContainerFirst || !targetIsFirst && isContainerLast));

                    if (matchesTarget)
                    {
                        return pane;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// 根据组件ID获取面板
        /// </summary>
        private Weldalio.LayoutManager.Layout.LayoutAnchorablePane? FindPaneByWidgetId(
            Weldalio.NanoApps.LegacyPages.PluginDockingManager dockingManager,
            string widgetId)
        {
            // Same ComponentId lookup as for the operated widget, so the target must also expose
            // IMcpGetDataInterface content.
            var targetWidget = dockingManager.GetLayoutContentFromRootPanel<Weldalio.LayoutManager.Layout.LayoutAnchorable>()
                .FirstOrDefault(a => (a?.Content as Weldalio.Context.Interface.MCP.IMcpGetDataInterface)?.ComponentId == widgetId);

            // Returns null when the widget's parent is not a LayoutAnchorablePane.
            if (targetWidget?.Parent is Weldalio.LayoutManager.Layout.LayoutAnchorablePane pane)
            {
                return pane;
            }

            return null;
        }

        /// <summary>
        /// Creates a widget for the plugin and inserts it, in its own pane, at one edge of the root
        /// panel. First the root is made to split along the requested axis, then the new pane gets
        /// an average star size. Returns false when widget creation fails or an exception occurs.
        /// </summary>
        private bool InsertWidgetToRootPanel(
            Weldalio.NanoApps.LegacyPages.PluginDockingManager dockingManager,
            string pluginId,
            Weldalio.Plugin.Interface.IPluginInfo pluginInfo,
            string position,
            out string componentId)
        {
            // Assigned first so the out parameter is set on every return path, including the
            // catch.
            componentId = "";
            try
            {
                // Each insert gets a fresh PluginGuid, while ContentId is the plugin id, so
                // several instances of one plugin share the same ContentId.
                var newAnchorable = new Weldalio.LayoutManager.Layout.LayoutAnchorable
                {
                    ContentId = pluginId,
                    Title = pluginInfo.Director.FriendlyName,
                    PluginGuid = Guid.NewGuid().ToString()
                };

                // The anchorable is passed in before it has any content; a null result returns
                // false before anything is added to the layout.
                var widgetContent = Weldalio.Plugins.PluginHelps.CreateCustomWidget(
                    pluginId,
                    newAnchorable,
                    Weldalio.Sdk.Helpers._Security);

                if (widgetContent == null)
                {
                    return false;
                }

                if (widgetContent is Weldalio.Context.Interface.MCP.IMcpGetDataInterface mcpInterface)
                {
                    componentId = mcpInterface.ComponentId;
                }

                // Content is attached only after its ComponentId has been read.
                newAnchorable.Content = widgetContent;

                var newPane = new Weldalio.LayoutManager.Layout.LayoutAnchorablePane(newAnchorable);

                // Overlay appends the new pane to the root panel as-is, with no orientation change
                // or size calculation.
                if (position == "overlay")
                {
                    dockingManager.Layout.RootPanel!.Children.Add(newPane);
                    return true;
                }

                var rootPanel = dockingManager.Layout.RootPanel!;

                // For example, "bottom" gives isFirst false and isHorizontal false, so the pane is
                // appended to a vertical root.
                var isFirst = position == "left" || position == "top";
                var isHorizontal = position == "left" || position == "right";

                // With a single child there is no existing split to preserve, so the root can take
                // the requested orientation directly and skip the wrapping step below.
                if (rootPanel.Children.Count == 1)
                {
                    rootPanel.Orientation = isHorizontal
                        ? System.Windows.Controls.Orientation.Horizontal
                        : System.Windows.Controls.Orientation.Vertical;
                }

                // When the root still splits along the other axis, all of its current children are
                // moved, in order, into a new panel that keeps the old orientation. The root then
                // switches to the requested axis and that new panel becomes its only child.
                if (rootPanel.Orientation != (isHorizontal
                    ? System.Windows.Controls.Orientation.Horizontal
                    : System.Windows.Controls.Orientation.Vertical))
                {
                    var newRootPanel = new Weldalio.LayoutManager.Layout.LayoutPanel
                    {
                        Orientation = rootPanel.Orientation
                    };
                    // Taking index 0 until the root is empty moves the children in their original
                    // order.
                    while (rootPanel.Children.Count > 0)
                    {
                        var child = rootPanel.Children[0];
                        rootPanel.Children.RemoveAt(0);
                        newRootPanel.Children.Add(child);
                    }
                    rootPanel.Orientation = isHorizontal
                        ? System.Windows.Controls.Orientation.Horizontal
                        : System.Windows.Controls.Orientation.Vertical;
                    rootPanel.Children.Add(newRootPanel);
                }

                // Only star-sized children along the insert axis contribute to the totals. Fixed
                // or auto sizes add 0, and so does any child that is neither a pane, a pane
                // group nor a panel.
                double totalWidth = 0;
                double totalHeight = 0;
                // Only the root's direct children are summed; after the wrap above there is just
                // one child, the new inner panel.
                foreach (var child in rootPanel.Children)
                {
                    if (child is Weldalio.LayoutManager.Layout.LayoutAnchorablePane pane)
                    {
                        if (isHorizontal)
                        {
                            totalWidth += pane.DockWidth.IsStar ? pane.DockWidth.Value : 0;
                        }
                        else
                        {
                            totalHeight += pane.DockHeight.IsStar ? pane.DockHeight.Value : 0;
                        }
                    }
                    else if (child is Weldalio.LayoutManager.Layout.LayoutAnchorablePaneGroup group)
                    {
                        if (isHorizontal)
                        {
                            totalWidth += group.DockWidth.IsStar ? group.DockWidth.Value : 0;
                        }
                        else
                        {
                            totalHeight += group.DockHeight.IsStar ? group.DockHeight.Value : 0;
                        }
                    }
                    else if (child is Weldalio.LayoutManager.Layout.LayoutPanel childPanel)
                    {
                        if (isHorizontal)
                        {
                            totalWidth += childPanel.DockWidth.IsStar ? childPanel.DockWidth.Value : 0;
                        }
                        else
                        {
                            totalHeight += childPanel.DockHeight.IsStar ? childPanel.DockHeight.Value : 0;
                        }
                    }
                }

                // The new pane's share is the summed star size divided by the child count plus
                // one. For example, two star children of 1* and 2* with "right" give 3 / 3 = 1*, a
                // 1:2:1 split. If every child has a fixed size, the total is 0 and the new pane
                // gets 0*.
                var averageSize = isHorizontal
                    ? totalWidth / (rootPanel.Children.Count + 1)
                    : totalHeight / (rootPanel.Children.Count + 1);

                var size = new System.Windows.GridLength(averageSize, System.Windows.GridUnitType.Star);

                if (isHorizontal)
                {
                    newPane.DockWidth = size;
                }
                else
                {
                    newPane.DockHeight = size;
                }

                // left and top insert at index 0; right and bottom append to the end.
                if (isFirst)
                {
                    rootPanel.Children.Insert(0, newPane);
                }
                else
                {
                    rootPanel.Children.Add(newPane);
                }

                return true;
            }
            catch (Exception ex)
            {
                // The caller turns false into its generic insert-failed response.
                LoggerAi.Error($"[McpPageLayout] InsertWidgetToRootPanel 异常: {ex}");
                return false;
            }
        }

        /// <summary>
        /// Creates a widget for the plugin and places it next to, or inside, an existing pane. A
        /// star-sized pane inside an orientable group is split in half, in place, within a new pane
        /// group; every other case is handed to the floating dock center.
        /// </summary>
        private bool InsertWidgetToPane(
            Weldalio.LayoutManager.Layout.LayoutAnchorablePane targetPane,
            string pluginId,
            Weldalio.Plugin.Interface.IPluginInfo pluginInfo,
            string position,
            out string componentId)
        {
            // Assigned first so the out parameter is set on every return path, including the
            // catch.
            componentId = "";
            try
            {
                var newAnchorable = new Weldalio.LayoutManager.Layout.LayoutAnchorable
                {
                    ContentId = pluginId,
                    Title = pluginInfo.Director.FriendlyName,
                    PluginGuid = Guid.NewGuid().ToString()
                };

                var widgetContent = Weldalio.Plugins.PluginHelps.CreateCustomWidget(
                    pluginId,
                    newAnchorable,
                    Weldalio.Sdk.Helpers._Security);

                if (widgetContent == null)
                {
                    return false;
                }

                if (widgetContent is Weldalio.Context.Interface.MCP.IMcpGetDataInterface mcpInterface)
                {
                    componentId = mcpInterface.ComponentId;
                }

                newAnchorable.Content = widgetContent;

                var newPane = new Weldalio.LayoutManager.Layout.LayoutAnchorablePane(newAnchorable);

                if (position == "overlay")
                {
                    // Overlay adds the new anchorable as another child of the target pane, sharing
                    // it with the existing content.
                    targetPane.Children.Add(newAnchorable);
                    return true;
                }

                // Page and widget positions map to the same drop types, so "widget_left" and
                // "left" both give AnchorablePaneDockLeft.
                var dropTargetType = GetDropTargetType(position);

                // True for left or right drops, which split the target horizontally; false for top
                // or bottom, which split it vertically.
                var isInsertBeforeMap = dropTargetType == Weldalio.LayoutManager.Controls.DropTargetType.AnchorablePaneDockLeft || dropTargetType == Weldalio.LayoutManager.Controls.DropTargetType.AnchorablePaneDockRight;
                 
                // Only a parent that is both an ILayoutGroup and an ILayoutOrientableGroup can be
                // edited in place below.
                var parent = targetPane.Parent;

                if (parent is not Weldalio.LayoutManager.Layout.ILayoutGroup layoutGroup || parent is not Weldalio.LayoutManager.Layout.ILayoutOrientableGroup)
                {
                    // Any other parent, including a null one, hands the new pane to the dock
                    // center to place.
                    Weldalio.LayoutManager.LayoutCenterFactory.Instance.GetSingletonCenter<Weldalio.LayoutManager.IFloatingDockCenter>()
                        .DropToTarget(newPane, targetPane, dropTargetType);
                    return true;
                }

                var parentLayoutGroup = layoutGroup as Weldalio.LayoutManager.Layout.ILayoutGroup;
                // The index is taken before the target is removed, so the new group can take the
                // target's slot.
                var insertIndex = parentLayoutGroup!.IndexOfChild(targetPane);

                var data = targetPane as Weldalio.LayoutManager.Layout.LayoutAnchorablePane;
                // The original sizes are read before either pane is resized, because the new group
                // inherits them.
                var dockWidth = data!.DockWidth;
                var dockHeight = data.DockHeight;
                var isDockWidthStar = dockWidth.IsStar;
                var isDockHeightStar = dockHeight.IsStar;
                
                // A horizontal split happens only when the target's width is star-sized. For
                // example, a 2* target with "widget_left" becomes a horizontal group of width 2*
                // holding the new pane and the target at 1* each, new pane first.
                if (isInsertBeforeMap && isDockWidthStar)
                {
                    var childrenCount = parentLayoutGroup.ChildrenCount;
                    if (dockWidth.IsStar)
                    {
                        newPane.DockWidth = dockWidth;
                    }
                    // The group takes over the target's width and height, so the target's siblings
                    // keep their proportions.
                    var newPaneGroup = new Weldalio.LayoutManager.Layout.LayoutAnchorablePaneGroup
                    {
                        Orientation = System.Windows.Controls.Orientation.Horizontal,

                    };

                    newPaneGroup.DockWidth = dockWidth;
                    newPaneGroup.DockHeight = dockHeight;

                    var newSize = new System.Windows.GridLength(dockWidth.Value / 2, System.Windows.GridUnitType.Star);
                    data.DockWidth = newSize;
                    data.DockHeight = dockHeight;

                    newPane.DockWidth = newSize;
                    newPane.DockHeight = dockHeight;

                    // The target is detached, placed inside the group and then replaced by the
                    // group at its old index.
                    parentLayoutGroup.RemoveChild(targetPane);

                    if (dropTargetType == Weldalio.LayoutManager.Controls.DropTargetType.AnchorablePaneDockLeft)
                    {

                        newPaneGroup.Children.Add(newPane);
                        newPaneGroup.Children.Add(targetPane);
                    }
                    else
                    {
                        newPaneGroup.Children.Add(targetPane);
                        newPaneGroup.Children.Add(newPane);
                    }

                    parentLayoutGroup.InsertChildAt(insertIndex, newPaneGroup);
                }
                else if (!isInsertBeforeMap && isDockHeightStar)
                {
                    var childrenCount = parentLayoutGroup.ChildrenCount;
                    if (dockHeight.IsStar)
                    {
                        newPane.DockHeight = dockHeight;
                    }

                    var newPaneGroup = new Weldalio.LayoutManager.Layout.LayoutAnchorablePaneGroup
                    {
                        Orientation = System.Windows.Controls.Orientation.Vertical
                    };
                    newPaneGroup.DockWidth = dockWidth;
                    newPaneGroup.DockHeight = dockHeight;

                    var newSize = new System.Windows.GridLength(dockHeight.Value / 2, System.Windows.GridUnitType.Star);
                    data.DockHeight = newSize;
                    data.DockWidth = dockWidth;

                    newPane.DockHeight = newSize;
                    newPane.DockWidth = dockWidth;

                    parentLayoutGroup.RemoveChild(targetPane);

                    if (dropTargetType == Weldalio.LayoutManager.Controls.DropTargetType.AnchorablePaneDockTop)
                    {
                        newPaneGroup.Children.Add(newPane);
                        newPaneGroup.Children.Add(targetPane);
                    }
                    else
                    {
                        newPaneGroup.Children.Add(targetPane);
                        newPaneGroup.Children.Add(newPane);
                    }

                    parentLayoutGroup.InsertChildAt(insertIndex, newPaneGroup);
                }
                else
                {


                    // Reached for a left or right drop on a pane whose width is not star-sized, or
                    // for a top or bottom drop on a pane whose height is not star-sized.
                    Weldalio.LayoutManager.LayoutCenterFactory.Instance
                        .GetSingletonCenter<Weldalio.LayoutManager.IFloatingDockCenter>()
                        .DropToTarget(newPane, targetPane, dropTargetType);
                }
                // All three branches count as success; a failure here only surfaces as an
                // exception.
                return true;
            }
            catch (Exception ex)
            {
                // Logged with this method's context; the caller sees false and reports its generic
                // insert error.
                LoggerAi.Error($"[McpPageLayout] 插入异常: {ex}");
                return false;
            }
        }

        /// <summary>
        /// Page and widget positions share the same four drop types; overlay and any unknown value
        /// fall back to AnchorablePaneDockRight.
        /// </summary>
        private Weldalio.LayoutManager.Controls.DropTargetType GetDropTargetType(string position)
        {
            return position.ToLower() switch
            {
                "top" => Weldalio.LayoutManager.Controls.DropTargetType.AnchorablePaneDockTop,
                "bottom" => Weldalio.LayoutManager.Controls.DropTargetType.AnchorablePaneDockBottom,
                "left" => Weldalio.LayoutManager.Controls.DropTargetType.AnchorablePaneDockLeft,
                "right" => Weldalio.LayoutManager.Controls.DropTargetType.AnchorablePaneDockRight,
                "widget_top" => Weldalio.LayoutManager.Controls.DropTargetType.AnchorablePaneDockTop,
                "widget_bottom" => Weldalio.LayoutManager.Controls.DropTargetType.AnchorablePaneDockBottom,
                "widget_left" => Weldalio.LayoutManager.Controls.DropTargetType.AnchorablePaneDockLeft,
                "widget_right" => Weldalio.LayoutManager.Controls.DropTargetType.AnchorablePaneDockRight,
                _ => Weldalio.LayoutManager.Controls.DropTargetType.AnchorablePaneDockRight
            };
        }

        /// <summary>
        /// Unknown values pass through unchanged; left and right use the same words at the page and
        /// widget levels.
        /// </summary>
        private string GetPositionDesc(string position)
        {
            return position.ToLower() switch
            {
                "top" => "顶部",
                "bottom" => "底部",
                "left" => "左侧",
                "right" => "右侧",
                "widget_top" => "上方",
                "widget_bottom" => "下方",
                "widget_left" => "左侧",
                "widget_right" => "右侧",
                "overlay" => "上层叠加",
                _ => position
            };
        }

        /// <summary>
        /// All entries are lowercase, matching the lowered input, and their order is the order
        /// shown in the invalid-position error.
        /// </summary>
        private static readonly string[] PagePositions = new[] { "top", "bottom", "left", "right" };
        /// <summary>
        /// Listing overlay here is what makes it require a targetWidgetId during validation.
        /// </summary>
        private static readonly string[] WidgetPositions = new[] { "widget_top", "widget_bottom", "widget_left", "widget_right", "overlay" };

        /// <summary>
        /// The data key is added only when data is non-null, so responses without data omit it
        /// entirely.
        /// </summary>
        private static JObject CreateSuccessResponse(string pageName, string message, JObject? data = null)
        {
            var response = new JObject
            {
                ["success"] = true,
                ["page"] = pageName,
                ["message"] = message
            };

            if (data != null)
            {
                response["data"] = data;
            }

            return response;
        }

        /// <summary>
        /// Error responses never carry a data key; callers tell the outcome apart by the success
        /// flag.
        /// </summary>
        private static JObject CreateErrorResponse(string pageName, string message)
        {
            return new JObject
            {
                ["success"] = false,
                ["page"] = pageName,
                ["message"] = message
            };
        }

        #endregion
    }
}
