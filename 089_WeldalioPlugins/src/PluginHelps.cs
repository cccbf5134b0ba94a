/*
 * Registers plugin directors at startup and builds plugin widgets for docking layouts.
 * RegistPluguins scans two loaded assemblies for director types and prefab creators, registers
 * them with PluginInfoFactory, and publishes a status callback. CreateFloatCustomWidget and
 * CreateCustomWidget then map a widget key to a plugin ID and create the plugin instance under the
 * pane's GUID. They size and center the layout pane from the director and hand the security to the
 * widget. The static WeldalioContext, set during registration, backs MarkManager and
 * StickyNoteManager.
 */
using Weldalio.Core.Protocols;
using Weldalio.DataVisualization;
using Weldalio.LayoutManager;
using Weldalio.LayoutManager.Layout;
using Weldalio.Plugin.Interface;
using Weldalio.Sdk.ModuleModel;
using PrefabComponent.Plugin.Interface;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace Weldalio.Plugins
{
    public static class PluginHelps
    {
        /// <summary>
        /// The static constructor runs before the first member access, so the table-infrastructure
        /// handler is attached before any registration or widget creation here.
        /// </summary>
        static PluginHelps()
        {
            Weldalio.Table.TableServiceProvider.Instance.InfrastructureInitializing += Weldalio.Widgets.WeldalioTableHelper.InitializeInfrastructure;
        }

        public static readonly string CopyrightText = "Example Vendor Corp.";

        /// <summary>
        /// Scanning runs on the thread pool, and the lines after the await resume on the caller's
        /// synchronization context; the task ends when the directors are registered (B2B's start
        /// registers its own after it). WeldalioContext is set before the await, so it is available at once.
        /// </summary>
        public static async Task RegistPluguins(Weldalio.Context.IWeldalioContext weldalioContext)
        {
            WeldalioContext = weldalioContext;
            // Each call adds another subscription to this static event.
            PluginsManagerCenter.ExceptionEventHandler += PluginsManagerCenter_ExceptionEventHandler;
            List<PluginDirectorBase> plugs = await Task.Run(() =>
            {
                List<PluginDirectorBase> sPlguinDirectors = new();
                try
                {
                    string targerAssemblyName = "Weldalio";
                    // FirstOrDefault yields null when no assembly of this name is loaded; any
                    // exception from the scan lands in the outer catch, and the prefab scan below
                    // still runs. Only concrete classes that implement the interface are kept.
                    var types = ModuleHost.GetTypesByInterfaceFromFile<IPluginDirectorCommon>(AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(asm => asm.GetName().Name.Equals(targerAssemblyName, StringComparison.OrdinalIgnoreCase))).Where(t => typeof(IPluginDirectorCommon).IsAssignableFrom(t) && t.IsClass && !t.IsAbstract);
                    foreach (Type type in types)
                    {
                        // The per-type try makes one failing constructor skip only its own type;
                        // instances that are not PluginDirectorBase are dropped silently.
                        try
                        {
                            if (Activator.CreateInstance(type) is PluginDirectorBase plugDirector)
                            {
                                sPlguinDirectors.Add(plugDirector);
                            }
                        }
                        catch (Exception ex)
                        {
                            Logger.Error("RegistPluguins" + ex.ToString(), true);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error("RegistPluguins" + ex.ToString(), true);
                }
                try
                {
                    string targerAssemblyName = "Garnonex.PrefabLibrary";
                    // Each prefab creator is wrapped in a CommonPrefabMTDirector so it registers
                    // like any other director; with no per-type try here, one failing constructor
                    // ends the rest of this scan.
                    var types = ModuleHost.GetTypesByInterfaceFromFile<IPluginCreator>(AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(asm => asm.GetName().Name.Equals(targerAssemblyName, StringComparison.OrdinalIgnoreCase))).Where(t => typeof(IPluginCreator).IsAssignableFrom(t) && t.IsClass && !t.IsAbstract);
                    foreach (Type type in types)
                    {
                        if (Activator.CreateInstance(type) is IPluginCreator creator)
                        {
                            sPlguinDirectors.Add(new CommonPrefabMTDirector(creator));
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error("RegistPluguins" + ex.ToString(), true);
                }
                // Whatever was collected before a failure is still returned and registered.
                return sPlguinDirectors;
            });
            PluginInfoFactory.RegistPluguin(plugs);
            // The logged count covers both kinds of director together.
            Logger.Info($"RegistPluguins Done! Plugin totoal count: {plugs.Count}", true);
            // Registers GetPluginBusinessesStatus as the status source under the component-library
            // label.
            Sdk.BratenorData.RegistGlobalStatus(new Sdk.BratenorData.GlobalStatus()
            {
                func = GetPluginBusinessesStatus,
                statusNameList = new List<string> { "组件库" }
            });
        }

        /// <summary>
        /// Builds a 64×48 vector-only icon for the drawing key, with a black drop shadow cast
        /// down-right (direction 315, depth 6).
        /// </summary>
        public static UI.Controls.WeldalioIconConst CreatePluginDisplayIcon(string drawingKey)
        {
            var icon = new UI.Controls.WeldalioIconConst(drawingKey)
            {
                SizePattern = UI.Controls.IconSizePattern.OnlyDrawingVector,
                Width = 64,
                Height = 48,
                Stretch = Stretch.None,
                Effect = new DropShadowEffect
                {
                    Color = Colors.Black,
                    Direction = 315,
                    ShadowDepth = 6,
                    Opacity = UI.OpacityKeys.Opacity3,
                }
            };
            return icon;
        }

        /// <summary>
        /// Reports at most eleven exceptions per event: count is checked before it grows, so items
        /// 0 to 10 are sent and the method returns when count reaches 11.
        /// </summary>
        private static void PluginsManagerCenter_ExceptionEventHandler(ErrorEventArgs errorEventArgs)
        {
            int count = 0;
            foreach (var ex in errorEventArgs.Exceptions)
            {
                if (count > 10)
                    return;
                Sdk.Apm.StatisticApmCenter.Instance.GenerateWidgetApmInfo(new Sdk.Apm.WidgetStatisticInfo()
                {
                    WidgetName = nameof(PluginsManagerCenter),
                    Business = nameof(PluginsManagerCenter_ExceptionEventHandler),
                    Message = "PluginsManagerCenter Cast Failed",
                }, ex);
                count++;
            }
        }

        /// <summary>
        /// Returns the business itself when it implements the interface, otherwise the
        /// MTPluginContent of an ICustomBusiness when that does, else null; a null business also
        /// falls through to null.
        /// </summary>
        public static TBusinessInterface GetInterface<TBusinessInterface>(this IPluginBusiness business) where TBusinessInterface : class
        {
            if (business is TBusinessInterface interfaceT)
                return interfaceT;
            if (business is ICustomBusiness customBusiness && customBusiness.MTPluginContent is TBusinessInterface content)
                return content;
            return null;
        }

        /// <summary>
        /// Set by RegistPluguins and read by MarkManager and StickyNoteManager.
        /// </summary>
        internal static Weldalio.Context.IWeldalioContext WeldalioContext { get; private set; }

        /// <summary>
        /// Null until RegistPluguins has set WeldalioContext.
        /// </summary>
        internal static Weldalio.Context.IMarkManager MarkManager => WeldalioContext?.GetInterface<Weldalio.Context.IMarkManager>();

        /// <summary>
        /// Like MarkManager, null until a context has been set.
        /// </summary>
        internal static Weldalio.Context.IStickyNoteManager StickyNoteManager => WeldalioContext?.GetInterface<Weldalio.Context.IStickyNoteManager>();

        /// <summary>
        /// Once the floating dock holds this many children, CreateFloatCustomWidget creates nothing
        /// and returns null.
        /// </summary>
        private const int MaxDropInAnchorableCount = 15;

        /// <summary>
        /// Returns null when the float limit is reached or pluginInfo is null; otherwise it floats
        /// a new pane, adds a cost badge when the widget exposes IPluginBaseInfo, reports the
        /// action, and returns the widget, which may itself be null.
        /// </summary>
        public static UIElement CreateFloatCustomWidget(IPluginInfo pluginInfo, bool startDrag = true)
        {
            var floatingdockCenter = LayoutCenterFactory.Instance.GetSingletonCenter<IFloatingDockCenter>();
            var dockingpoolCenter = LayoutCenterFactory.Instance.GetSingletonCenter<IDockingPoolCenter>();
            if (floatingdockCenter.FloatChildrenCount() < MaxDropInAnchorableCount)
            {
                if (pluginInfo is not null)
                {
                    var layoutpluginOrWidget = new LayoutAnchorable() { ContentId = pluginInfo.Director.PluginID, Title = pluginInfo.Director.FriendlyName, CanClose = false };
                    // The pane is passed in so CreateCustomWidget can set its ContentId, GUID,
                    // title and floating size before it is floated.
                    var widgetContent = CreateCustomWidget(pluginInfo.Director.PluginID, layoutpluginOrWidget, Sdk.Helpers._Security);
                    layoutpluginOrWidget.Content = widgetContent;
                    // Floating comes before the header lookup; a null header panel only skips the
                    // cost badge.
                    floatingdockCenter.FloatLayoutContentWidthStarDrag(layoutpluginOrWidget, startDrag);

                    //当为插件时添加积分信息显示
                    var headerPanel = layoutpluginOrWidget.GetHeaderPanel();
                    if (headerPanel is not null)
                    {
                        if (widgetContent is IPluginBaseInfo baseInfo)
                        {
                            var pluginCostDisplayDockPanel = new System.Windows.Controls.DockPanel() { Height = 18, Margin = new System.Windows.Thickness(0, 3, 0, 0) };
                            //icon
                            var icon = new UI.Controls.WeldalioIconConst("DrawingGroup.PluginCost")
                            {
                                SizePattern = UI.Controls.IconSizePattern.OnlyDrawingVector,
                                Width = 26,
                                Height = 16,
                                Stretch = Stretch.None,
                                VerticalAlignment = VerticalAlignment.Center,
                                Margin = new System.Windows.Thickness(0),
                            };

                            //积分
                            var pluginCost = new System.Windows.Controls.TextBlock() { Text = "<" + baseInfo.PluginCost.ToString() + ">", VerticalAlignment = VerticalAlignment.Center, FontSize = 12, Margin = new System.Windows.Thickness(0) };

                            // Example: a PluginCost of 5 shows as the text <5> beside the cost
                            // icon.
                            pluginCostDisplayDockPanel.Children.Add(icon);
                            pluginCostDisplayDockPanel.Children.Add(pluginCost);

                            headerPanel.Children.Add(pluginCostDisplayDockPanel);
                        }
                    }

                    // Sends a usage action carrying the component-library label and the plugin's
                    // friendly name.
                    Weldalio.Sdk.WeldalioBratenor.Current.SendActionNew(24945, Weldalio.Sdk.WeldalioBratenor.NoneKey, Weldalio.Sdk.WeldalioBratenor.LeftButtonDown, new string[] { "组件库", pluginInfo.Director.FriendlyName });

                    return widgetContent;
                }
            }
            return null;
        }

        /// <summary>
        /// Normalizes the key to a plugin ID, then dispatches: the chart-group ID and the
        /// stock-recommend key get their own builders, and every other ID goes through
        /// CreateCustomNormalWidget.
        /// </summary>
        public static UIElement CreateCustomWidget(string key, LayoutContent layoutContent, Core.Security targetSecurity)
        {
            var pluginID = WidgetKeyToPluginID(key);
            layoutContent.ContentId = pluginID;
            //新建插件,设置插件实例ID   
            if (string.IsNullOrEmpty(layoutContent.PluginGuid) && !(_listUseCommonSettingsFloatPluginsID.Contains(pluginID)))
            {
                // A pane without a GUID gets a new one, except for IDs in
                // _listUseCommonSettingsFloatPluginsID, which are left without one.
                layoutContent.PluginGuid = CreateUniquelyIdentifies();
            }

            // Example: the key MiniChartGroupWidget converts to MiniChartGroupMT and is handled
            // here.
            if ("MiniChartGroupMT".Equals(pluginID))
            {
                return CreateCustomMinichartGroupWidget(layoutContent, targetSecurity);
            }
            //指标推荐单列出来了特殊处理
            if (WidgetKeys.SelfStockRecommend.Equals(key))
            {
                // This check uses the raw key, and ContentId is set back to it in place of the
                // converted ID.
                layoutContent.ContentId = key;

                var widget = ModuleHost.CreateWidget(WidgetKeys.SelfStockRecommend);
                // A null widget from ModuleHost returns null before any security is applied.
                if (widget == null)
                    return null;
                SetCustomWidget(widget, targetSecurity);
                return widget;
            }

            return CreateCustomNormalWidget(pluginID, layoutContent, targetSecurity);
        }


        /// <summary>
        /// Returns a fresh GUID string on each call, used as a plugin instance ID.
        /// </summary>
        public static string CreateUniquelyIdentifies()
        {
            return Guid.NewGuid().ToString();
        }

        /// <summary>
        /// The as-casts below are dereferenced directly, so the created MiniChartGroupMT plugin
        /// must implement both settable interfaces; isTrend only feeds the chart GUID, and the
        /// chart types are always set to trend color.
        /// </summary>
        public static UIElement CreateCustomMinichartGroupWidget(LayoutContent layoutContent, Core.Security targetSecurity, bool isTrend = true)
        {
            const string defaultPriewPageName = "CustomChartGroup";
            //新建插件,设置插件实例ID
            if (string.IsNullOrEmpty(layoutContent.PluginGuid))
            {
                layoutContent.PluginGuid = CreateUniquelyIdentifies();
            }

            // The GUID is set first so the plugin is created under it and the chart tag is derived
            // from it.
            var plugin = Plugin.Interface.PluginInfoFactory.CreatePlugin("MiniChartGroupMT", layoutContent.PluginGuid);
            (plugin as Sdk.IChartGuidSettable).PriewPageName = defaultPriewPageName;
            (plugin as Sdk.IChartGuidSettable).ChartPointsTag = Sdk.Helpers.GetChartGuid(defaultPriewPageName, layoutContent.PluginGuid, isTrend);
            (plugin as IChangeTrendCanldeSettable).CurrentChartTypes = Sdk.ChartGroupBarTypes.TrendColor;
            UIElement widget = plugin as UIElement;

            SetLayoutFloating(layoutContent, plugin.Director);
            SetCustomWidget(widget, targetSecurity);

            return widget;
        }

        #region Private
        /// <summary>
        /// Returns null when the factory creates nothing, before the pane is touched; otherwise it
        /// sizes the pane and finishes in CreateCustomNormalWidgetBase.
        /// </summary>
        public static UIElement CreateCustomNormalWidget(string pluginKey, LayoutContent layoutContent, Core.Security targetSecurity)
        {
            var businessInstance = Plugin.Interface.PluginInfoFactory.CreatePlugin(pluginKey, layoutContent.PluginGuid);
            if (businessInstance is null)
            {
                return null;
            }

            // For these two IDs only, IsgotoMainWindow is set when the instance implements
            // IGotoMainWindow.
            if ("FavoriteBlockMT".Equals(businessInstance.Director.PluginID) || "HkHot24HMT".Equals(businessInstance.Director.PluginID))
            {
                if (businessInstance is IGotoMainWindow)
                    (businessInstance as IGotoMainWindow).IsgotoMainWindow = true;
            }

            SetLayoutFloating(layoutContent, businessInstance.Director);

            return CreateCustomNormalWidgetBase(businessInstance, targetSecurity);
        }

        private static UIElement CreateCustomNormalWidgetBase(IPluginBusiness pluginBusiness, Core.Security targetSecurity)
        {

            // The bid-ask board gets its field set from the current token: level2 when
            // IsLevel2ExHS holds, otherwise level1.
            if (pluginBusiness.Director.PluginID == "NewBidAskBoardMT")
            {
                if (pluginBusiness is ISetFields)
                {
                    if (Core.Auth.V1.AuthTokenExtension.IsLevel2ExHS(Sdk.NewProtocol.CurrentToken.AuthPassport))
                    {
                        (pluginBusiness as ISetFields).SetFields("level2");
                    }
                    else
                    {
                        (pluginBusiness as ISetFields).SetFields("level1");
                    }
                }
            }

            // A business that is not a UIElement yields null here, and SetCustomWidget ignores
            // null.
            SetCustomWidget(pluginBusiness as UIElement, targetSecurity);
            return pluginBusiness as UIElement;
        }

        /// <summary>
        /// Security is applied only to ISecuritySettable widgets and only when non-null, so a null
        /// security leaves the widget's own; any Widget goes into the InLayout cast group.
        /// </summary>
        private static void SetCustomWidget(UIElement uiElement, Core.Security targetSecurity)
        {
            if (uiElement is null)
                return;
            if (uiElement is Context.ISecuritySettable securitySettable && targetSecurity != null)
            {
                securitySettable.Security = targetSecurity;
            }
            if (uiElement is Widget widget)
            {
                widget.CastGroup = WidgetGroups.InLayout;
            }
        }

        private static void SetLayoutFloating(LayoutContent layoutContent, IPluginDirectorCommon pluginDirectorCommon)
        {
            layoutContent.Title = pluginDirectorCommon.FriendlyName;
            // The floating height is the director's default height plus 24; the width is the
            // default width.
            layoutContent.FloatingHeight = pluginDirectorCommon.DefaultSize.Height + 24;
            layoutContent.FloatingWidth = pluginDirectorCommon.DefaultSize.Width;
            if (Application.Current.MainWindow.IsLoaded)
            {
                var transform = Application.Current.MainWindow.PointToScreen(new Point(0, 0));
                // PointToScreen gives physical pixels, and dividing by dpi_scale returns to layout
                // units; for example, a screen origin of (300, 150) at scale 1.5 becomes (200,
                // 100).
                var dpi_scale = Util.OS.dpi_scale;
                //这里需要注意dpi变换
                var position = new Point(transform.X / dpi_scale, transform.Y / dpi_scale);
                // Example: window left 200, width 1000, default width 400 gives left = 200 + 500 −
                // 200 = 500.
                layoutContent.FloatingLeft = position.X + Application.Current.MainWindow.ActualWidth / 2 - pluginDirectorCommon.DefaultSize.Width / 2;
                // Example: window top 100, height 800, default height 370 gives top = 100 + 400 −
                // 200 = 300.
                layoutContent.FloatingTop = position.Y + Application.Current.MainWindow.ActualHeight / 2 - (pluginDirectorCommon.DefaultSize.Height + 30) / 2;//这行明显是临时兼容浮动窗和title
            }
        }

        /// <summary>
        /// IDs whose panes are not given a fresh GUID in CreateCustomWidget.
        /// </summary>
        private static readonly List<string> _listUseCommonSettingsFloatPluginsID = new List<string>() { "WeituoDetailMTPluginMT" };
        /// <summary>
        /// Widget keys mapped straight to plugin IDs; keys not listed here fall to the suffix rule.
        /// </summary>
        private static readonly Dictionary<string, string> _oldWidgetKeyConvertToPluginID = new() { { "FavoriteBlockPage", "FavoriteBlockMT" }, { "NewTradingHistory", "TradingHistoryMT" }, { "NewWatchWidget", "NewWatchMT" }, { "IntelligentDiagnosisPage", "IntelligentDiagnosisMT" }, { "MiniChartGroupWidget", "MiniChartGroupMT" } };
        /// <summary>
        /// Example: NewWatchWidget becomes NewWatchMT from the table, HotBlock becomes HotBlockMT,
        /// and HotBlockMT stays unchanged; a null key throws from the dictionary lookup.
        /// </summary>
        private static string WidgetKeyToPluginID(string key)
        {
            if (_oldWidgetKeyConvertToPluginID.TryGetValue(key, out var newKey))
                key = newKey;
            else if (!key.EndsWith("MT"))
                key += "MT";
            return key;
        }

        /// <summary>
        /// Yields one name_count line per non-null entry and nothing when the dictionary is null.
        /// The count starts at the number of weak references and drops for each live
        /// ICustomBusiness outside a docking layout, so dead references still count. The name is
        /// the first live instance's FriendlyName. Example: three references, one dead and one live
        /// floating, give name_2.
        /// </summary>
        internal static IEnumerator<string> GetPluginBusinessesStatus()
        {
            if (PluginsManagerCenter.PluginBusinessesDic is null)
                yield break;
            foreach (var pair in PluginsManagerCenter.PluginBusinessesDic.Values)
            {
                if (pair is not null)
                {
                    var dockingCount = pair.Count;
                    var pluginName = string.Empty;
                    foreach (var weak in pair)
                    {
                        if (weak.TryGetTarget(out var businessInstance))
                        {
                            if (businessInstance is ICustomBusiness customBusiness && !customBusiness.IsDockingLayout)
                                dockingCount--;
                            if (string.IsNullOrEmpty(pluginName))
                                pluginName = businessInstance.Director.FriendlyName;
                        }
                    }

                    string info = $"{pluginName}_{dockingCount}";

                    yield return info;
                }
            }
        }
        #endregion
    }
}
