using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Weldalio.Core;
using Weldalio.Sdk.StockWarn;
using Weldalio.Sdk.StockWarn.App;
using Weldalio.Sdk.StockWarn.Core.Model;
using Weldalio.Sdk.Warn;
using WarnManager = Weldalio.Sdk.Warn.WarnManager;

namespace Weldalio.Interface.Rpc
{
    /// <summary>
    /// The program's IWarnManagerService: hands the alert calls on to the built warn module
    /// (StockWarnModule's warn and bell services, made at first use) and gives its rules, results
    /// and bell in the alert records' transfer form.
    /// </summary>
    public class WarnManagerService : IWarnManagerService
    {
        // The touch modes as bits of a rule's trigger mode: the six-field mode text of
        // WarnDataModel.GetMode and of the warn store's ModeCodec put them in the same places.
        private static readonly Dictionary<WarnMode, int> ModeBits = new Dictionary<WarnMode, int>
        {
            {WarnMode.MessageTip, 1},
            {WarnMode.Voice, 2},
            {WarnMode.Phone, 4},
            {WarnMode.Always, 8},
        };

        private readonly Func<IWarnService> _warn;
        private readonly Func<IBellService> _bell;
        private readonly object _gate = new object();
        private bool _hooked;
        private Action<AlertEventArgsDto> _resultTriggered;
        private Action<AlertEventArgsDto> _alertFlashingTriggered;

        public WarnManagerService() : this(() => StockWarnModule.Warn, () => StockWarnModule.Bell)
        {
        }

        public WarnManagerService(Func<IWarnService> warn, Func<IBellService> bell)
        {
            _warn = warn;
            _bell = bell;
        }

        public event Action<AlertEventArgsDto> ResultTriggered
        {
            add { Hook(); lock (_gate) _resultTriggered += value; }
            remove { lock (_gate) _resultTriggered -= value; }
        }

        public event Action<AlertEventArgsDto> AlertFlashingTriggered
        {
            add { Hook(); lock (_gate) _alertFlashingTriggered += value; }
            remove { lock (_gate) _alertFlashingTriggered -= value; }
        }

        // The warn module is made on the first subscription, not when the service is registered.
        private void Hook()
        {
            lock (_gate)
            {
                if (_hooked) return;
                _hooked = true;
            }
            _warn().Triggered += (s, e) => _resultTriggered?.Invoke(new AlertEventArgsDto
            {
                security = e.Event.Security.ToDto(),
                type = ImageType.Flashing,
            });
            _bell().Changed += (s, e) => _alertFlashingTriggered?.Invoke(new AlertEventArgsDto
            {
                security = e.State.Security.ToDto(),
                type = e.State.ToLegacyImageType(),
            });
        }

        public void ShowWarnWindow(OpenWarnWindowArg arg)
        {
            StockWarnModule.ShowWindow(new Weldalio.Sdk.StockWarn.WarnWindowRequest { Tab = ToWindowTab(arg) });
        }

        /// <summary>
        /// The add page for OpenAddWindow or SetWarn, the results for Record, the alert list for
        /// either market list; the module picks the page when none is named.
        /// </summary>
        public static WarnWindowTab ToWindowTab(OpenWarnWindowArg arg)
        {
            if (arg == null) return WarnWindowTab.Auto;
            if (arg.OpenAddWindow) return WarnWindowTab.Create;
            switch (arg.SelectedPage)
            {
                case WarnPage.SetWarn: return WarnWindowTab.Create;
                case WarnPage.Record: return WarnWindowTab.Message;
                case WarnPage.MarketWarning:
                case WarnPage.CloudMarketWarning: return WarnWindowTab.List;
                default: return WarnWindowTab.Auto;
            }
        }

        public ImageType GetBellStatusSync(bool withFlashing, SecurityDto security)
        {
            ImageType type = _bell().GetState(security.ToModel()).ToLegacyImageType();
            return !withFlashing && type == ImageType.Flashing ? ImageType.Able : type;
        }

        public Task<List<WarnDataDto>> GetWarnDataListAsync(WarnType type)
        {
            List<WarnDataDto> list = Rules(type).Select(r => ToWarnData(r).ToDto()).ToList();
            return Task.FromResult(list);
        }

        public async Task<Flight.Base.ResultInfo> AddNewWarn(WarnDataDto warnData, ImageType type)
        {
            try
            {
                // The bell follows from the rules (the bell service), so the image type is not kept.
                WarnRule rule = await _warn().AddRuleAsync(ToDraft(warnData.ToModel()));
                return rule == null ? new Flight.Base.ResultInfo(-1, "no condition") : new Flight.Base.ResultInfo();
            }
            catch (Exception ex)
            {
                return new Flight.Base.ResultInfo(-1, ex.Message);
            }
        }

        /// <summary>
        /// A changed condition, value or mode saves the alert anew (the module makes it again,
        /// switched on); a changed status alone switches the alert on or off.
        /// </summary>
        public async Task<Flight.Base.ResultInfo> UpdateWarnData(WarnDataDto warnData)
        {
            try
            {
                WarnDataModel model = warnData.ToModel();
                WarnRule rule = Rules(WarnType.All).FirstOrDefault(r => r.Id.Value == model.WarnId);
                if (rule == null) return new Flight.Base.ResultInfo(-1, "alert not found: " + model.WarnId);
                WarnRuleDraft draft = ToDraft(model);
                WarnRuleCondition condition = rule.Conditions.FirstOrDefault();
                if (condition?.Key != draft.Conditions[0].Key || condition?.Value != draft.Conditions[0].Value
                    || rule.TriggerMode != draft.TriggerMode)
                {
                    await _warn().UpdateRuleAsync(rule.Id, draft);
                }
                else if (rule.Enabled != (model.WarnStatus == WarnStatus.Open))
                {
                    await _warn().SetRuleEnabledAsync(rule.Id, model.WarnStatus == WarnStatus.Open);
                }
                return new Flight.Base.ResultInfo();
            }
            catch (Exception ex)
            {
                return new Flight.Base.ResultInfo(-1, ex.Message);
            }
        }

        public List<ResultDataDto> GetWarnResultDataList(WarnType type)
        {
            return _warn().Messages.SelectMany(g => g.Messages)
                .Where(m => type == WarnType.All || m.IsRemote == (type == WarnType.Cloud))
                .Select(m => new ResultDataDto
                {
                    ReusltName = m.Code + " " + m.Name,
                    ResultType = m.ResultType,
                    comment = m.TouchText,
                    ResultValue = m.ResultValue,
                    StrTime = m.TouchTime,
                    Time = DateTime.TryParse(m.TouchTime, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out DateTime time) ? time : DateTime.MinValue,
                    StockName = m.Name,
                    Stockmarket = m.MarketCode,
                    StockCode = m.Code,
                    UnReaded = !m.IsRead,
                    Id = m.DedupeKey,
                })
                .OrderByDescending(r => r.Time).ToList();
        }

        public void SaveResultDataListToJson()
        {
            _ = _warn().FlushAsync();
        }

        public Dictionary<WarnMode, bool> GetLastWarnModelMap() => WarnManager.Last_WarnModeMap;

        private IEnumerable<WarnRule> Rules(WarnType type)
        {
            return _warn().Rules.SelectMany(g => g.Rules)
                .Where(r => type == WarnType.All || (r.Source == WarnSource.Remote) == (type == WarnType.Cloud));
        }

        /// <summary>A rule as an alert record: its first condition, status, touch modes and stored fields.</summary>
        public static WarnDataModel ToWarnData(WarnRule rule)
        {
            WarnRuleCondition condition = rule.Conditions.FirstOrDefault();
            LocalRuleMeta meta = rule.LocalMeta ?? new LocalRuleMeta();
            var model = new WarnDataModel
            {
                security = rule.Security,
                CodeName = rule.SecurityName,
                WarnStatus = rule.Enabled ? WarnStatus.Open : WarnStatus.Close,
                WarnId = rule.Id.Value,
                templates = condition?.Key ?? string.Empty,
                value = condition?.Value ?? string.Empty,
                comment = meta.Comment ?? string.Empty,
                AppName = meta.AppName,
                BuildTime = meta.BuildTime,
                UserId = meta.UserId,
                type = meta.Type,
            };
            if (condition != null) model.warn_type = CondTypeOf(condition.Key, model.warn_type);
            foreach (KeyValuePair<WarnMode, int> bit in ModeBits)
                model.WarnModedic[bit.Key] = (rule.TriggerMode & bit.Value) == bit.Value;
            model.mode = model.GetMode();
            return model;
        }

        // The template letters stand in WarnConstants, whose texts need the WPF application: they
        // are read in methods of their own, so that only the calls that need them load it.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static string TemplateOf(WarnCondType type)
            => WarnConstants.WarnTypeJsonMap.TryGetValue(type, out string letter) ? letter : string.Empty;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static WarnCondType CondTypeOf(string key, WarnCondType none)
            => WarnConstants.DeWarnTypeJsonMap.TryGetValue(key, out WarnCondType type) ? type : none;

        /// <summary>
        /// An alert record as a local rule draft: the condition is its template (or its type's
        /// template letter), the trigger mode its touch modes; without them the module's default.
        /// </summary>
        private WarnRuleDraft ToDraft(WarnDataModel model)
        {
            string key = !string.IsNullOrEmpty(model.templates) ? model.templates : TemplateOf(model.warn_type);
            int mode = ModeBits.All(b => model.WarnModedic.ContainsKey(b.Key))
                ? ModeBits.Where(b => model.WarnModedic[b.Key]).Sum(b => b.Value)
                : _warn().DefaultTriggerMode;
            return new WarnRuleDraft
            {
                Security = model.security,
                TriggerMode = mode,
                Source = WarnSource.Local,
                Conditions = new List<ConditionDraft> { new ConditionDraft(key, model.value) },
            };
        }
    }
}
