/*
 * Keeps a process-wide list of weakly held capability providers and sends the current tool context
 * over PipeServiceHost once changes have been quiet for 500 ms. Register and Unregister edit the
 * list under _lock and prune dead weak references, then restart the debounce timer. The timer
 * callback moves to the WPF UI thread. It reads the selected tab's page tools and the tools of
 * visible component providers, and sends them with the fixed global tool names and a rising
 * version number.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using Weldalio.Context.Interface.MCP;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Core.Protocols;

namespace Product.Voyager
{
    /// <summary>
    /// 全局工具上下文聚合器、运行时向客户端推送工具上下文的核心引擎。
    /// 维护 IMcpCapabilityProvider 快照注册表，当注册表发生变化时
    /// 通过 PipeServiceHost 推送最新的工具列表。
    /// </summary>
    public static class McpToolContextAggregator
    {
        /// <summary>
        /// Global tool names sent unchanged with every push, next to the page and component tools.
        /// </summary>
        private static readonly string[] _globalTools =
        {
            "searchStock",          // 股票搜索
            "marketOverview",       // 市场宏观分析

            "open",                 // 打开应用功能
            "searchInformation",    // 资讯搜索

            "inspectPage",          // 感知工具：扫描主界面交互域
            "executeUIAction",      // 行动工具：执行交互

            "manageSector",         // 板块管理
            "updateSectorStocks",   // 板块股票数据更新

            "smartStockSelection",  // 智能选股
            "manageNumberMark",     // 数字标记
            "manageColorMark",      // 颜色标记
            "manageStickyNote",     // 便签备忘

            "widgetLayout",         // 调整布局
        };

        // 静态注册表：永不持有提供者的强引用，只持有弱引用。
        // 业务窗口关闭后其实例被 GC 回收，注册表中对应的弱引用目标自动失效。
        private static readonly List<WeakReference<IMcpCapabilityProvider>> _registry = new List<WeakReference<IMcpCapabilityProvider>>();
        /// <summary>
        /// Guards every read and write of _registry; GetComponentTools copies the live providers
        /// under it and calls into them only after releasing it.
        /// </summary>
        private static readonly object _lock = new object();

        // 防抖定时器：确保无论是加载多个图表，还是打开或关闭多个界面，
        // 系统都会在一次动作完成后的 500 毫秒平静期后，统一只向 LLM 推送一次最新的工具规则。
        private static Timer? _debounceTimer;

        /// <summary>
        /// 注册一个服务快照提供者。在提供者的构造函数中调用。
        /// 同时清理注册表中已 GC 回收的弱引用条目。
        /// </summary>
        public static void Register(IMcpCapabilityProvider provider)
        {
            lock (_lock)
            {
                // 顺带清理已失效的 WeakReference 条目，保持注册表整洁
                _registry.RemoveAll(r => !r.TryGetTarget(out _));
                // 避免重复添加同一实例
                if (!_registry.Any(r => r.TryGetTarget(out var p) && p == provider))
                {
                    // The duplicate check compares by reference, so registering the same instance
                    // twice leaves one entry but still schedules a push.
                    _registry.Add(new WeakReference<IMcpCapabilityProvider>(provider));
                }
            }
            NotifyChanged();
        }

        /// <summary>
        /// 注销一个服务快照提供者。
        /// 传入 null 时等价于仅清理已失效的弱引用（用于全局触发器）。
        /// </summary>
        public static void Unregister(IMcpCapabilityProvider? provider)
        {
            lock (_lock)
            {
                // An entry is removed if its target was collected or is this provider; with null,
                // no live target equals it, so only dead entries go.
                _registry.RemoveAll(r => !r.TryGetTarget(out var p) || p == provider);
            }
            NotifyChanged();
        }

        public static void NotifyChanged()
        {
            // Disposing the pending timer and starting a new one-shot 500 ms timer collapses a
            // burst into one push: calls at 0, 200 and 400 ms give a single Push at about 900 ms.
            _debounceTimer?.Dispose();
            _debounceTimer = new System.Threading.Timer(_ => Push(), null, 500, System.Threading.Timeout.Infinite);
        }

        private static void Push()
        {
            // If the pipe server is not started, this push is dropped; only a later NotifyChanged
            // schedules another.
            if (!PipeServiceHost.Instance.IsStarted) return;

            try
            {
                // 提取当前活跃 Tab 的工具（统一必须通过 WPF UI 线程读取）
                Application.Current?.Dispatcher?.BeginInvoke(new Action(() =>
                {
                    try
                    {
                    // Inside the dispatcher callback so the selected tab and providers are read on
                    // the UI thread; the outer try does not reach here, so this callback catches
                    // its own.
                    var pageTools = GetPageTools();

                    // 提取当前活跃图表的组件工具（从注册表读取）
                    var components = GetComponentTools();

                    // 通过 PipeServiceHost 推送工具上下文
                    PipeServiceHost.Instance.SendMcpToolContextAsync(
                        _globalTools,
                        pageTools,
                        components,
                        ++_version
                    );

                    // _version is incremented only inside this UI-thread callback, so the first
                    // push logs v=1 and each later one is one higher.
                    Logger.Info($"[McpToolContext] pushed v={_version} page={pageTools.Length} components={components.Count}", true);
                    }
                    catch (Exception ex)
                    {
                        Logger.Error($"[McpToolContext] Push error: {ex.Message}", true);
                    }
                }));
            }
            catch (Exception ex)
            {
                Logger.Error($"[McpToolContext] Push error: {ex.Message}", true);
            }
        }

        /// <summary>
        /// 获取当前应用主窗口的活跃 LayoutTab 页面级工具列表（ILayoutTab 走快照路径）。
        /// </summary>
        private static string[] GetPageTools()
        {
            // A null anywhere from the product host to the tab control falls through to an empty
            // page tool list; a selected tab counts only if it implements IMcpCapabilityProvider.
            var activeTab = ModuleHost.Product?.MainWidget?.LayoutTab?.SelectedItem;

            if (activeTab is IMcpCapabilityProvider pageProvider)
                return pageProvider.GetMcpTools();

            return Array.Empty<string>();
        }

        /// <summary>
        /// 获取当前活跃图表的组件级工具快照（IMcpGetDataInterface 走快照路径）。
        /// 扫描注册表，仅保留 IsCanVisble 的组件，每个 ComponentName 只取第一个工具列表。
        /// </summary>
        private static Dictionary<string, object?> GetComponentTools()
        {
            var result = new Dictionary<string, object?>();

            List<IMcpCapabilityProvider> providers;
            lock (_lock)
            {
                providers = _registry
                    .Select(r => r.TryGetTarget(out var p) ? p : null)
                    .Where(t => t != null)
                    .ToList()!;
            }

            // Only visible data providers are kept and grouped by ComponentName; registration
            // order decides which member of a group comes first.
            var iwidgets = providers.OfType<IMcpGetDataInterface>()
                .Where(w => w.IsCanVisble)
                .GroupBy(w => w.ComponentName);

            foreach (var group in iwidgets)
            {
                // Tools come from the group's first member, while componentId lists every member:
                // two visible providers named "kline" with ids A and B give result["kline"] = {
                // componentId = [A, B], tools = first's tools }.
                var tools = ((IMcpCapabilityProvider)group.First()).GetMcpTools();
                // If the first member returns no tools, the whole group is left out, even if later
                // members have some.
                if (tools.Length > 0)
                    result[group.Key] = new { componentId = group.Select(w => w.ComponentId).ToArray(), tools };
            }

            return result;
        }

        private static int _version;
    }
}
