/*
 * Hosts the market-volatility panel: a calendar in the title bar chooses a date, and a timeline of
 * events with stock tags fills the content area. InitData connects the calendar view model to a
 * trade-time service, whose date-change event updates the timeline view model and the title. It
 * also forwards the timeline view model's HandleAction strings to the quotation page. The same
 * view models back the MCP actions, which return the timeline and the selectable dates as JSON and
 * can move the date through the trade-time service. StartDataFeed and StopDataFeed start and stop
 * both the service and the timeline view model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Weldalio.Context;
using Weldalio.Context.Interface.MCP;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Core;
using Weldalio.Plugin.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.Biz.MainMarket;
using Weldalio.Sdk.ModuleModel;
using PrefabComponent;
using PrefabComponent.Business;
using PrefabComponent.UI;
using PrefabComponent.ViewModel;
using static Weldalio.UI.Theme;
using WeldalioBratenor = Weldalio.Sdk.WeldalioBratenor;

namespace Weldalio.Plugins
{
    public class MarketVolatilityMTPlugin : MTPluginBase<MarketVolatilityMTOptions, MarketVolatilityMTGeneralSettings, MarketVolatilityMTSecureSettings>, IMcpComponentInstance, IMcpGetDataInterface, IClawContext
    {
        public string ComponentName { get; set; } = "MarketVolatility";
        /// <summary>
        /// Backing field for ComponentId; it stays null until the first read.
        /// </summary>
        private string _componentId = null;

        /// <summary>
        /// The first read creates a new GUID string, and later reads on the same instance return
        /// that value, so MCP callers see one id for the plugin's lifetime.
        /// </summary>
        public string ComponentId
        {
            get
            {
                if (_componentId == null)
                    _componentId = System.Guid.NewGuid().ToString();
                return _componentId;
            }
        }

        /// <summary>
        /// Backs the timeline content. The MCP actions read its SelectedDate and
        /// TimeLineCollection, and OnDateSelected and SetTitle set its SelectedDate.
        /// </summary>
        private MarketVolatilityViewModel _marketVolatilityViewModel;
        /// <summary>
        /// Supplies OptionalDateTimes, the dates that get_status lists and that change_date checks
        /// against.
        /// </summary>
        private CustomCalendarViewModel _customCalendarViewModel;
        /// <summary>
        /// Built on the calendar view model. Its OnDateTimeChanged event drives OnDateSelected, and
        /// its SetSelectDate is how change_date and SetTitle move the selected date.
        /// </summary>
        private SimpleTradeTimeService _simpleTradeTimeService;

        public override bool isLogicSealMember { get; set; }

        public bool IsCanVisble => IsVisible;

        #region MCP Interface Implementation

        /// <summary>
        /// These action names must match the cases in GetActionSchema and ExecuteMcpAction, so
        /// adding an action means changing all three.
        /// </summary>
        public List<string> GetSupportedActions()
        {
            return new List<string>
            {
                "get_component_data",
                "get_status",
                "change_date"
            };
        }

        /// <summary>
        /// Returns null for any action not listed in GetSupportedActions. Only change_date declares
        /// a parameter, and that parameter is required.
        /// </summary>
        public ActionSchema GetActionSchema(string action)
        {
            switch (action)
            {
                case "get_component_data":
                    return new ActionSchema
                    {
                        Action = "get_component_data",
                        Description = "获取大盘异动组件的数据",
                        Parameters = new Dictionary<string, ParameterSchema>(),
                        Required = new List<string>()
                    };

                case "get_status":
                    return new ActionSchema
                    {
                        Action = "get_status",
                        Description = "获取大盘异动组件状态信息，包括当前选中日期和可选日期列表，change_date 前应先调用此接口获取 available_dates",
                        Parameters = new Dictionary<string, ParameterSchema>(),
                        Required = new List<string>()
                    };

                case "change_date":
                    return new ActionSchema
                    {
                        Action = "change_date",
                        Description = "切换大盘异动日期，请先通过 get_status 获取可用日期",
                        Parameters = new Dictionary<string, ParameterSchema>
                        {
                            ["date"] = new ParameterSchema
                            {
                                Type = "string",
                                Description = "日期，格式为 yyyy-MM-dd，请使用 get_status 返回的 available_dates 中的值"
                            }
                        },
                        Required = new List<string> { "date" }
                    };

                default:
                    return null;
            }
        }

        /// <summary>
        /// An unknown action yields a success=false object naming the action rather than an
        /// exception. Only change_date reads the parameters object.
        /// </summary>
        public Newtonsoft.Json.Linq.JObject ExecuteMcpAction(string action, Newtonsoft.Json.Linq.JObject parameters)
        {
            switch (action)
            {
                case "get_component_data":
                    return ExecuteGetComponentData();

                case "get_status":
                    return ExecuteGetStatus();

                case "change_date":
                    return ExecuteChangeDate(parameters);

                default:
                    return new Newtonsoft.Json.Linq.JObject
                    {
                        ["success"] = false,
                        ["error"] = $"未知操作: {action}"
                    };
            }
        }

        /// <summary>
        /// Builds one JSON entry per timeline item with time, title and a security_tags array.
        /// Missing fields become empty strings and tags without a MultiTagsModel are dropped. With
        /// no view model or collection, items is empty and selected_date is null. Any exception
        /// comes back as success=false with its message.
        /// </summary>
        private Newtonsoft.Json.Linq.JObject ExecuteGetComponentData()
        {
            try
            {
                var items = new Newtonsoft.Json.Linq.JArray();
                
                // 获取时间线数据
                var timelineCollection = _marketVolatilityViewModel?.TimeLineCollection;
                if (timelineCollection != null)
                {
                    foreach (var timelineItem in timelineCollection)
                    {
                        var securityTags = new Newtonsoft.Json.Linq.JArray();
                        
                        // 提取个股标签，只保留 name、change_rate、code 三个字段
                        if (timelineItem.Content?.MultiTagsCollection != null)
                        {
                            foreach (var tag in timelineItem.Content.MultiTagsCollection)
                            {
                                if (tag?.MultiTagsModel != null)
                                {
                                    securityTags.Add(new Newtonsoft.Json.Linq.JObject
                                    {
                                        ["name"] = tag.MultiTagsModel.Key ?? "",              // 股票名称
                                        ["change_rate"] = tag.MultiTagsModel.Value ?? "",     // 涨跌幅
                                        ["code"] = tag.MultiTagsModel.Extension ?? ""          // 股票代码
                                    });
                                }
                            }
                        }
                        
                        items.Add(new Newtonsoft.Json.Linq.JObject
                        {
                            ["time"] = timelineItem.EventTimelineModel?.Time ?? "",
                            ["title"] = timelineItem.EventTimelineModel?.Description ?? "",
                            ["security_tags"] = securityTags
                        });
                    }
                }

                // selected_date is null when no date is selected, because the null-conditional
                // chain stops before ToString runs.
                return new Newtonsoft.Json.Linq.JObject
                {
                    ["success"] = true,
                    ["data"] = new Newtonsoft.Json.Linq.JObject
                    {
                        ["selected_date"] = _marketVolatilityViewModel?.SelectedDate?.ToString("yyyy-MM-dd"),
                        ["title"] = "大盘异动",
                        ["items"] = items
                    }
                };
            }
            catch (Exception ex)
            {
                return new Newtonsoft.Json.Linq.JObject
                {
                    ["success"] = false,
                    ["error"] = ex.Message
                };
            }
        }

        /// <summary>
        /// Reports the id, name, visibility and selected date, plus every selectable calendar date
        /// as a yyyy-MM-dd string. With no calendar dates, available_dates is an empty array rather
        /// than null.
        /// </summary>
        private Newtonsoft.Json.Linq.JObject ExecuteGetStatus()
        {
            try
            {
                var availableDates = new Newtonsoft.Json.Linq.JArray();
                if (_customCalendarViewModel?.OptionalDateTimes != null)
                {
                    foreach (var dt in _customCalendarViewModel.OptionalDateTimes)
                    {
                        availableDates.Add(dt.ToString("yyyy-MM-dd"));
                    }
                }

                return new Newtonsoft.Json.Linq.JObject
                {
                    ["success"] = true,
                    ["component_id"] = ComponentId,
                    ["component_name"] = ComponentName,
                    ["is_visible"] = IsVisible,
                    ["selected_date"] = _marketVolatilityViewModel?.SelectedDate?.ToString("yyyy-MM-dd"),
                    ["available_dates"] = availableDates
                };
            }
            catch (Exception ex)
            {
                return new Newtonsoft.Json.Linq.JObject
                {
                    ["success"] = false,
                    ["error"] = ex.Message
                };
            }
        }

        private Newtonsoft.Json.Linq.JObject ExecuteChangeDate(Newtonsoft.Json.Linq.JObject parameters)
        {
            try
            {
                // A null parameters object throws here and is returned through the catch as
                // success=false. A missing or empty date gets the specific error below.
                var dateStr = parameters["date"]?.ToString();
                if (string.IsNullOrEmpty(dateStr))
                {
                    return new Newtonsoft.Json.Linq.JObject
                    {
                        ["success"] = false,
                        ["error"] = "缺少必填参数: date"
                    };
                }

                // TryParse uses the current culture and accepts forms other than yyyy-MM-dd, so
                // other recognisable formats pass this check. The date must still match an
                // available date below.
                if (!DateTime.TryParse(dateStr, out var date))
                {
                    return new Newtonsoft.Json.Linq.JObject
                    {
                        ["success"] = false,
                        ["error"] = "日期格式错误，请使用 yyyy-MM-dd 格式"
                    };
                }

                // 校验日期是否可用（必须是 available_dates 其中之一）
                if (_customCalendarViewModel?.OptionalDateTimes != null)
                {
                    // Only the date part is compared, so a time component in the input does not
                    // affect the match. When the calendar view model or its list is null, this
                    // whole check is skipped and any parsed date goes through.
                    var isAvailable = _customCalendarViewModel.OptionalDateTimes.Any(d => d.Date == date.Date);
                    if (!isAvailable)
                    {
                        return new Newtonsoft.Json.Linq.JObject
                        {
                            ["success"] = false,
                            ["error"] = $"日期 {dateStr} 不可用，请先通过 get_status 获取可用日期列表"
                        };
                    }
                }

                // Success only means this call returned without throwing. The response echoes the
                // caller's original string, not a reformatted date.
                _simpleTradeTimeService.SetSelectDate(date);

                return new Newtonsoft.Json.Linq.JObject
                {
                    ["success"] = true,
                    ["date"] = dateStr
                };
            }
            catch (Exception ex)
            {
                return new Newtonsoft.Json.Linq.JObject
                {
                    ["success"] = false,
                    ["error"] = ex.Message
                };
            }
        }

        /// <summary>
        /// Returns a one-element array holding the selected date and a fixed title. On failure it
        /// logs the message and returns an empty array.
        /// </summary>
        public async Task<Newtonsoft.Json.Linq.JArray> GetDataToMcpServiceAsync(string moduleName = "kline", bool includeDataConfig = false, bool includeCurrentData = false)
        {
            var result = new Newtonsoft.Json.Linq.JArray();

            try
            {
                var item = new Newtonsoft.Json.Linq.JObject
                {
                    ["selectedDate"] = _marketVolatilityViewModel?.SelectedDate?.ToString("yyyy-MM-dd"),
                    ["title"] = "大盘异动"
                };
                result.Add(item);
            }
            catch (Exception ex)
            {
                LoggerAi.Error($"GetDataToMcpServiceAsync failed: {ex.Message}");
            }

            return result;
        }

        #endregion

        #region IClawContext Implementation

        /// <summary>
        /// The context carries the component id and a fixed display name rather than the
        /// ComponentName property.
        /// </summary>
        public async Task<Dictionary<string, object>> GetPluginContext()
        {
            return new Dictionary<string, object>
            {
                ["ComponentId"] = ComponentId,
                ["ComponentName"] = "大盘异动"
            };
        }

        #endregion

        #region Constructors
        /// <summary>
        /// Both constructors build the same content through InitData. This overload leaves the
        /// title bar without a menu, while the guid overload attaches MTPluginContextMenu.
        /// </summary>
        public MarketVolatilityMTPlugin(PluginDirectorBase director) : base(director)
        {
            InitData();

            this.MTPluginTitleBar.PluginMenu = null;
        }
        public MarketVolatilityMTPlugin(PluginDirectorBase director, string pluginGuid) : base(director, pluginGuid)
        {
            InitData();

            this.MTPluginTitleBar.PluginMenu = this.MTPluginContextMenu;
        }
        #endregion

        #region Method

        /// <summary>
        /// Queued on the UI dispatcher without waiting, so MarketChanged can call it after its
        /// await. It sets the title to the localized name followed by the date as yyyy/MM/dd in
        /// parentheses. It then pushes the date into the trade-time service and the timeline's
        /// SelectedDate.
        /// </summary>
        private void SetTitle(DateTime time) {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                var label = Languages.GetCurrentLanguageText("大盘异动") + " (" + time.ToString("yyyy/MM/dd") + ")";

                this.MTPluginTitleBar.TitleLabel.SetText(label);
                this._simpleTradeTimeService.SetSelectDate(time);
                _marketVolatilityViewModel.SelectedDate = time;
            }));
  
        }
        /// <summary>
        /// Creates the calendar control and its view model, the trade-time service bound to that
        /// view model, and the timeline control with its view model. The two event subscriptions
        /// link date changes to OnDateSelected and timeline actions to HandleAction.
        /// </summary>
        private void InitData()
        {
            _customCalendarViewModel = new CustomCalendarViewModel();
            var calendar = new PrefabComponent.UI.CustomCalendar
            {
                DataContext = _customCalendarViewModel,
            };

            _simpleTradeTimeService = new SimpleTradeTimeService(_customCalendarViewModel);
            _simpleTradeTimeService.OnDateTimeChanged += OnDateSelected;

           this.MTPluginTitleBar.AddTailElements(calendar);

            var control = new TimelineTags();
            _marketVolatilityViewModel = new();
            _marketVolatilityViewModel.HandleAction += HandleAction;
            control.DataContext = _marketVolatilityViewModel;
           
            this.MTPluginContent = control;

        }
        /// <summary>
        /// Handles the trade-time service's date change. It sets the timeline's SelectedDate and
        /// rewrites the title in the same name-plus-yyyy/MM/dd form that SetTitle uses.
        /// </summary>
        private void OnDateSelected(DateTime selectedDate)
        {

            _marketVolatilityViewModel.SelectedDate =selectedDate;
            var label = Languages.GetCurrentLanguageText("大盘异动") + " (" + selectedDate.ToString("yyyy/MM/dd") + ")";

            this.MTPluginTitleBar.TitleLabel.SetText(label);
        }
        /// <summary>
        /// Treats the string as a security code and ignores empty strings or codes that
        /// Security.FromString cannot turn into a valid security. For a valid code it records a UI
        /// action, switches to the quotation page and runs the keyboard-result cast command for
        /// that security against the main window.
        /// </summary>
        private void HandleAction(string obj)
        {
            if (string.IsNullOrEmpty(obj))
            {
                return;
            }
         
            var args = new KeyboardElfResultCastArgs
            {
                new_security= Weldalio.Core.Security.FromString(obj)
            };

            if (Weldalio.Core.Security.IsNullOrBad(args.new_security))
            {
                return;
            }
            WeldalioBratenor.Current.SendActionNew(25034, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, "大盘异动.股票标签");
            ModuleHost.Product.MainWidget.GotoPage(Weldalio.Context.Misc.PageNames.QuotationPage, null);
            ConsoleCommands.keyboard_elf_result_cast.command.Execute(args,Application.Current.MainWindow);
        }

        /// <summary>
        /// Only Shanghai and ShenZhen market changes fetch the trade time and reset the title and
        /// selected date. Other markets are ignored.
        /// </summary>
        public override async void MarketChanged(string market)
        {


            if (market == MainMarkets.Shanghai||market==MainMarkets.ShenZhen)
            {
                var trading = (await _marketVolatilityViewModel.GetTradeTimeAsync());
                SetTitle(trading);
            }
        }
        /// <summary>
        /// The service call is null-conditional. The view model is created by InitData in both
        /// constructors.
        /// </summary>
        public override void StartDataFeed()
        {
            _simpleTradeTimeService?.Start();
            _marketVolatilityViewModel.Start();
        }
        public override void StopDataFeed()
        {
            _simpleTradeTimeService?.Stop();
            _marketVolatilityViewModel.Stop();
        }
        /// <summary>
        /// 消息广播
        /// </summary>
        /// <param name="args"></param>
        public override void CastMessage(PluginMessageArgs args)
        {
 
            //行情联动
            if (args is PluginSecurityArgs)
            {
                // Only security messages are forwarded to all businesses; any other message type
                // is dropped.
                PluginsManagerCenter.CastToAllBusinesses(args);
            }


        }

       /// <summary>
       /// 消息接收
       /// </summary>
       /// <param name="args"></param>
        public override void ReceviceMessage(PluginMessageArgs args)
        {
           
        }

        #endregion
    }
}
