/*
 * View model for a scrolling list of securities that loads quote data only for the rows the view
 * reports as visible. GetSecurityData or UpdateCollectionAndOrderInPlace fill SecurityCollection
 * and rebuild Security2VMDic, the lookup that request replies and pushes use to find each row. The
 * view then sends the visible index range through UpdateVisibleIndicesCommand. Visible rows
 * without data get one snapshot from RequestData, and the whole visible range is then subscribed
 * for pushes, which arrive off the UI thread and are applied on the dispatcher. The shared
 * _reqFields list is recomputed by GetRequestFields before every request or subscription.
 * _subscriptionVersion keeps an overtaken asynchronous subscription from installing its jobs.
 */
using Flight.Base;
using Weldalio.Api.Quotes;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.Sdk;
using Weldalio.Util;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Jalsavan.Sdk;
using Jalsavan.Sdk.DiyArbitrage;
using Weldalio.DataModel.Business;
using static Weldalio.Table.PushJobsExtension;

namespace Weldalio.Widgets.FutureSecurityList
{
    public class FutureSecurityListViewModel : INotifyPropertyChanged
    {

        /// <summary>
        /// Invoked on the UI thread once for each security a push updated, after its row has been
        /// updated.
        /// </summary>
        public Action PushNotifyEvent;

        /// <summary>
        /// Bound by the view; the parameter is expected to be an int[] of {first, last} visible
        /// index, as handled in ExecuteUpdateVisibleIndices.
        /// </summary>
        public ICommand UpdateVisibleIndicesCommand { get; }

        public ExtendedObservableCollection<ItemViewModel> SecurityCollection { get; } = new ExtendedObservableCollection<ItemViewModel>();
        /// <summary>
        /// Rebuilt after every change of SecurityCollection; replies and pushes for securities not
        /// in it are ignored, and if a security appears twice the later row wins and only it
        /// receives updates.
        /// </summary>
        public Dictionary<Security, ItemViewModel> Security2VMDic = new();

        /// <summary>
        /// Extra column field shown by every row; zero means no extra column, so nothing is
        /// requested or displayed for it.
        /// </summary>
        private Field _centerField = QuoteFields.zero;
        /// <summary>
        /// The five base fields are never removed; GetRequestFields adds and removes
        /// market-dependent fields in place, so the list reflects the securities of its last call.
        /// </summary>
        private List<QuoteField> _reqFields = new() {
            QuoteFields.security_name,
            QuoteFields.full_code,
            QuoteFields.latest,
            QuoteFields.rise_percentage,
            QuoteFields.stop_brand,
        };

        /// <summary>
        /// Jobs of the current subscription; OnPushed drops pushes from any job that is no longer
        /// in this list.
        /// </summary>
        private List<DataPushJob> _pushJobs = new();
        /// <summary>
        /// Copy of the field list the current jobs were subscribed with, used to parse their
        /// pushes.
        /// </summary>
        private List<QuoteField> _pushFields;
        /// <summary>
        /// Incremented on every subscribe and unsubscribe; an awaiting DoSubscription compares its
        /// captured value with this one to see whether it was overtaken.
        /// </summary>
        private int _subscriptionVersion;

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public FutureSecurityListViewModel()
        {
            UpdateVisibleIndicesCommand = new RelayCommand(null, ExecuteUpdateVisibleIndices);
        }

        /// <summary>
        /// Replaces the whole list with new rows whose IsVMLoaded is false, so
        /// ExecuteUpdateVisibleIndices requests them as they come into view; null gives an empty
        /// list.
        /// </summary>
        public void GetSecurityData(IEnumerable<Security> securities)
        {
            LogHelper.Quote.LogWhenInnerUser($"[FutureSecurityListViewModel] GetSecurityData ENTRY: securities count={securities?.Count() ?? 0}");

            IEnumerable<ItemViewModel>? vms = securities?.Select(s =>
            {
                var vm = new ItemViewModel(s);
                return vm;
            });

            // The Select is lazy; ReplaceAll enumerates it once, so each row is created here.
            SecurityCollection.ReplaceAll(vms);

            Security2VMDic.Clear();
            foreach (var vm in SecurityCollection)
            {
                Security2VMDic[vm.Security] = vm;
            }

            // Raised with a name that is not a property of this class, as a signal that the list
            // was rebuilt.
            OnPropertyChanged("DataChange");

            LogHelper.Quote.LogWhenInnerUser($"[FutureSecurityListViewModel] GetSecurityData EXIT: SecurityCollection.Count={SecurityCollection.Count}, IsListLoaded={IsListLoaded()}");
        }

        /// <summary>
        /// Reshapes the list to match securities while reusing row objects by position: each kept
        /// slot keeps its object and, if its security changed, takes over the data last shown for
        /// the new security. Null empties both the list and the lookup.
        /// </summary>
        public void UpdateCollectionAndOrderInPlace(List<Security> securities)
        {
            if (securities == null)
            {
                Security2VMDic.Clear();
                SecurityCollection.Clear();
                return;
            }

            Dictionary<Security, ItemViewModel> existingVmDict = new Dictionary<Security, ItemViewModel>();

            // The snapshot has to be taken into detached copies before any slot is rewritten,
            // because the remapping below overwrites live rows whose old data may still be needed
            // for another slot; for duplicate securities the last row's data is kept.
            foreach (var vm in SecurityCollection)
            {
                // 创建新VM来避免引用冲突
                ItemViewModel newVM = new ItemViewModel(vm.Security);

                // 手动复制数据
                newVM.CopyDataFrom(vm);

                existingVmDict[vm.Security] = newVM;
            }

            // 如果新列表更短，移除多余的项
            while (SecurityCollection.Count > securities.Count)
            {
                // Trimming from the end keeps the first slots, which the last loop then remaps.
                SecurityCollection.RemoveAt(SecurityCollection.Count - 1);
            }

            // 记录当前长度
            int currentLength = SecurityCollection.Count;

            // 添加需要的新项或使用已保存数据的项
            for (int i = currentLength; i < securities.Count; i++)
            {
                // Example: going from 3 to 5 securities creates rows for slots 3 and 4; if
                // securities[3] was shown at slot 0 before, its text, colours and loaded flag
                // carry over.
                var newVM = new ItemViewModel(securities[i]);

                // 尝试从保存的数据中获取
                if (existingVmDict.TryGetValue(securities[i], out var savedVM))
                {
                    newVM.CopyDataFrom(savedVM);
                }

                SecurityCollection.Add(newVM);
            }

            // 更新现有项，保持其他项不变
            for (int i = 0; i < currentLength; i++)
            {
                var currentVM = SecurityCollection[i];
                var newSecurity = securities[i];

                // 只有证券不同才需要更新
                if (currentVM.Security != newSecurity)
                {
                    // 尝试从保存的数据中恢复
                    if (existingVmDict.TryGetValue(newSecurity, out var savedVM))
                    {
                        // CopyDataFrom also copies Security and IsVMLoaded from the snapshot, so a
                        // row shown before keeps its loaded state.
                        currentVM.CopyDataFrom(savedVM);
                    }
                    else
                    {
                        // 如果没有保存的数据，确保设置加载状态为false
                        currentVM.IsVMLoaded = false;
                    }

                    // Needed for the branch without saved data; in the other branch CopyDataFrom
                    // has already set this same security.
                    currentVM.Security = newSecurity;
                }
            }

            Security2VMDic.Clear();
            foreach (var vm in SecurityCollection)
            {
                // 如果已加载，刷新显示以确保正确
                if (vm.IsVMLoaded)
                {
                    // Loaded rows are redrawn so their views show the data copied in above;
                    // unloaded rows keep their current display until they are requested.
                    vm.IsVMLoaded = false;
                    vm.Refresh();
                    vm.IsVMLoaded = true;
                }

                Security2VMDic[vm.Security] = vm;
            }

            OnPropertyChanged("DataChange");
        }

        /// <summary>
        /// True once any single row holds loaded data; an empty list gives false.
        /// </summary>
        public bool IsListLoaded() => SecurityCollection.Any(vm => vm.IsVMLoaded);

        public Field CenterField {
            get
            {
                return _centerField;
            }

            set
            {
                // A new extra column re-requests data for every loaded row so the new field is
                // fetched and shown.
                if (_centerField != value)
                {
                    _centerField = value;
                    RefreshListBoxData();
                };
            }
        }

        /// <summary>
        /// Edits the shared _reqFields in place. Each optional group is added when any given
        /// security needs it and removed otherwise. CenterField is added here but never removed.
        /// </summary>
        private void GetRequestFields(List<Security> Securities)
        {
            // Example: one futures contract among stocks is enough to add previous settlement and
            // open for the whole request.
            if (Securities.Any(it => it.Market.IsFutureOrSpot() || it.Market.IsOption()))
            {
                if(!_reqFields.Contains(QuoteFields.pre_settlement))
                {
                    _reqFields.Add(QuoteFields.pre_settlement);
                }
                if(!_reqFields.Contains(QuoteFields.open))
                {
                    _reqFields.Add(QuoteFields.open);
                }
            }
            else 
            {
                if (_reqFields.Contains(QuoteFields.pre_settlement))
                {
                    _reqFields.Remove(QuoteFields.pre_settlement);
                }
                if (_reqFields.Contains(QuoteFields.open))
                {
                    _reqFields.Remove(QuoteFields.open);
                }
            }

            // Limit prices are fetched only while this setting string is exactly "true" and some
            // security is an option, a China future or a China stock; UpdateData reads them under
            // the same setting.
            if (personal_center.instance.GetValue("quotation_set/flag/rise_down_flag") == "true"
                && Securities.Any(a => a.Market.IsOption() || a.Market.IsChinaFutures() || a.Market.IsChinaStock()))
            {
                if (!_reqFields.Contains(QuoteFields.upperlim))
                {
                    _reqFields.Add(QuoteFields.upperlim);
                }
                if (!_reqFields.Contains(QuoteFields.lowerlim))
                {
                    _reqFields.Add(QuoteFields.lowerlim);
                }
            }
            else
            {
                if (_reqFields.Contains(QuoteFields.upperlim))
                {
                    _reqFields.Remove(QuoteFields.upperlim);
                }
                if (_reqFields.Contains(QuoteFields.lowerlim))
                {
                    _reqFields.Remove(QuoteFields.lowerlim);
                }
            }

            // original_code lets UpdateData show the raw contract code for option and arbitrage
            // securities.
            if (Securities.Any(a => a.Market.IsOptionOrArbitrageMarket()))
            {
                if (!_reqFields.Contains(QuoteFields.original_code))
                {
                    _reqFields.Add(QuoteFields.original_code);
                }
            }
            else
            {
                if (_reqFields.Contains(QuoteFields.original_code))
                {
                    _reqFields.Remove(QuoteFields.original_code);
                }
            }

            // The extra column is requested only when it is a QuoteField other than zero; a Field
            // of any other type is not added.
            if (!_reqFields.Contains(CenterField))
            {
                if (CenterField is QuoteField identifier && identifier != QuoteFields.zero)
                {
                    _reqFields.Add(identifier);
                }
            }
        }

        /// <summary>
        /// Takes a one-shot snapshot for the given securities. The current field set is fetched off
        /// the UI thread, and after the await each row found in the lookup is updated and marked
        /// loaded. A security missing from the reply shows placeholders instead, and an empty list
        /// returns at once.
        /// </summary>
        public async Task RequestData(List<Security> Securities)
        {
            if (Securities.Count == 0)
            {
                return;
            }

            GetRequestFields(Securities);

            // A copy, so a later GetRequestFields call cannot change the list this reply is parsed
            // with while the request is in flight.
            var currentFields = new List<QuoteField>(_reqFields);
            
            // 在后台线程中处理数据请求和数据转换
            var Data = await Task.Run(async () => {
                var rsp = await DataCenterWrap.RequestRealtimeV2(Securities, currentFields);
                // The conversion has to run before the Reset below clears the response.
                var result = new RealtimeReplyData(rsp, currentFields);
                // 立即清除所有数据
                rsp.Reset();
                return result;
            });

            LogHelper.Quote.LogDebug($"RequestData reply count:{Data.data.Count}");

            foreach (var sec in Securities)
            {
                // Securities removed from the list while the request ran are skipped.
                if (Security2VMDic.TryGetValue(sec, out var itemVM))
                {
                    if (Data.data.ContainsKey(sec))
                    {
                        itemVM.UpdateData(Data.data[sec], false, CenterField);
                    }
                    else
                    {
                        itemVM.ShowOutOfDateSecurity();
                    }
                    // Set in both branches, so a security without a reply is not requested again
                    // on the next visibility update.
                    itemVM.IsVMLoaded = true;
                }
            }
        }
        
        /// <summary>
        /// Re-requests either one target or every loaded row. The returned task is not awaited, so
        /// this returns before any row is updated.
        /// </summary>
        public void RefreshListBoxData(Security target = null)
        {
            List<Security> securities;
            if (target != null)
            {
                securities = new List<Security> { target };
            }
            else
            {
                securities = SecurityCollection.Where(s => s.IsVMLoaded).Select(s => s.Security).ToList();
            }
            RequestData(securities);
        }

        public void UnSubScriptioin()
        {
            // Bumping the version makes a DoSubscription still awaiting its jobs stop them on
            // return instead of installing them.
            ++_subscriptionVersion;
            _pushJobs?.Stop();
            _pushJobs?.Clear();
        }

        public void RefreshSubScriptioin()
        {
            // Only loaded rows are subscribed, which are rows inside the last reported visible
            // range that already have data.
            var Securities = SecurityCollection.Where(s => s.IsVMLoaded).Select(s => s.Security).ToList();
            DoSubscription(Securities);
        }

        /// <summary>
        /// Replaces the current subscription with one for the given securities. Old jobs are
        /// stopped before the new subscribe call. Empty input returns without touching the existing
        /// jobs.
        /// </summary>
        private async Task DoSubscription(List<Security> Securities)
        {
            if (Securities.Count == 0)
            {
                return;
            }

            var version = ++_subscriptionVersion;
            _pushJobs?.Stop();
            _pushJobs?.Clear();

            // Subscribes with a copy of the fields needed by all the given securities; the pushes
            // of these jobs are parsed with that copy.
            GetRequestFields(Securities);
            var fields = new List<QuoteField>(_reqFields);
            var jobs = await DataCenterWrap.SubscribeRealtimeV2(Securities, fields);

            // Example: two quick scrolls start calls with versions 5 and 6; when call 5 returns,
            // the counter reads 6, so its jobs are stopped and only call 6 installs its jobs.
            if (version != _subscriptionVersion)
            {
                new List<DataPushJob>(jobs).Stop();
                return;
            }

            // Assigned together with the jobs, so pushes from these jobs are parsed with exactly
            // the fields they were subscribed with.
            _pushFields = fields;
            foreach (var job in jobs)
            {
                job.Pushed += OnPushed;
            }

            _pushJobs?.AddRange(jobs);
        }

        /// <summary>
        /// Runs on the push thread. It ignores non-V2 responses and pushes during application
        /// shutdown. Parsing and row updates are queued to the UI dispatcher, so rows and the
        /// lookup are touched only there.
        /// </summary>
        private void OnPushed(DataPushJob pushJob, DataResponse rsp_v2)
        {
            if (rsp_v2 is not DataResponseV2 response)
            {
                return;
            }

            var dispatcher = (Application.Current as Application)?.Dispatcher;
            if (dispatcher == null || dispatcher.HasShutdownStarted || dispatcher.HasShutdownFinished)
            {
                return;
            }

            try
            {
                // InvokeAsync only queues the work; exceptions thrown inside it are logged by the
                // inner handler, and the outer one covers the queuing call itself.
                dispatcher.InvokeAsync(() =>
                {
                    try
                    {
                        // Parsed with the fields the job was subscribed with; pushes from jobs
                        // no longer current are ignored.
                        if (!_pushJobs.Contains(pushJob))
                        {
                            return;
                        }
                        var createdPushData = new GenericSubscribePushData(response, _pushFields);
                        foreach (var security in createdPushData.GetSecurities())
                        {
                            if (Security2VMDic.TryGetValue(security, out var itemVM))
                            {
                                // true marks this as a push, so the name and code colours are kept
                                // unless they are still empty.
                                itemVM.UpdateData(createdPushData.find_data_by_security(security), true, CenterField);

                                PushNotifyEvent?.Invoke();
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        APMLogger.AddQuoteExceptionAndLocal(ex, "FutureSecurityListViewModel.OnPushed");
                    }
                });
            }
            catch (Exception ex)
            {
                APMLogger.AddQuoteExceptionAndLocal(ex, "FutureSecurityListViewModel.OnPushed");
            }
        }
        
        /// <summary>
        /// Handles a visible-range report [first, last]. The range is clamped to the list, and
        /// visible rows still lacking data are collected. Every row outside the range is marked
        /// unloaded so it is requested again when it returns. Finally the missing rows are
        /// requested and the whole visible range is resubscribed.
        /// </summary>
        private async void ExecuteUpdateVisibleIndices(object param)
        {
            try
            {
                if (param is int[] indices && indices.Length == 2)
                {
                    int firstVisibleIndex = indices[0];
                    int lastVisibleIndex = indices[1];
                    int totalItems = SecurityCollection.Count;

                    int start = Math.Max(firstVisibleIndex, 0);
                    // Example: 10 rows with range [-2, 15] give start 0 and end 9; an empty list
                    // gives end -1, so no row is visited.
                    int end = Math.Min(lastVisibleIndex, totalItems - 1);
                    
                    var Securities = new List<Security>();
                    List<Security> currentVisibleItems = new();

                    for (int i = start; i <= end; i++)
                    {
                        var vm = SecurityCollection[i];
                        currentVisibleItems.Add(vm.Security);
                        if (!vm.IsVMLoaded)
                        {
                            
                            Securities.Add(vm.Security);
                        }
                    }

                    for (int ii = 0; ii < start; ii++)
                    {
                        // Marking off-screen rows unloaded also leaves them out of
                        // RefreshSubScriptioin and RefreshListBoxData.
                        SecurityCollection[ii].IsVMLoaded = false;
                    }
                    for (int ii = end + 1; ii < totalItems; ii++)
                    {
                        SecurityCollection[ii].IsVMLoaded = false;
                    }

                    // When every visible row already has data, nothing is requested and the
                    // existing subscription stays as it is.
                    if (currentVisibleItems.Count == 0 || Securities.Count == 0)
                    {
                        return;
                    }

                    // The snapshot finishes before subscribing; DoSubscription is not awaited, and
                    // its version counter handles overlapping calls.
                    await RequestData(Securities);

                    DoSubscription(currentVisibleItems);
                }
            }
            catch (Exception ex)
            {
                APMLogger.AddQuoteExceptionAndLocal(ex, "FutureSecurityListViewModel.ExecuteUpdateVisibleIndices");
            }
        }
    }
}
