/*
 * Hosts a market cloud map (a treemap of stocks) inside a plugin frame and connects it to
 * settings, telemetry, security broadcasting, a screenshot share window and an action interface
 * that answers in JSON. Control events update the persisted color and area field ids and send
 * WeldalioBratenor actions; clicks cast the clicked security to other businesses, and
 * double-clicks jump to the quotation page. The screenshot path requests index data, captures
 * RenderGrid, and opens a window that can publish the image, copy it or save it to the desktop.
 * Actions read the tree, report status, change fields or the icon switch, and navigate the
 * breadcrumb, all answering with a success/error JObject.
 */
using ModuleModel = Weldalio.Sdk.ModuleModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using System.IO;
using System.Windows;
using Weldalio.Sdk;
using Weldalio.Plugin.Interface;
using Weldalio.Util;
using Weldalio.DataModel.Business;
using Weldalio.Core;
using Weldalio.Context.Interface;
using Weldalio.Api.Quotes;
using Weldalio.DataVisualization;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System.Windows.Media;
using System.Drawing;
using Weldalio.Sdk.Util;
using Rect = System.Drawing.Rectangle;
using Weldalio.Sdk.LgtPublish;
using Weldalio.DataVisualization.Component.UniversalComponent.DrawLineTool;
using Weldalio.Sdk.Misc;
using static Weldalio.UI.Theme;
using System.Windows.Data;
using System.Windows.Controls;
using PrefabComponent.UI;
using Weldalio.UI.Attach;
using System.Windows.Interop;
using System.Windows.Input;
using Weldalio.Context;
using PrefabComponent.ViewModel;
using PrefabComponent.Model;
using Weldalio.Context.Interface.MCP;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System.Collections.Generic;
using PageNames = Weldalio.Context.Misc.PageNames;
using Weldalio.Plugins.Controls;
using WeldalioBratenor = Weldalio.Sdk.WeldalioBratenor;
using OS = Weldalio.Util.OS;

namespace Weldalio.Plugins
{
    public partial class MarketCloudMapMTPlugin : MTPluginBase<MarketCloudMapMTOptions,MarketCloudMapMTGeneralSettings,MarketCloudMapMTSecureSettings>, IMcpComponentInstance, IMcpGetDataInterface
    {
        /// <summary>
        /// View model shared by the event handlers, the actions and the data feed; Loaded,
        /// StartDataFeed, StopDataFeed and the setter actions dereference it directly, so it must
        /// be assigned before any of them run.
        /// </summary>
        MarketCloudMapViewModel _viewModel;

        /// <summary>
        /// Map control whose Content grid is the screenshot source and which mirrors the color and
        /// area selections pushed into the view model.
        /// </summary>
        MarketCloudMap _control;
        /// <summary>
        /// Grid returned by RenderGrid while no map control exists.
        /// </summary>
        Grid? _loadingGrid;
        /// <summary>
        /// Loading indicator whose Visibility AddTitleBar binds to the tree data, so it must be
        /// created before AddTitleBar runs.
        /// </summary>
        Widgets.LoadingTip? _loadingTip;

        /// <summary>
        /// Grid that gets captured: the loading grid while _control is null, otherwise the
        /// control's Content cast to Grid, which yields null when that content is not a Grid.
        /// </summary>
        private Grid? RenderGrid
        {
            get
            {
                if (_control== null)
                    return _loadingGrid;
                return _control.Content as Grid;
            }
        }
        /// <summary>
        /// Restores the persisted state once the plugin loads: the icon switch first, then for area
        /// and color a QuoteField built from the stored id with an empty name, pushed to the view
        /// model before the control, the same order the color and area actions use.
        /// </summary>
        private void MarketCloudMapMTPlugin_Loaded(object sender, RoutedEventArgs e)
        {
            _viewModel.IsShowAppIcon = IsShowIcon;
            var select_area = new QuoteField(SelectAreaId, "", FieldDataType.String, TradeClass.Intraday);
            _viewModel.SetAreaSelectId(select_area);
            _control.SelectAreaItem(select_area);
            var select_color = new QuoteField(SelectColorId, "", FieldDataType.String, TradeClass.Intraday);
            _viewModel.SetColorSelectId(select_color);
            _control.SelectColorItem(select_color);

        }
        /// <summary>
        /// Persists the chosen color or area field id (each setter saves immediately) and builds a
        /// telemetry label "prefix.SelectedName" for color, area or market; market picks are only
        /// reported, not stored.
        /// </summary>
        private void SelectedEventHandler(object sender, SelectedEvent e)
        {
            string bratenor_event = string.Empty;
            if (e.Type == ComboxType.Color)
            {
                SelectColorId = e.DataId.FieldID;
                bratenor_event = $"大盘云图_颜色.{e.SelectedName}";
            }
            else if (e.Type == ComboxType.Area)
            {
                SelectAreaId = e.DataId.FieldID;
                bratenor_event = $"大盘云图_面积.{e.SelectedName}";
            }
            else if (e.Type == ComboxType.Market)
            {
                bratenor_event = $"大盘云图_分类.{e.SelectedName}";
            }
            // Sent for every selection; a type matching none of the three branches is reported
            // with an empty label.
            WeldalioBratenor.Current.SendActionNew(28890, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, bratenor_event);
        }
        
        /// <summary>
        /// Parses the double-clicked node's Tag as a security and, when it is valid, switches the
        /// main widget to the quotation page before executing the keyboard-elf command on the main
        /// window with that security.
        /// </summary>
        private void DoubleClickEventHandle(object sender, DoubleClickEvent e)
        {
            var code = new KeyboardElfResultCastArgs() { new_security = Security.FromString(e.NodeData.Value.NodeModel.Tag.ToString()) };
            if (!Security.IsNullOrBad(code.new_security))
            {
                ModuleModel.ModuleHost.Product.MainWidget.GotoPage(PageNames.QuotationPage);
                ConsoleCommands.keyboard_elf_result_cast.command.Execute(code, Application.Current.MainWindow);
            }
        }
        /// <summary>
        /// Parses the clicked node's Tag as a security and, when valid, wraps it in
        /// PluginSecurityArgs and sends it through CastMessage, which forwards it to all
        /// businesses.
        /// </summary>
        private void ClickEventHandle(object sender, ClickEvent e)
        {
            var code = Security.FromString(e.NodeData.Value.NodeModel.Tag.ToString());
            if (!Security.IsNullOrBad(code))
            {
                var args = new PluginSecurityArgs(this, PluginSecurityArgs.ConditionCallBack)
                {
                    CastSecurity = code
                };
                this.CastMessage(args);
            }
        }
        /// <summary>
        /// Reports the language change as handled without reloading any text; the localized strings
        /// below are fixed when the plugin is built.
        /// </summary>
        public override bool LanguageChangedEvent(Type managerType, object sender, EventArgs e)
        {
            return true;
        }
        /// <summary>
        /// Forwards only PluginSecurityArgs to every business; any other message type is dropped
        /// here.
        /// </summary>
        public override void CastMessage(PluginMessageArgs args)
        {
            if (args is PluginSecurityArgs)
            {
                PluginsManagerCenter.CastToAllBusinesses(args);
            }
        }
        /// <summary>
        /// Market switches need no action here; the map keeps its current data.
        /// </summary>
        public override void MarketChanged(string market)
        {

        }

        /// <summary>
        /// Incoming plugin messages are ignored.
        /// </summary>
        public override void ReceviceMessage(PluginMessageArgs args)
        {
        }

        public override int PluginCost { get; } = 80000;
        public override bool isLogicSealMember { get; set; } = false;

        #region 截图分享
        /// <summary>
        /// Screenshot helper: DoShareScreenShotAsync first asks it for index data sized to the grid
        /// width, then has it render the grid into a bitmap.
        /// </summary>
        ScreenShotModel ShootModel { get; } = new ScreenShotModel();
        /// <summary>
        /// These get-only properties are localized once when the instance is built, so later
        /// language changes do not update the tip texts.
        /// </summary>
        string PublishFailedText { get; } = Languages.GetCurrentLanguageText("发布失败，请联系客服！");
        string PublishSuccessText { get; } = Languages.GetCurrentLanguageText("分享成功，可在我的帖子查看");
        string UploadImageFailedText { get; } = Languages.GetCurrentLanguageText("图片上传失败，请联系客服！");
        string NetworkOrSyntaxErrorText { get; } = Languages.GetCurrentLanguageText("网络异常，请稍后再试");
       
        /// <summary>
        /// Publishes the captured bitmap as a post. Guests are sent to registration and nothing is
        /// uploaded; otherwise the image is uploaded to get a URL, a request is built around that
        /// URL and posted, and the returned status chooses the outcome: a network tip, closing the
        /// share window and running the suspended or phone-link flow, a success tip, or a generic
        /// failure tip.
        /// </summary>
        private async Task PuhlishScreenShootAsync(System.Windows.Media.Imaging.BitmapSource bitmap, FrameworkElement element, System.Windows.Window window)
        {
            //游客登录
            if (NewProtocol.CurrentToken.IsGuest)
            {
                Helpers.wechart_reg();
                return;
            }
            // An empty or null URL means the upload failed, and the method stops before any
            // publish request is made.
            string imageurl = await LgtPublishManager.GetUploadBase64ImageUrlAync(bitmap);
            if (string.IsNullOrEmpty(imageurl))
            {
                this.ShowTip(element, UploadImageFailedText);
                return;
            }
            // The post is tied to a fixed security code and carries the single uploaded image URL
            // in its image array.
            var request = LgtPublishManager.MakeRequestLgtPublishBody(new Security("USHI1A0001"), 3, "今日大盘云图", new string[] { imageurl });
            var dataResultStatus = await LgtPublishManager.PulishToLgtAsync(request);
            if (dataResultStatus == LgtPublishStatus.ServerInnerError)
            {
                this.ShowTip(element, NetworkOrSyntaxErrorText);
                return;
            }
            // For account and phone-link problems the share window is closed first so the
            // follow-up dialog is not hidden behind it.
            if (dataResultStatus == LgtPublishStatus.AccountBaned)
            {
                window.Close();
                new UserAuthSuspended().Execute(-16);
            }
            else if (dataResultStatus == LgtPublishStatus.PhoneAuthFailed)
            {
                window.Close();
                new UserAuthPhoneNumLinked().Execute(-99);
            }
            else if (dataResultStatus == LgtPublishStatus.PublishedSucess)
            {
                ShowTip(element, PublishSuccessText, "DrawingGroup.SuccessTip");
                // Disables the clicked share button after a successful publish so the same
                // screenshot cannot be posted twice from this window.
                element.IsEnabled = false;
                WeldalioBratenor.Current.SendActionNew(25165, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, "大盘云图","截图", "分享成功");
            }
            else
            {
                this.ShowTip(element, PublishFailedText);
            }

        }
        /// <summary>
        /// Shows a small tip below the given element with no offset and no operation button; the
        /// icon defaults to the failure icon and the tip closes itself after duration (3 by
        /// default).
        /// </summary>
        private void ShowTip(FrameworkElement element, string text,string iconKey="DrawingGroup.FailureTip", int duration = 3)
        {
            MildTip tip = new MildTip(element)
            {
                Text = text,
                Offset = (0, 0),//距目标控件的偏移量
                IconGeometryKey = iconKey,
                OperationButton = null,
                CornerRadius = new CornerRadius(2),
                BorderThickness = new Thickness(1),
                AutoCloseDuration = duration,
                DirectionType = DirectionType.Bottom,
            };
            tip.OpenTip();
        }
        /// <summary>
        /// Builds the screenshot share window without showing it: the image fills the top and a
        /// 40-high bar at the bottom holds the download, copy and share buttons. The caller is
        /// responsible for calling Show.
        /// </summary>
        private WeldalioWindow MakeShareWindow(BitmapSource source)
        {
            WeldalioWindow window = new WeldalioWindow(true, false) { Topmost = false };
            // Runs after Show, when SizeToContent.WidthAndHeight from below has already applied;
            // switching to Manual lets the explicit size take effect. Example: a 1000x600 bitmap
            // gives a 700x420 window, and on a 1920x1040 working area at dpi_scale 1.5
            // (1280x693.33 in units) Left = (1280-700)/2 = 290 and Top = (693.33-420)/2 ≈ 136.7.
            window.Loaded += (s, e) =>
            {
                var window = s as WeldalioWindow;
                window.SetTitleContent(Languages.GetCurrentLanguageText("截图分享"));
                window.SizeToContent = SizeToContent.Manual;
                window.Width = source.Width * 0.7;
                window.Height = source.Height * 0.7;
                // Screen working areas are in physical pixels, so every coordinate is divided by
                // OS.dpi_scale before being compared with the window's device-independent size.
                Rect rect = System.Windows.Forms.Screen.FromPoint(System.Windows.Forms.Cursor.Position).WorkingArea;
                window.Left = rect.Left / OS.dpi_scale + (rect.Width / OS.dpi_scale - window.Width) / 2;
                window.Top = rect.Top / OS.dpi_scale + (rect.Height / OS.dpi_scale - window.Height) / 2;
            };

            DockPanel dock = new DockPanel() { LastChildFill = true };
            DockPanelExtension.SetBackgroundKey(dock, BrushKeys.F1);
            System.Windows.Controls.Image image = new System.Windows.Controls.Image()
            {
                Source = source,
                Stretch = Stretch.Fill,
            };
            DockPanel button_dock = new DockPanel()
            {
                Height = 40,
                LastChildFill = false,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Bottom,
            };
            DockPanelExtension.SetBackgroundKey(button_dock, BrushKeys.F1);
            // The button bar is added before the image because with LastChildFill the last child,
            // the image, takes all remaining space.
            DockPanelExtension.AddChild(dock, button_dock, Dock.Bottom);
            DockPanelExtension.AddChild(dock, image, Dock.Top);

            var button = new WeldalioFuncSecodaryBoardButton()
            {
                Content = Languages.GetCurrentLanguageText("分享至上证指数论股堂"),
                Size = WidgetSize.Small,
                MinWidth = 120,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Right,
                Margin = new Thickness(0, 0, 8, 0),
            };
            // Telemetry is sent after the publish attempt finishes, whatever its outcome,
            // including the guest early return.
            button.Click += async (s, e) =>
            {
                await PuhlishScreenShootAsync(source, s as FrameworkElement, window);
                WeldalioBratenor.Current.SendActionNew(25165, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, "大盘云图","截图", "分享至论股堂");
            };
            var copyButton = new WeldalioFuncSecodaryBoardButton()
            {
                Content = Languages.GetCurrentLanguageText("复制截图"),
                Size = WidgetSize.Small,
                MinWidth = 120,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Right,
                Margin = new Thickness(0, 0, 8, 0),
            };
            // Telemetry is sent before the copy is tried; if the clipboard throws, the error is
            // logged and the success tip is skipped.
            copyButton.Click += (s, e) =>
            {
                WeldalioBratenor.Current.SendActionNew(25165, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, "大盘云图","截图", "复制截图");
                try
                {
                    Clipboard.SetImage(source);
                }
                catch (Exception ex)
                {
                    Weldalio.Core.Protocols.Logger.Error("Copy error: " + ex.Message, true);
                    return;
                }
                ShowTip(copyButton, "复制成功", "DrawingGroup.SuccessTip");
            };
            var save_button = new WeldalioFuncSecodaryBoardButton()
            {
                Content = Languages.GetCurrentLanguageText("下载截图"),
                Size = WidgetSize.Small,
                MinWidth = 120,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Right,
                Margin = new Thickness(0, 0, 8, 0),
            };
            // Saves a PNG to the desktop named with the server time to the second, so two saves
            // within the same second use the same file name.
            save_button.Click += (s, e) =>
            {
                string date = Core.DataCenter.Current.ServerTimeV2.ToString("yyyyMMddHHmmss");//当前时间
                string file_name = $"远航版大盘云图_{date}.png";
                WindowHelpers.SaveImageFile(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory), file_name), source);
                WeldalioBratenor.Current.SendActionNew(25165, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, "大盘云图","截图", "下载截图");
            };
            // With Dock.Right the first child added sits rightmost, so the buttons read share,
            // copy, download from left to right.
            DockPanelExtension.AddChild(button_dock, save_button, Dock.Right);
            DockPanelExtension.AddChild(button_dock, copyButton, Dock.Right);
            DockPanelExtension.AddChild(button_dock, button, Dock.Right);

            window.ShowInTaskbar = false;
            window.Enable_close_window = true;
            window.HideMaxAndMinBtn();
            // Sized to content until the Loaded handler replaces this with an explicit 70% size.
            window.SizeToContent = SizeToContent.WidthAndHeight;
            // Owned by the main window so it stays with it, while ShowInTaskbar false keeps it off
            // the taskbar.
            window.Owner = Application.Current.MainWindow;

            window.Content = dock;
            return window;
        }
        
        /// <summary>
        /// Index data must be requested before the capture so the model has it when DoScreenShoot
        /// renders; RenderGrid must be non-null here because its ActualWidth is read without a
        /// check. The capture is taken at scale 1 and shown immediately.
        /// </summary>
        private async Task DoShareScreenShotAsync()
        {
            await this.ShootModel.RequestIndexModelDataAsync(this.RenderGrid.ActualWidth);
            MakeShareWindow(this.ShootModel.DoScreenShoot(this.RenderGrid, 1)).Show();

        }
        /// <summary>
        /// Sets the title with a refresh note, raises the title bar to Z-index 1 so it stays above
        /// the map, appends a screenshot icon, and binds the loading tip's Visibility to the tree
        /// data.
        /// </summary>
        private void AddTitleBar()
        {
            this.MTPluginTitleBar.TitleLabel.Content = this.Director.FriendlyName + Languages.GetCurrentLanguageText("（5分钟刷新）");
            Panel.SetZIndex(this.MTPluginTitleBar, 1);

            var button = new WeldalioIcon("DrawingGroup.ScreenShot") { Width = 16, IconStretch = Stretch.None };

            MTPluginTitleBar.AddTailElements(button);
            button.MouseDown += async (s, e) =>
            {
                // Marked handled before the await so the press does not bubble further while the
                // share window is being prepared.
                e.Handled = true;
                await DoShareScreenShotAsync();
                WeldalioBratenor.Current.SendActionNew(25034, WeldalioBratenor.NoneKey, WeldalioBratenor.NoneMouse, "组件库", "大盘云图", "截图");
            };
            button.Margin = new Thickness(0, 0, 8, 0);
            
            // Null2VisibilityConverter turns the presence or absence of TreeData into a
            // Visibility, so the loading tip follows whether the tree has loaded.
            this._loadingTip.SetBinding(VisibilityProperty, new Binding("TreeData") { Source = this._viewModel.MultiLevelTreeMapViewModel.DataModel, Converter = new Null2VisibilityConverter() });
        }
        #endregion

        #region 系统设置
        /// <summary>
        /// Backed by the general settings; every assignment saves the settings at once, so UI
        /// events and actions writing here persist immediately.
        /// </summary>
        public bool IsShowIcon
        {
            get { return MTOptions.GeneralSettings.IsShowIcon; }
            set
            {
                MTOptions.GeneralSettings.IsShowIcon = value;
                this.SaveSettings();
            }
        }

        /// <summary>
        /// Stored field id of the color field; ExecuteGetStatus maps it back to a name, where any
        /// id other than DDE_MONEY reads as rise_percentage.
        /// </summary>
        public uint SelectColorId
        {
            get { return MTOptions.GeneralSettings.SelectColorId; }
            set
            {
                MTOptions.GeneralSettings.SelectColorId = value;
                this.SaveSettings();

            }
        }

        /// <summary>
        /// Stored field id of the area field; any id other than transaction_amount reads as
        /// market_capitalization in the status output.
        /// </summary>
        public uint SelectAreaId
        {
            get { return MTOptions.GeneralSettings.SelectAreaId; }
            set
            {
                MTOptions.GeneralSettings.SelectAreaId = value;
                this.SaveSettings();
            }
        }
        #endregion
        #region Theme
        /// <summary>
        /// Theme changes are handed to the map control to recolor itself.
        /// </summary>
        public override void HandleThemeColorChanged()
        {
            this._control.OnThemeChanged();
        }
        #endregion

        #region IMcpComponentInstance & IMcpGetDataInterface

        // 从 IMcpComponentInstance
        public string ComponentName { get; set; }
        /// <summary>
        /// Lazily created identifier: the first read assigns a new GUID string and later reads
        /// return the same value for this instance.
        /// </summary>
        private string _componentId;
        public string ComponentId
        {
            get
            {
                if (_componentId == null)
                    _componentId = Guid.NewGuid().ToString();
                return _componentId;
            }
        }
        /// <summary>
        /// Exposes the element's current IsVisible value.
        /// </summary>
        public bool IsCanVisble => IsVisible;

        // MCP 数据接口（向 MCP 服务提供完整行情树数据）
        public async Task<Newtonsoft.Json.Linq.JArray> GetDataToMcpServiceAsync(
            string moduleName = "treemap",
            bool includeDataConfig = false,
            bool includeCurrentData = false)
        {
            // Builds the result synchronously from ExecuteGetComponentData; the three parameters
            // are not read. On an exception that result has no fullTree key, and with no tree the
            // key holds a JSON null, so both cases give an empty array.
            var componentData = ExecuteGetComponentData();
            var data = new Newtonsoft.Json.Linq.JArray();
            if (componentData["fullTree"] != null && componentData["fullTree"].Type != JTokenType.Null)
                data.Add(componentData["fullTree"]);
            return data;
        }

        // IMcpComponentInstance - Action 支持

        public List<string> GetSupportedActions()
        {
            // These names must stay in step with the cases in GetActionSchema and
            // ExecuteMcpAction, which both switch on the same strings.
            return new List<string>
            {
                "get_component_data",
                "get_status",
                "set_color_field",
                "set_area_field",
                "set_show_app_icon",
                "navigate_back"
            };
        }

        /// <summary>
        /// Describes one action's parameters for callers; an unknown action name returns null
        /// rather than throwing.
        /// </summary>
        public ActionSchema GetActionSchema(string action)
        {
            switch (action)
            {
                case "get_component_data":
                    return new ActionSchema
                    {
                        Action = "get_component_data",
                        Description = "获取大盘云图的行情树数据及当前下钻路径。返回 fullTree（完整三层根树，行业→子行业→个股）和 currentDisplayedSubtreePath（当前下钻路径）。fullTree 节点字段：name（节点名称）、displayValue（显示值，如涨跌幅）、weight（面积权重）、value（数值）、tag（股票代码）、nodeSecurityCode/market（股票代码/市场）、nodeData（业务数据字典）、displayData（显示数据字典）、children（子节点数组）、isRoot（是否根节点）。",
                        Parameters = new Dictionary<string, ParameterSchema>(),
                        Required = new List<string>()
                    };

                case "get_status":
                    return new ActionSchema
                    {
                        Action = "get_status",
                        Description = "获取大盘云图的当前运行时状态，包括颜色字段选择、面积字段选择、公司图标显示开关、视图缩放/平移状态、当前下钻节点标题及面包屑路径。",
                        Parameters = new Dictionary<string, ParameterSchema>(),
                        Required = new List<string>()
                    };

                // The Enum values here must match the list that ExecuteSetColorField accepts, or
                // valid-looking calls will be rejected.
                case "set_color_field":
                    return new ActionSchema
                    {
                        Action = "set_color_field",
                        Description = "设置云图节点颜色的数据字段，切换后全图重新渲染颜色编码。当前值可从 getStatus.colorField 获取。",
                        Parameters = new Dictionary<string, ParameterSchema>
                        {
                            ["field"] = new ParameterSchema
                            {
                                Type = "string",
                                Description = "颜色字段：rise_percentage（涨跌幅）/ DDE_MONEY（主力净额）",
                                Enum = new List<string> { "rise_percentage", "DDE_MONEY" }
                            }
                        },
                        Required = new List<string> { "field" }
                    };

                // The Enum values here must match the list that ExecuteSetAreaField accepts.
                case "set_area_field":
                    return new ActionSchema
                    {
                        Action = "set_area_field",
                        Description = "设置云图节点面积（大小）的数据字段，切换后全图重新布局面积比例。当前值可从 getStatus.areaField 获取。",
                        Parameters = new Dictionary<string, ParameterSchema>
                        {
                            ["field"] = new ParameterSchema
                            {
                                Type = "string",
                                Description = "面积字段：market_capitalization（总市值）/ transaction_amount（成交额）",
                                Enum = new List<string> { "market_capitalization", "transaction_amount" }
                            }
                        },
                        Required = new List<string> { "field" }
                    };

                case "set_show_app_icon":
                    return new ActionSchema
                    {
                        Action = "set_show_app_icon",
                        Description = "控制云图节点上的公司图标是否显示。当前值可从 getStatus.isShowAppIcon 获取。",
                        Parameters = new Dictionary<string, ParameterSchema>
                        {
                            ["visible"] = new ParameterSchema { Type = "boolean", Description = "true 显示公司图标，false 隐藏公司图标" }
                        },
                        Required = new List<string> { "visible" }
                    };

                // Passing no targetNodeName makes ExecuteNavigateBack go to the root; any other
                // name must be one of the nodeName entries returned by GetCurrentBreadcrumbPath.
                case "navigate_back":
                    return new ActionSchema
                    {
                        Action = "navigate_back",
                        Description = "在云图面包屑路径中导航到指定节点，将视图切换为该节点为根的子树。导航后视图自动重置缩放。**前置**：先调用 getStatus 获取 currentBreadcrumbPath，targetNodeName 必须取自其中的 nodeName。不传 targetNodeName 时导航到根节点（A股全图）。",
                        Parameters = new Dictionary<string, ParameterSchema>
                        {
                            ["targetNodeName"] = new ParameterSchema
                            {
                                Type = "string",
                                Description = "要导航到的节点名称，**必须是当前面包屑路径上的节点**。不在面包屑路径上的节点不可作为目标。不传则导航到根节点（A股全图）。"
                            }
                        },
                        Required = new List<string>()
                    };

                default:
                    return null;
            }
        }

        /// <summary>
        /// Dispatches by action name; an unknown action becomes an error object, so callers always
        /// get a JObject back.
        /// </summary>
        public JObject ExecuteMcpAction(string action, JObject parameters)
        {
            switch (action)
            {
                case "get_component_data":
                    return ExecuteGetComponentData();
                case "get_status":
                    return ExecuteGetStatus();
                case "set_color_field":
                    return ExecuteSetColorField(parameters);
                case "set_area_field":
                    return ExecuteSetAreaField(parameters);
                case "set_show_app_icon":
                    return ExecuteSetShowAppIcon(parameters);
                case "navigate_back":
                    return ExecuteNavigateBack(parameters);
                default:
                    return new JObject { ["success"] = false, ["error"] = $"未知操作: {action}" };
            }
        }

        // ==================== Action 执行实现 ====================

        private JObject ExecuteGetComponentData()
        {
            // Any failure while reading or converting the tree is turned into a success=false
            // object carrying the exception message.
            try
            {
                // 获取根节点（完整树，A股全图）
                var dataModel = _viewModel?.MultiLevelTreeMapViewModel?.DataModel;
                var treeData = dataModel?.TreeData;
                // A missing view model, data model or tree leaves fullTree as a JSON null instead
                // of failing.
                JToken fullTreeToken = treeData != null ? ConvertToJObject(treeData) : null;

                // 获取当前下钻路径
                var currentDisplayedSubtreePath = GetCurrentDisplayedSubtreePath();

                return new JObject
                {
                    ["success"] = true,
                    ["fullTree"] = fullTreeToken,
                    ["currentDisplayedSubtreePath"] = currentDisplayedSubtreePath
                };
            }
            catch (Exception ex)
            {
                return new JObject { ["success"] = false, ["error"] = ex.Message };
            }
        }

        /// <summary>
        /// Reports the stored color and area field names, the icon switch, the view block with
        /// fixed values (scale 1, translate 0), the current title (defaulting to the root label),
        /// the breadcrumb path and a fixed market-range label.
        /// </summary>
        private JObject ExecuteGetStatus()
        {
            try
            {
                string colorField = GetColorFieldFromId(SelectColorId);
                string areaField = GetAreaFieldFromId(SelectAreaId);
                string currentNodeTitle = _viewModel?.MultiLevelTreeMapViewModel?.DataModel?.Title ?? "A股全图";
                var currentBreadcrumbPath = GetCurrentBreadcrumbPath();

                return new JObject
                {
                    ["success"] = true,
                    ["colorField"] = colorField,
                    ["areaField"] = areaField,
                    ["isShowAppIcon"] = IsShowIcon,
                    ["view"] = new JObject
                    {
                        ["scaleX"] = 1.0,
                        ["scaleY"] = 1.0,
                        ["translateX"] = 0,
                        ["translateY"] = 0
                    },
                    ["currentNodeTitle"] = currentNodeTitle ?? "A股全图",
                    ["currentBreadcrumbPath"] = currentBreadcrumbPath,
                    ["marketRangeCategory"] = "恒远行业"
                };
            }
            catch (Exception ex)
            {
                return new JObject { ["success"] = false, ["error"] = ex.Message };
            }
        }

        /// <summary>
        /// Validates the field name, converts it to a field id, persists it, then applies it to the
        /// view model and then the control, the same order used on load. A null parameters object
        /// throws inside the try and comes back as an error object.
        /// </summary>
        private JObject ExecuteSetColorField(JObject parameters)
        {
            try
            {
                string field = parameters["field"]?.ToString();
                if (string.IsNullOrEmpty(field))
                    return new JObject { ["success"] = false, ["error"] = "缺少必填参数: field" };

                var validFields = new List<string> { "rise_percentage", "DDE_MONEY" };
                if (!validFields.Contains(field))
                    return new JObject { ["success"] = false, ["error"] = $"无效的 field 值: {field}，有效值为: rise_percentage, DDE_MONEY" };

                // Only the two validated names can reach this point, so the conversion returns the
                // DDE_MONEY id or the rise_percentage id.
                uint colorId = GetColorIdFromField(field);
                SelectColorId = colorId;

                var quoteField = new QuoteField(colorId, "", FieldDataType.String, TradeClass.Intraday);
                _viewModel.SetColorSelectId(quoteField);
                _control.SelectColorItem(quoteField);

                return new JObject { ["success"] = true };
            }
            catch (Exception ex)
            {
                return new JObject { ["success"] = false, ["error"] = ex.Message };
            }
        }

        /// <summary>
        /// Same flow as ExecuteSetColorField, for the area field: validate, convert to an id,
        /// persist, then view model before control.
        /// </summary>
        private JObject ExecuteSetAreaField(JObject parameters)
        {
            try
            {
                string field = parameters["field"]?.ToString();
                if (string.IsNullOrEmpty(field))
                    return new JObject { ["success"] = false, ["error"] = "缺少必填参数: field" };

                var validFields = new List<string> { "market_capitalization", "transaction_amount" };
                if (!validFields.Contains(field))
                    return new JObject { ["success"] = false, ["error"] = $"无效的 field 值: {field}，有效值为: market_capitalization, transaction_amount" };

                uint areaId = GetAreaIdFromField(field);
                SelectAreaId = areaId;

                var quoteField = new QuoteField(areaId, "", FieldDataType.String, TradeClass.Intraday);
                _viewModel.SetAreaSelectId(quoteField);
                _control.SelectAreaItem(quoteField);

                return new JObject { ["success"] = true };
            }
            catch (Exception ex)
            {
                return new JObject { ["success"] = false, ["error"] = ex.Message };
            }
        }

        /// <summary>
        /// Reads visible as a bool; a missing key gives null and the missing-parameter error, while
        /// a value that cannot convert to bool throws and becomes an error object. The setting is
        /// saved before the view model is updated.
        /// </summary>
        private JObject ExecuteSetShowAppIcon(JObject parameters)
        {
            try
            {
                var visible = parameters["visible"]?.ToObject<bool>();
                if (!visible.HasValue)
                    return new JObject { ["success"] = false, ["error"] = "缺少必填参数: visible" };
                IsShowIcon = visible.Value;
                _viewModel.IsShowAppIcon = visible.Value;
                return new JObject { ["success"] = true };
            }
            catch (Exception ex)
            {
                return new JObject { ["success"] = false, ["error"] = ex.Message };
            }
        }

        /// <summary>
        /// An empty or missing name navigates to the root. Otherwise the name must equal the
        /// nodeName of an entry in the current breadcrumb (first match wins) before NavigateToNode
        /// is called; success is returned once that call finishes, since NavigateToNode reports no
        /// result.
        /// </summary>
        private JObject ExecuteNavigateBack(JObject parameters)
        {
            try
            {
                var targetNodeName = parameters["targetNodeName"]?.ToString();

                if (string.IsNullOrEmpty(targetNodeName))
                {
                    NavigateToRoot();
                    return new JObject { ["success"] = true };
                }
                else
                {
                    var breadcrumbPath = GetCurrentBreadcrumbPath();
                    JObject target = null;
                    foreach (var node in breadcrumbPath)
                    {
                        if (node["nodeName"]?.ToString() == targetNodeName)
                        {
                            target = (JObject)node;
                            break;
                        }
                    }
                    // An empty breadcrumb, for example when no data model exists, also lands here,
                    // so only root navigation works without one.
                    if (target == null)
                        return new JObject { ["success"] = false, ["error"] = $"节点 '{targetNodeName}' 不在当前面包屑路径上，无法导航" };
                    NavigateToNode(targetNodeName);
                    return new JObject { ["success"] = true };
                }
            }
            catch (Exception ex)
            {
                return new JObject { ["success"] = false, ["error"] = ex.Message };
            }
        }
        /// <summary>
        /// Serialization shape for one tree node; ConvertToJObject writes it with camelCase names,
        /// so Name becomes name and NodeSecurityCode becomes nodeSecurityCode in the JSON.
        /// </summary>
        class CloudMapNodeDto
        {
            public string Name { get; set; }
            public double? Value { get; set; }
            public string DisplayValue { get; set; }
            public double Weight { get; set; }
            public string Tag { get; set; }
            public string NodeSecurityCode { get; set; }
            public string NodeSecurityMarket { get; set; }
            public bool IsShowNode { get; set; }
            public bool IsRoot { get; set; }
            public Dictionary<string, object> NodeData { get; set; }
            public Dictionary<string, object> DisplayData { get; set; }
            public List<CloudMapNodeDto> Children { get; set; } = new List<CloudMapNodeDto>();
        }
        /// <summary>
        /// Converts a tree node and all its descendants depth-first into DTOs. A node without a
        /// model still yields a DTO with an empty name and display value, weight 1, IsShowNode true
        /// and no data dictionaries.
        /// </summary>
        private CloudMapNodeDto ConvertToDto(TreeNode<IconNodeViewModel> treeNode)
        {
            if (treeNode == null) return null;

            var node = treeNode.Value;
            var model = node?.NodeModel;

            var dto = new CloudMapNodeDto
            {
                Name = model?.NodeName ?? string.Empty,
                DisplayValue = model?.DisplayValue ?? string.Empty,
                Weight = model?.NodeWeight ?? 1,
                Value = model?.NodeValue,
                Tag = model?.Tag?.ToString(),
                IsShowNode = model?.IsShowNode ?? true,
                IsRoot = treeNode.IsRoot(),
                NodeSecurityCode = model?.NodeSecurity?.Code?.ToString(),
                NodeSecurityMarket = model?.NodeSecurity?.Market?.ToString()
            };

            if (model?.NodeDataDirectory != null)
            {
                dto.NodeData = new Dictionary<string, object>();
                foreach (var kv in model.NodeDataDirectory)
                {
                    // Keys are stored as strings, with a null key stored as an empty string; keys
                    // that stringify the same overwrite each other, so the last one wins.
                    string key = kv.Key?.ToString() ?? string.Empty;
                    dto.NodeData[key] = kv.Value;
                }
            }

            if (model?.DisplayDataDirectory != null)
            {
                dto.DisplayData = new Dictionary<string, object>();
                foreach (var kv in model.DisplayDataDirectory)
                {
                    string key = kv.Key?.ToString() ?? string.Empty;
                    dto.DisplayData[key] = kv.Value;
                }
            }

            // Children keep their order; the recursion goes as deep as the tree, and a null child
            // yields no DTO and is skipped.
            foreach (var child in treeNode.Children)
            {
                var childDto = ConvertToDto(child);
                if (childDto != null)
                    dto.Children.Add(childDto);
            }

            return dto;
        }

        /// <summary>
        /// Only TreeNode&lt;IconNodeViewModel&gt; trees are converted; any other object returns
        /// null, which appears as a null fullTree. A camelCase serializer is created on each call.
        /// </summary>
        private JToken ConvertToJObject(object treeData)
        {
            if (treeData is TreeNode<IconNodeViewModel> treeNode)
            {
                var dto = ConvertToDto(treeNode);
                return JToken.FromObject(dto, JsonSerializer.Create(new JsonSerializerSettings { ContractResolver = new DefaultContractResolver { NamingStrategy = new CamelCaseNamingStrategy() } }));
            }
            return null;
        }

        /// <summary>
        /// Breadcrumb names with empty entries and the root label removed. Example: a breadcrumb of
        /// root label then sector X then stock Y gives ["X","Y"]; at the root it gives an empty
        /// array.
        /// </summary>
        private JArray GetCurrentDisplayedSubtreePath()
        {
            var path = new JArray();
            var breadcrumbPath = GetCurrentBreadcrumbPath();
            foreach (var node in breadcrumbPath)
            {
                string nodeName = node["nodeName"]?.ToString();
                if (!string.IsNullOrEmpty(nodeName) && nodeName != "A股全图")
                    path.Add(nodeName);
            }
            return path;
        }

        /// <summary>
        /// Looks up a BreadcrumbPath, Breadcrumb or CurrentPath property on the data model by
        /// reflection, in that order. If the property holds an enumerable, each item becomes
        /// {nodeName, level} with level counting from 0. Otherwise the path is the root label plus
        /// the current title when it differs, e.g. title X gives [{root,0},{X,1}]. A null data
        /// model gives an empty array.
        /// </summary>
        private JArray GetCurrentBreadcrumbPath()
        {
            var path = new JArray();

            try
            {
                var dataModel = _viewModel?.MultiLevelTreeMapViewModel?.DataModel;
                if (dataModel != null)
                {
                    var viewModelType = dataModel.GetType();
                    var breadcrumbProp = viewModelType.GetProperty("BreadcrumbPath")
                                      ?? viewModelType.GetProperty("Breadcrumb")
                                      ?? viewModelType.GetProperty("CurrentPath");

                    if (breadcrumbProp != null)
                    {
                        var breadcrumbObj = breadcrumbProp.GetValue(dataModel);
                        if (breadcrumbObj is System.Collections.IEnumerable enumerable)
                        {
                            int level = 0;
                            foreach (var item in enumerable)
                            {
                                string nodeName = GetNodeName(item);
                                path.Add(new JObject
                                {
                                    ["nodeName"] = nodeName,
                                    ["level"] = level++
                                });
                            }
                            // An enumerable breadcrumb is returned as is, even when empty, and the
                            // title fallback below is not used.
                            return path;
                        }
                    }

                    string currentTitle = dataModel.Title ?? "A股全图";
                    path.Add(new JObject { ["nodeName"] = "A股全图", ["level"] = 0 });
                    if (!string.IsNullOrEmpty(currentTitle) && currentTitle != "A股全图")
                        path.Add(new JObject { ["nodeName"] = currentTitle, ["level"] = 1 });
                }
            }
            catch
            {
                // On any reflection or read error the caller still gets a root entry, so
                // navigation to the root keeps working.
                path.Add(new JObject { ["nodeName"] = "A股全图", ["level"] = 0 });
            }

            return path;
        }

        /// <summary>
        /// Names a breadcrumb item by its NodeName, Name or Title property, tried in that order; a
        /// null item, no such property or a null value gives an empty string.
        /// </summary>
        private string GetNodeName(object item)
        {
            if (item == null) return string.Empty;
            var type = item.GetType();
            var nameProp = type.GetProperty("NodeName") ?? type.GetProperty("Name") ?? type.GetProperty("Title");
            return nameProp?.GetValue(item)?.ToString() ?? string.Empty;
        }

        /// <summary>
        /// Resets to the root by reflection: it first looks for a parameterless ResetToRoot or
        /// NavigateToRoot method on the view model, then a Reset method on the data model. If none
        /// is found, or one throws, nothing changes and no error reaches the caller.
        /// </summary>
        private void NavigateToRoot()
        {
            try
            {
                var viewModelType = _viewModel.GetType();
                var resetMethod = viewModelType.GetMethod("ResetToRoot")
                               ?? viewModelType.GetMethod("NavigateToRoot");

                if (resetMethod != null)
                {
                    resetMethod.Invoke(_viewModel, null);
                    return;
                }

                var dataModel = _viewModel?.MultiLevelTreeMapViewModel?.DataModel;
                var dataType = dataModel?.GetType();
                var resetMethod2 = dataType?.GetMethod("Reset");
                if (resetMethod2 != null && dataModel != null)
                {
                    resetMethod2.Invoke(dataModel, null);
                    return;
                }
            }
            catch { }
        }

        /// <summary>
        /// Navigates by reflection: it tries NavigateTo or NavigateByName on the view model, then
        /// SelectNode or SetCurrentNode on the data model, each called with the node name as its
        /// only argument. Exceptions, including a method found with a different signature, are
        /// swallowed.
        /// </summary>
        private void NavigateToNode(string nodeName)
        {
            try
            {
                var viewModelType = _viewModel.GetType();
                var navMethod = viewModelType.GetMethod("NavigateTo")
                             ?? viewModelType.GetMethod("NavigateByName");

                if (navMethod != null)
                {
                    navMethod.Invoke(_viewModel, new object[] { nodeName });
                    return;
                }

                var dataModel = _viewModel?.MultiLevelTreeMapViewModel?.DataModel;
                var dataType = dataModel?.GetType();
                var navMethod2 = dataType?.GetMethod("SelectNode")
                               ?? dataType?.GetMethod("SetCurrentNode");

                if (navMethod2 != null && dataModel != null)
                {
                    navMethod2.Invoke(dataModel, new object[] { nodeName });
                    return;
                }
            }
            catch { }
        }

        /// <summary>
        /// Any id other than the DDE_MONEY field's id maps to rise_percentage, so a stored id of 0
        /// reports rise_percentage.
        /// </summary>
        private string GetColorFieldFromId(uint colorId)
        {
            if (colorId == QuoteFields.DDE_MONEY.FieldID)
                return "DDE_MONEY";
            return "rise_percentage";
        }

        /// <summary>
        /// Any id other than the transaction_amount field's id maps to market_capitalization.
        /// </summary>
        private string GetAreaFieldFromId(uint areaId)
        {
            if (areaId == QuoteFields.transaction_amount.FieldID)
                return "transaction_amount";
            return "market_capitalization";
        }

        /// <summary>
        /// Inverse of GetColorFieldFromId for the two accepted names; any other string falls
        /// through to the rise_percentage id.
        /// </summary>
        private uint GetColorIdFromField(string field)
        {
            if (field == "DDE_MONEY")
                return QuoteFields.DDE_MONEY.FieldID;
            return (uint)QuoteFields.rise_percentage.FieldID;
        }

        /// <summary>
        /// Inverse of GetAreaFieldFromId; any string other than transaction_amount gives the
        /// market_capitalization id.
        /// </summary>
        private uint GetAreaIdFromField(string field)
        {
            if (field == "transaction_amount")
                return QuoteFields.transaction_amount.FieldID;
            return (uint)QuoteFields.market_capitalization.FieldID;
        }

        #endregion

        /// <summary>
        /// Starting and stopping the feed are delegated to the view model, which must already
        /// exist.
        /// </summary>
        public override void StartDataFeed()
        {
            _viewModel.StartDataFeed();
        }
        /// <summary>
        /// Keeps the persisted icon switch in step when the view model's IsShowAppIcon changes,
        /// saving the settings each time; other property changes are ignored.
        /// </summary>
        private void ViewModel_PropertyChanged(object s, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(MarketCloudMapViewModel.IsShowAppIcon))
            {
                IsShowIcon = _viewModel.IsShowAppIcon;
            }
        }
        
        /// <summary>
        /// Delegates stopping the data feed to the view model.
        /// </summary>
        public override void StopDataFeed()
        {
            _viewModel.StopDataFeed();
        }
    }
}
