/*
 * Drives the plan manager panel that sits beside a drawing-line chart, using one shared view
 * model. It tracks the chart's current market, code, period and applied plan share ID. From these
 * it fills bindable lists of period buttons, the local plan, subscribed plans, recommended plans
 * and a searchable list of securities. Chart code enters through InitPlanManager, SetNewSecurity
 * and SetPeriod, which update that state and then start HTTP requests that rebuild the plan lists
 * and cache plan pictures and avatars in a per-security folder. Commands built in the constructor
 * apply, subscribe, unsubscribe or open a plan's post, or switch the chart's period or security.
 * _currentAppliedID links the lists: -1 marks the local plan as applied, and any other value marks
 * the subscribed plan with that share ID.
 */
using Weldalio.Bratenor;
using Weldalio.Sdk.DrawLineTool;
using Weldalio.Core;
using Weldalio.DataVisualization.Component.DrawLineTool;
using Weldalio.DrawLineTool.Model;
using Weldalio.DrawLineTool.Util;
using Weldalio.Sdk;
using Weldalio.Util;
using Jalsavan.Sdk;
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Threading.Tasks;
using System.Net.Http;
using System.IO;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace Weldalio.DrawLineTool.MVVM
{
    /// <summary>
    /// Only reachable through GetInstance, so every caller shares one instance. The current market,
    /// code, period and applied ID fields are therefore state shared by all callers, and each entry
    /// point overwrites them.
    /// </summary>
    class PlanManagerVM : NotifyPropertyChanged
    {
        #region  声明字段

        /// <summary>
        /// Lock object used only by GetInstance when it creates the single instance.
        /// </summary>
        private static readonly object _locker = new object();
        private static PlanManagerVM _planManagerVM;

        /// <summary>
        /// Caption of the More button while no overflow period is selected; PeriodSelecteChanged,
        /// InitSelectedPeriods and SetPeriod reset the caption to it.
        /// </summary>
        private const string MORETEXT = "更多";

        /// <summary>
        /// Periods at list index 0 to 6 stay as buttons, because InitSelectedPeriods moves an entry
        /// to More only when index &gt; 6. That means seven buttons.
        /// RequestSubscribedPlanSecurityListAsync reuses the value as the entry count above which
        /// self-selected stocks are put first.
        /// </summary>
        private const int DISPLAYITEMMAXCOUNT = 6;

        //chart current security
        private Security _currentSecuity;

        /// <summary>
        /// Cache of every security that has subscribed plans, filled and ordered by
        /// RequestSubscribedPlanSecurityListAsync; the search box filters it into
        /// MatchedSecurityList. An empty cache makes the next ShowSecurityManagerWindow fetch
        /// again, so a security change, an unsubscribe or a close with clearing empties it.
        /// </summary>
        private List<SubscribePlanCountModel> _allDrawLineSecurityList = new List<SubscribePlanCountModel>();

        //插件画线图标
        private Grid _cutGrid;

        //Chart所选中的股票代码
        private string _currentCode = string.Empty;

        //Chart所选中的周期
        private string _currentPeriodID = string.Empty;

        //当前周期所应用的方案ShareID
        private long _currentAppliedID = -1;

        private string _codeNameTitle;


        /// <summary>
        /// Held as a string and compared with Security.Market.ToString(); a difference is what
        /// triggers rebuilding the period buttons.
        /// </summary>
        private string _currentMarket = string.Empty;

        private bool _securityManagerIsChecked;

        private ObservableCollection<PeriodInfoModel> _displayedPeriodList = new ObservableCollection<PeriodInfoModel>();

        private ObservableCollection<PeriodInfoModel> _morePeriodsList = new ObservableCollection<PeriodInfoModel>();

        private ObservableCollection<DrawLinePlanInfoModel> _myPlanList = new ObservableCollection<DrawLinePlanInfoModel>();

        private ObservableCollection<DrawLinePlanInfoModel> _subscribedPlanList = new ObservableCollection<DrawLinePlanInfoModel>();

        private ObservableCollection<DrawLinePlanInfoModel> _recommendPlanList = new ObservableCollection<DrawLinePlanInfoModel>();

        private string _moreBtnSelectedName = MORETEXT;

        private Visibility _moreBtnVisibility;

        private bool _moreBtnIsSelected;

        private Visibility _securityManagerVisible = Visibility.Collapsed;

        private string _searchText;

        private ObservableCollection<SubscribePlanCountModel> _matchedSecurityList = new ObservableCollection<SubscribePlanCountModel>();

        private Visibility _securityListVisible;

        private Visibility _notFoundTipVisible = Visibility.Collapsed;

        private Visibility _notFindSubscribedPlanTipVisibility = Visibility.Collapsed;

        private Visibility _clearSearchTextIconVisibility = Visibility.Collapsed;

        /// <summary>
        /// Each RequestSubscribedPlanInfoAsync call raises this counter and keeps its own number. A
        /// call whose number no longer matches stops adding, so only the newest call fills
        /// SubscribedPlanList.
        /// </summary>
        private int _subscribedRequestVersion;

        //头像路径
        private readonly string _backUpAvatarAddress = AppDomain.CurrentDomain.BaseDirectory + "res/user_avatar.png";

        #endregion


        #region 绑定属性
        public string FireImageAddress {get; set;} = AppDomain.CurrentDomain.BaseDirectory + "res/FireImage.png";

        /// <summary>
        /// Right-side title text, example: "(腾讯控股)"
        /// </summary>
        public string CodeNameTitle
        {
            get { return _codeNameTitle; }

            set
            {
                OnPropertyChanged(value, ref _codeNameTitle, "CodeNameTitle");
            }
        }

        /// <summary>
        /// Bindding for Switch Security Button
        /// </summary>
        public bool SecurityManagerIsChecked
        {
            get { return _securityManagerIsChecked; }

            set
            {
                OnPropertyChanged(value, ref _securityManagerIsChecked, "SecurityManagerIsChecked");
            }
        }

        /// <summary>
        /// Collection setters assign without raising a change notice. The class itself only clears
        /// and refills the existing instances, and bound views observe those changes.
        /// </summary>
        public ObservableCollection<PeriodInfoModel> DisplayedPeriodList
        {
            get { return _displayedPeriodList; }

            set
            {
                _displayedPeriodList = value;
            }
        }

        public ObservableCollection<PeriodInfoModel> MorePeriodsList
        {
            get { return _morePeriodsList; }

            set
            {
                _morePeriodsList = value;
            }
        }

        public ObservableCollection<DrawLinePlanInfoModel> MyPlanList
        {
            get { return _myPlanList; }

            set
            {
                _myPlanList = value;
            }
        }

        public ObservableCollection<DrawLinePlanInfoModel> SubscribedPlanList
        {
            get { return _subscribedPlanList; }

            set
            {
                _subscribedPlanList = value;
            }
        }

        public ObservableCollection<DrawLinePlanInfoModel> RecommendPlanList
        {
            get { return _recommendPlanList; }

            set
            {
                _recommendPlanList = value;
            }
        }


        public string MoreBtnSelectedName
        {
            get { return _moreBtnSelectedName; }

            set
            {
                OnPropertyChanged(value, ref _moreBtnSelectedName, "MoreBtnSelectedName");
            }
        }

        public Visibility MoreBtnVisibility
        {
            get { return _moreBtnVisibility; }

            set
            {
                OnPropertyChanged(value, ref _moreBtnVisibility, "MoreBtnVisibility");
            }
        }

        public bool MoreBtnIsSelected
        {
            get { return _moreBtnIsSelected; }

            set
            {
                OnPropertyChanged(value, ref _moreBtnIsSelected, "MoreBtnIsSelected");
            }
        }

        /// <summary>
        /// 切换股票列表的搜索栏
        /// </summary>
        public Visibility SecurityManagerVisible
        {
            get { return _securityManagerVisible; }

            set
            {
                OnPropertyChanged(value, ref _securityManagerVisible, "SecurityManagerVisible");
            }
        }

        public string SearchText
        {
            get { return _searchText; }

            set
            {
                OnPropertyChanged(value, ref _searchText, "SearchText");

                // Runs after the notification on every assignment, including the resets this class
                // makes. So setting SearchText to empty also refilters MatchedSecurityList while
                // the picker is open, and does nothing while it is closed.
                OnSearchTextChanged(_searchText);
            }
        }

        public ObservableCollection<SubscribePlanCountModel> MatchedSecurityList
        {
            get { return _matchedSecurityList; }

            set
            {
                _matchedSecurityList = value;
            }
        }

        public Visibility SecurityListVisible
        {
            get { return _securityListVisible; }

            set
            {
                OnPropertyChanged(value, ref _securityListVisible, "SecurityListVisible");
            }
        }

        public Visibility NotFoundTipVisible
        {
            get { return _notFoundTipVisible; }

            set
            {
                OnPropertyChanged(value, ref _notFoundTipVisible, "NotFoundTipVisible");
            }
        }


        public Visibility NotFindSubscribedPlanTipVisibility
        {
            get { return _notFindSubscribedPlanTipVisibility; }

            set
            {
                OnPropertyChanged(value, ref _notFindSubscribedPlanTipVisibility, "NotFindSubscribedPlanTipVisibility");
            }
        }

        public Visibility ClearSearchTextIconVisibility
        {
            get { return _clearSearchTextIconVisibility; }

            set
            {
                OnPropertyChanged(value, ref _clearSearchTextIconVisibility, "ClearSearchTextIconVisibility");
            }
        }
        #endregion

        #region 声明命令
        public RelayCommand OpenSecurityManagerWindow { get; set; }

        public RelayCommand CloseSecurityManagerWindow { get; set; }

        public RelayCommand PeriodSelectedCommand { get; set; }

        public RelayCommand UseDrawLinePlanCommand { get; set; }

        public RelayCommand NoLongerSubscribePlanCommand { get; set; }

        public RelayCommand ViewPlanDetailPostCommand { get; set; }

        public RelayCommand ViewPlanUpdateCommand { get; set; }

        public RelayCommand SelectSecurityCommand { get; set; }

        public RelayCommand SubscribePlanCommand { get; set; }
        #endregion





        /// <summary>
        /// Wires each command to its handler. Handlers that return a Task are started without being
        /// awaited, so their results are not observed here. Because this constructor runs only
        /// through GetInstance, the ApplyPeriod handler is attached once, and each ApplyPeriod
        /// event rebuilds the period buttons.
        /// </summary>
        private PlanManagerVM()
        {
            PeriodSelectedCommand = new RelayCommand(null, (o) =>
             {
                 // true means a period click also switches the chart's period, not just the button
                 // flags.
                 PeriodSelecteChanged(o, true);
             });

            UseDrawLinePlanCommand = new RelayCommand(null, (o) =>
             {
                 UseDrawLinePlan(o);
             });

            NoLongerSubscribePlanCommand = new RelayCommand(null, (o) =>
           {
               NoLongerSubscribePlanAsync(o);
           });

            ViewPlanDetailPostCommand = new RelayCommand(null, (o) =>
             {
                 // false opens the post stored with the plan itself, without a server lookup.
                 ViewPlanUpdate(o, false);
             });

            ViewPlanUpdateCommand = new RelayCommand(null, (o) =>
             {
                 // true first asks the server for the post of the plan's latest share, so an
                 // updated plan opens its newest post.
                 ViewPlanUpdate(o, true);
             });

            SelectSecurityCommand = new RelayCommand(null, (o) =>
            {
                // true switches the chart to the clicked security, which also closes the picker
                // with clearing.
                SelectSecurity(o, true);
            });

            OpenSecurityManagerWindow = new RelayCommand(null, (o) =>
           {
               ShowSecurityManagerWindow();
           });

            CloseSecurityManagerWindow = new RelayCommand(null, (o) =>
          {
              // false keeps the fetched security list and the search text, so reopening reuses
              // them without a new request.
              HideSecurityManagerWindow(false);
          });

            SubscribePlanCommand = new RelayCommand(null, (o) =>
          {
              SubscribeRecommendPlanAsync(o);
          });

            AppService.ConsoleEvent.ApplyPeriod += InitSelectedPeriods;
        }



        #region  对外方法

        public static PlanManagerVM GetInstance()
        {
            // Double-checked locking: the outer check skips the lock once the instance exists. The
            // inner check stops two threads that both saw null from each creating an instance.
            if (_planManagerVM == null)
            {
                lock (_locker)
                {
                    if (_planManagerVM == null)
                    {
                        _planManagerVM = new PlanManagerVM();
                    }
                }
            }

            return _planManagerVM;
        }

        /// <summary>
        /// Toggles the security picker. When it is already checked, the picker closes and keeps its
        /// cache. Otherwise it opens, fetches the security list on the first open, or reuses the
        /// cache and only reselects the current code. SecurityManagerIsChecked is set only at the
        /// end, so SearchText resets made during the fetch do not filter a list that is still being
        /// built.
        /// </summary>
        private async Task ShowSecurityManagerWindow()
        {
            if (SecurityManagerIsChecked)
            {
                HideSecurityManagerWindow(false);
            }
            else
            {
                SecurityManagerVisible = Visibility.Visible;

                SecurityListVisible = Visibility.Visible;

                // The cache is empty after a security change, an unsubscribe, a close with
                // clearing, or a failed fetch, so the list is requested again.
                if (_allDrawLineSecurityList.Count == 0)
                {
                    MatchedSecurityList.Clear();

                    //获取方案列表所有股票
                    await RequestSubscribedPlanSecurityListAsync();

                    // Each fetched security is shown, and the one matching the chart's current
                    // code is pre-selected.
                    if (_allDrawLineSecurityList != null && _allDrawLineSecurityList.Count > 0)
                    {
                        foreach (var item in _allDrawLineSecurityList)
                        {
                            if (item.Code == _currentCode)
                            {
                                item.SecuritySelected = true;
                            }

                            MatchedSecurityList.Add(item);
                        }
                    }
                    else
                    {
                        // Either no security has subscribed plans or the request failed. Both
                        // cases show the not-found tip instead of an empty list.
                        NotFoundTipVisible = Visibility.Visible;

                        SecurityListVisible = Visibility.Collapsed;
                    }
                }
                else
                {
                    // Cache present: only the selection flags in the current MatchedSecurityList
                    // are updated. false keeps the chart on its security.
                    SelectSecurity(_currentCode, false);
                }

                SecurityManagerIsChecked = true;
            }
        }

        /// <summary>
        /// SecurityManagerIsChecked is cleared first, so the SearchText reset below runs
        /// OnSearchTextChanged as a no-op instead of refilling MatchedSecurityList. Passing true
        /// also empties the cache, so the next open fetches securities again.
        /// </summary>
        private void HideSecurityManagerWindow(bool clearSearchText)
        {
            SecurityManagerIsChecked = false;

            SecurityManagerVisible = Visibility.Collapsed;

            SecurityListVisible = Visibility.Collapsed;

            if (clearSearchText)
            {
                MatchedSecurityList.Clear();

                _allDrawLineSecurityList.Clear();

                SearchText = string.Empty;

                ClearSearchTextIconVisibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// 不切图： 当前Grid选择周期
        /// 切图：如果在右侧直接选择Grid周期，则图或者Grid周期
        /// </summary>
        /// <param name="o"></param>
        private void PeriodSelecteChanged(object o, bool trigerEvent)
        {
            // Only int IDs are handled. A match among the buttons selects that button, deselects
            // the others and resets More to its default. Otherwise the More entries are searched,
            // and a match's name is shown on the More button. With trigerEvent false only the
            // flags change; UpdatePlanInfo uses this to sync the buttons to a period the chart
            // already has.
            if (o is int selID)
            {
                bool isFindSelPeriod = false;
                string selName = string.Empty;
                foreach (var item in DisplayedPeriodList)
                {
                    if (item.PeriodID == selID)
                    {
                        item.IsSelected = true;

                        selName = item.PeriodName;
                        isFindSelPeriod = true;
                    }
                    else
                    {
                        item.IsSelected = false;
                    }
                }

                if (isFindSelPeriod)
                {
                    MoreBtnIsSelected = false;

                    MoreBtnSelectedName = MORETEXT;

                    if (trigerEvent)
                    {
                        ChangeSelectedChartPeriod(selName, selID);
                    }
                }
                else
                {
                    // Reached only when no button matched. The first loop has therefore already
                    // deselected every button.
                    foreach (var item in MorePeriodsList)
                    {
                        if (item.PeriodID == selID)
                        {
                            MoreBtnIsSelected = true;

                            MoreBtnSelectedName = item.PeriodName;

                            selName = item.PeriodName;
                            isFindSelPeriod = true;

                            if (trigerEvent)
                            {
                                ChangeSelectedChartPeriod(selName, selID);
                            }

                            break;
                        }
                    }

                    // An ID found in neither list leaves all buttons unselected and More on its
                    // default caption, and the chart is not switched.
                    if (!isFindSelPeriod)
                    {
                        MoreBtnIsSelected = false;

                        MoreBtnSelectedName = MORETEXT;
                    }
                }
            }
        }

        /// <summary>
        /// Takes a share ID, marks the matching plan in both lists as applied and clears the flag
        /// on all others. The local entry has share ID -1, so passing -1 applies the chart's own
        /// drawing. An ID found in neither list only clears the flags and applies nothing.
        /// </summary>
        private void UseDrawLinePlan(object o)
        {
            if (o is long didShareID)
            {
                try
                {
                    long planShareID = -1;
                    bool isFindPlan = false;
                    foreach (var item in MyPlanList)
                    {
                        if (item.ShareID == didShareID)
                        {
                            isFindPlan = true;

                            item.PlanApplied = true;

                            planShareID = item.ShareID;
                        }
                        else
                        {
                            item.PlanApplied = false;
                        }
                    }

                    // Both lists are walked in full, so exactly one entry across them ends up
                    // applied when the ID exists in one of them.
                    foreach (var item in SubscribedPlanList)
                    {
                        if (item.ShareID == didShareID)
                        {
                            item.PlanApplied = true;

                            planShareID = item.ShareID;

                            isFindPlan = true;
                        }
                        else
                        {
                            item.PlanApplied = false;
                        }
                    }

                    if (isFindPlan)
                    {
                        // Calls SendActionInPage with this menu path. It then stores the applied
                        // ID and drops any line still being drawn, before ApplyDrawlinePlan loads
                        // the plan for the current market, code and period.
                        BratenorControl.SendActionInPage(1, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, new string[] { "画线", "方案管理", "切换方案" });

                        _currentAppliedID = didShareID;

                        DrawlineManager.GetInstance().CurrentFunc?.RemoveUnfinishedLine();

                        DrawlinePlanShareManager.GetInstance().ApplyDrawlinePlan(planShareID, _currentMarket, _currentCode, _currentPeriodID);
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions are logged with the share ID. Flags set before the failure stay
                    // as they were left.
                    APMLogger.AddQuoteExceptionAndLocal(ex, "UseDrawLinePlan.PlanManagerVM", $"Use DrawLine Plan shareID = {didShareID}, error:{ex}");
                }
            }
        }

        /// <summary>
        /// An async void method, so this try/catch is the only place its exceptions are caught. The
        /// post ID and latest share ID are taken from the subscribed list, or from the recommended
        /// list if the share is not subscribed. The loops do not break, so with duplicate share IDs
        /// the last match wins.
        /// </summary>
        private async void ViewPlanUpdate(object o, bool viewLatestPost)
        {
            if (o is long didShareID)
            {
                try
                {
                    long postID = -1;
                    long latestShareID = -1;
                    bool isFindPlan = false;
                    foreach (var item in SubscribedPlanList)
                    {
                        if (item.ShareID == didShareID)
                        {
                            postID = item.PostID;

                            latestShareID = item.LatestShareID;

                            isFindPlan = true;
                        }
                    }

                    // Recommended plans are searched only when the share was not found among the
                    // subscribed ones.
                    if (!isFindPlan)
                    {
                        foreach (var item in RecommendPlanList)
                        {
                            if (item.ShareID == didShareID)
                            {
                                postID = item.PostID;

                                latestShareID = item.LatestShareID;

                                isFindPlan = true;
                            }
                        }
                    }

                    // An unknown share ID opens nothing.
                    if (isFindPlan)
                    {
                        await ViewPostDetailAsync(viewLatestPost, postID, latestShareID);
                    }
                }
                catch (Exception ex)
                {
                    APMLogger.AddQuoteExceptionAndLocal(ex, $"View plan post detail error! shareID = {didShareID}", string.Empty);
                }
            }
        }

        private async Task ViewPostDetailAsync(bool viewLatestPost, long postID, long latestShareID)
        {
            if (viewLatestPost)
            {
                // Asks the server for the post of latestShareID. The post ID in the reply replaces
                // the stored one, so an updated plan opens its newest post.
                string requestURL = string.Format(HttpManager.GetReplaceUrl(UrlType.GetSharedPostInfo), latestShareID);

                string JsonResult = await DrawlineUtil.DrawlineHttpCommonRequestAsync(HttpMethod.Get, requestURL, "application/x-www-form-urlencoded", string.Empty);

                if (!string.IsNullOrEmpty(JsonResult))
                {
                    var resultModel = JsonHelper.DeserializeObjectByString<GetSharedPostInfoResponseModel>(JsonResult);

                    // A reply that cannot be parsed, or that has a non-zero code, is logged and
                    // opens nothing. An empty reply is skipped without logging.
                    if (resultModel != null && resultModel.Code == 0)
                    {
                        LogHelper.Quote.LogWhenInnerUser("Get Shared Post Information data success!");

                        long newPostID = resultModel.Data.Post.Pid;

                        string postURL = string.Format(HttpManager.GetReplaceUrl(UrlType.ViewPostDetailByDrawLine), newPostID);

                        DrawlinePlanShareManager.GetInstance().OpenWebDialogWindow("正文", postURL);
                    }
                    else
                    {
                        LogHelper.Quote.LogError($"Get Shared Post Information data error! Code = {resultModel?.Code}");
                    }
                }
            }
            else
            {
                // The stored post ID is used directly, without any request.
                string postURL = string.Format(HttpManager.GetReplaceUrl(UrlType.ViewPostDetailByDrawLine), postID);

                DrawlinePlanShareManager.GetInstance().OpenWebDialogWindow("正文", postURL);
            }
        }

        /// <summary>
        /// Marks the matching entry selected and clears the others. With updateSecurity the chart
        /// is switched and the method returns at once. ChangeSelectedChartSecurity can empty
        /// MatchedSecurityList through HideSecurityManagerWindow(true), so the index loop must not
        /// continue after it.
        /// </summary>
        private void SelectSecurity(object o, bool updateSecurity)
        {
            if (o is string selCode)
            {
                for (int i = 0; i < MatchedSecurityList.Count; i++)
                {
                    var item = MatchedSecurityList[i];

                    if (item.Code == selCode)
                    {
                        item.SecuritySelected = true;

                        if (updateSecurity)
                        {
                            ChangeSelectedChartSecurity(item.Market, item.Code);

                            return;
                        }
                    }
                    else
                    {
                        item.SecuritySelected = false;
                    }
                }
            }
        }

        /// <summary>
        /// Takes the share ID of a recommended plan. For a plan on the chart's current code and
        /// period, the user is first asked whether it should replace a subscribed plan with the
        /// same latest share ID. Other plans are subscribed straight away. Local lists change only
        /// after the server reports success.
        /// </summary>
        private async Task SubscribeRecommendPlanAsync(object o)
        {
            if (o is long didShareID)
            {
                BratenorControl.SendActionInPage(1, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, new string[] { "画线", "方案管理", "订阅方案" });

                foreach (var item in RecommendPlanList)
                {
                    if (item.ShareID == didShareID)
                    {
                        bool startSubscribe = false;

                        long cancelShareID = -1;

                        // Only a plan for the current code and period can clash, because
                        // SubscribedPlanList holds only that code and period's plans.
                        if ((item.PeriodID == _currentPeriodID) && (item.Code == _currentCode))
                        {
                            if (ConfirmUpdateSubscribedPlan(item, out cancelShareID))
                            {
                                startSubscribe = await SubscribePlanReuqestAsync(didShareID, item.UserID);
                            }
                        }
                        else
                        {
                            startSubscribe = await SubscribePlanReuqestAsync(didShareID, item.UserID);
                        }

                        // Returns when the user declined, the request failed or the server
                        // refused. The recommended entry then keeps its unsubscribed state.
                        if (!startSubscribe)
                        {
                            return;
                        }

                        // Dispatcher.Invoke runs the list edits on the UI thread, where the bound
                        // ObservableCollections are observed. The plan joins SubscribedPlanList
                        // only when it belongs to the chart's current code and period.
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            item.IsRecommendPlanSubscribed = true;

                            if ((item.PeriodID == _currentPeriodID) && (item.Code == _currentCode))
                            {
                                // Copies the recommended entry into a new subscribed model and
                                // inserts it at the top. Its images are reloaded from their files,
                                // and the avatar falls back to the bundled one when its file is
                                // missing.
                                DrawLinePlanInfoModel plan = new DrawLinePlanInfoModel();

                                plan.PlanID = item.PlanID;
                                plan.EndTime = item.EndTime;
                                plan.HeadPicture = item.HeadPicture;

                                plan.HeadPictureAddress = item.HeadPictureAddress;
                                if (!File.Exists(plan.HeadPictureAddress))
                                {
                                    plan.HeadPictureAddress = _backUpAvatarAddress;
                                }
                                plan.HeadPicture = DrawlineUtil.GetBitmapImageFromFile(plan.HeadPictureAddress);

                                plan.LocalPicture = item.LocalPicture;
                                plan.PictureLocalAddress = item.PictureLocalAddress;
                                plan.LocalPicture = DrawlineUtil.GetBitmapImageFromFile(plan.PictureLocalAddress);

                                plan.PostID = item.PostID;
                                plan.SecurityInfo = item.SecurityInfo;
                                plan.ShareID = item.ShareID;
                                plan.LatestShareID = item.LatestShareID;
                                plan.NickName = item.NickName;
                                plan.NoLongerSubscribeVisible = true;
                                plan.StartTime = item.StartTime;
                                plan.Title = item.Title;
                                // Content takes the post time, as InitsubscribePlanInfoAsync does
                                // for subscribed plans. In the recommended entry, Content holds
                                // the post text.
                                plan.Content = item.PostTime;
                                plan.UserID = item.UserID;

                                plan.PeriodID = item.PeriodID;

                                SubscribedPlanList.Insert(0, plan);

                                //取消一个订阅方案
                                if (cancelShareID != -1)
                                {
                                    foreach (var recommend in RecommendPlanList)
                                    {
                                        if (recommend.ShareID == cancelShareID)
                                        {
                                            recommend.IsRecommendPlanSubscribed = false;
                                            break;
                                        }
                                    }

                                    // FirstOrDefault returns null when no match exists, which the
                                    // null check below handles.
                                    DrawLinePlanInfoModel cancelPlan = SubscribedPlanList.FirstOrDefault(x => x.ShareID == cancelShareID);

                                    if (cancelPlan != null)
                                    {
                                        SubscribedPlanList.Remove(cancelPlan);

                                        // If the replaced plan was applied, the new one is applied
                                        // in its place with the current market, code and period.
                                        // The chart then keeps showing a shared plan.
                                        if (cancelPlan.PlanApplied)
                                        {
                                            _currentAppliedID = didShareID;

                                            plan.PlanApplied = true;

                                            DrawlinePlanShareManager.GetInstance().ApplyDrawlinePlan(didShareID, _currentMarket, _currentCode, _currentPeriodID);
                                        }
                                    }
                                }
                            }
                        });

                        // Stops at the first recommended entry with this share ID.
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// 初始化Local Plan
        /// </summary>
        /// <param name="localPlanPic"></param>
        private void InitLocalPlan(BitmapImage localPlanPic)
        {
            // Rebuilds MyPlanList as exactly one entry that stands for the chart's own drawing.
            // Its share and plan IDs are -1, so UseDrawLinePlan and SetPlanSelected address it
            // like a shared plan. It is applied only while _currentAppliedID is -1, and its bottom
            // info, content and unsubscribe parts are hidden.
            MyPlanList.Clear();

            DrawLinePlanInfoModel model = new DrawLinePlanInfoModel();

            model.PlanID = -1;

            model.LocalPicture = localPlanPic;

            model.Title = "我的画线";

            model.ShareID = -1;

            model.PlanApplied = _currentAppliedID == -1;

            model.HadUpdate = false;

            model.NoLongerSubscribeVisible = false;

            model.BottomInfoVisibility = Visibility.Collapsed;

            model.IsRecommendPlan = false;

            model.ContentVisibility = Visibility.Collapsed;

            MyPlanList.Add(model);
        }

        /// <summary>
        /// Returns true without asking when no subscribed plan shares the new plan's latest share
        /// ID; cancelShareID then stays -1. On the first match it shows the replace prompt and
        /// returns the user's choice. cancelShareID is set either way, and the caller uses it only
        /// after a true result.
        /// </summary>
        private bool ConfirmUpdateSubscribedPlan(DrawLinePlanInfoModel plan, out long cancelShareID)
        {
            bool continueSubscribe = true;

            cancelShareID = -1;

            //只允许每个周期最多一个订阅方案(FatherPID==PlanID为同一方案)
            foreach (var item in SubscribedPlanList)
            {
                if (item.LatestShareID == plan.LatestShareID)
                {
                    continueSubscribe = DrawLineCommon.ShowNotifyBox("是否替换方案" + item.Title + "？", "确定", "取消");

                    cancelShareID = item.ShareID;

                    break;
                }
            }

            return continueSubscribe;
        }

        /// <summary>
        /// Chart切周期
        /// </summary>
        /// <param name="name"></param>
        /// <param name="periodID"></param>
        private void ChangeSelectedChartPeriod(string name, int periodID)
        {
            // Without a current chart function nothing happens.
            if (DrawlineManager.GetInstance().CurrentFunc != null)
            {
                // IDs equal to WEEK plus one, HalfYear or YEAR are lowered by one before they
                // reach SetOwnerPeriod. For example, an ID one above WEEK's value arrives as
                // WEEK's value, while WEEK itself passes unchanged.
                if (periodID - 1 == (int)PeriodType.WEEK ||
                    periodID == (int)PeriodType.HalfYear ||
                    periodID == (int)PeriodType.YEAR)
                {
                    periodID--;
                }

                DrawlineManager.GetInstance().CurrentFunc.SetOwnerPeriod(name, periodID);
            }
        }

        /// <summary>
        /// Chart切股票
        /// </summary>
        /// <param name="market"></param>
        /// <param name="code"></param>
        private void ChangeSelectedChartSecurity(string market, string code)
        {
            // Closes the picker with clearing before switching, which resets the cached securities
            // and the search text. Without a current chart function neither step runs and the
            // picker stays open.
            if (DrawlineManager.GetInstance().CurrentFunc != null)
            {
                Security security = new Security(market, code);

                HideSecurityManagerWindow(true);

                DrawlineManager.GetInstance().CurrentFunc.SetOwnerSecurity(security);
            }
        }

        /// <summary>
        /// Builds a subscribed-plan model from one server record for the given market and code. An
        /// existing cached file is reused as is and is never refreshed here. The share counts as
        /// applied if it equals either the passed applied ID or the current field.
        /// </summary>
        private async Task<DrawLinePlanInfoModel> InitsubscribePlanInfoAsync(SubscribedPlanResponseData data, string market, string code, long appliedPlanShareID)
        {
            DrawLinePlanInfoModel plan = new DrawLinePlanInfoModel();

            plan.PlanID = data.PlanID;

            // Plan pictures are cached as {ShareID}.png in the {market}_{code} folder under
            // DrawLineFolder, and downloaded only when that file is missing.
            string pictureLocalAddress = $"{DrawLineCommon.DrawLineFolder}\\{market}_{code}\\{data.ShareID}.png";
            if (!File.Exists(pictureLocalAddress))
            {
                await DrawlineUtil.DownloadImageAsync(data.PictureAddress, pictureLocalAddress);
            }

            plan.PictureLocalAddress = pictureLocalAddress;

            plan.LocalPicture = DrawlineUtil.GetBitmapImageFromFile(pictureLocalAddress);

            plan.Title = data.Title;

            plan.ShareID = data.ShareID;

            plan.PeriodID = _currentPeriodID;

            plan.PostID = data.PID;

            if (appliedPlanShareID == data.ShareID)
            {
                plan.PlanApplied = true;
            }

            // A plan counts as updated when it is not deleted and a newer share has replaced it.
            // For example, ShareID 100 with LatestShareID 105 sets HadUpdate, 100 with 100 does
            // not, and a deleted plan never does.
            if (!data.Deleted && data.LatestShareID != data.ShareID)
            {
                plan.HadUpdate = true;
            }
            plan.LatestShareID = data.LatestShareID;

            // The avatar is cached next to the picture as {ShareID}_avator.png. A failed download
            // switches to the bundled avatar.
            plan.HeadPictureAddress = $"{DrawLineCommon.DrawLineFolder}\\{market}_{code}\\{data.ShareID}_avator.png";
            if (!File.Exists(plan.HeadPictureAddress))
            {
                bool downloadAvatorSuccess = await DrawlineUtil.DownloadImageAsync(data.Avatar, plan.HeadPictureAddress);

                // This assignment runs when the download fails, replacing the missing avatar
                // path with the fallback avatar.
                if (!downloadAvatorSuccess)
                {
                    plan.HeadPictureAddress = _backUpAvatarAddress;
                }
            }

            plan.HeadPicture = DrawlineUtil.GetBitmapImageFromFile(plan.HeadPictureAddress);

            plan.UserID = data.UserID;

            plan.NickName = data.Nickname;

            plan.StartTime = data.StartTime;

            plan.EndTime = data.EndTime;

            plan.Deleted = data.Deleted;

            plan.PostTime = DrawlineUtil.ConvertToDateTime(data.PostTime, "yyyy-MM-dd");

            // Subscribed plans show their post date where recommended plans show post text.
            plan.Content = plan.PostTime;

            plan.NoLongerSubscribeVisible = true;

            //Plan Applied just Applied on current period.
            if (plan.ShareID == _currentAppliedID)
            {
                plan.PlanApplied = true;
            }

            // Marks the same share in the recommended list. InitRecommendPlanInfoAsync checks the
            // other way, so the mark is set whichever list is filled first.
            foreach (var item in RecommendPlanList)
            {
                if (item.ShareID == plan.ShareID)
                {
                    item.IsRecommendPlanSubscribed = true;

                    break;
                }
            }

            return plan;
        }

        /// <summary>
        /// Builds a recommended-plan model. The picture and avatar caching follow the same rules as
        /// subscribed plans, and both kinds share the same file names per share ID.
        /// </summary>
        private async Task<DrawLinePlanInfoModel> InitRecommendPlanInfoAsync(SharePlanRecommendModel data, string market, string code)
        {
            DrawLinePlanInfoModel plan = new DrawLinePlanInfoModel();

            // IDs arrive as strings. TryParse leaves 0 when a value is not a number, so a
            // malformed ID becomes plan or share ID 0.
            long.TryParse(data.Share.PlanID, out long planID);

            plan.PlanID = planID;

            plan.Title = data.Post.Title;

            //Convert HTML to Normal Content.
            plan.Content = this.ReplaceHTMLEmoJiFace(data.Post.Content);

            long.TryParse(data.Share.ShareID, out long shareID);

            plan.ShareID = shareID;

            long.TryParse(data.Share.LatestShareID, out long latestShareID);

            plan.LatestShareID = latestShareID;

            plan.Code = data.Share.Code;

            plan.PeriodID = data.Share.Period;


            // The cache folder comes from the market and code passed in, which are the chart's
            // current ones, not from the plan's own Code.
            string pictureLocalAddress = $"{DrawLineCommon.DrawLineFolder}\\{market}_{code}\\{shareID}.png";
            if (!File.Exists(pictureLocalAddress))
            {
                await DrawlineUtil.DownloadImageAsync(data.Share.ImageUrl, pictureLocalAddress);
            }

            plan.PictureLocalAddress = pictureLocalAddress;

            plan.LocalPicture = DrawlineUtil.GetBitmapImageFromFile(pictureLocalAddress);

            plan.PostID = data.Post.Pid;

            plan.PostTime = DrawlineUtil.ConvertToDateTime(data.Post.TimeStamp, "yyyy-MM-dd");

            plan.HeadPictureAddress = $"{DrawLineCommon.DrawLineFolder}\\{market}_{code}\\{shareID}_avator.png";
            if (!File.Exists(plan.HeadPictureAddress))
            {
                bool downloadAvatorSuccess = await DrawlineUtil.DownloadImageAsync(data.User.Avatar, plan.HeadPictureAddress);

                if (!downloadAvatorSuccess)
                {
                    plan.HeadPictureAddress = _backUpAvatarAddress;
                }
            }

            plan.HeadPicture = DrawlineUtil.GetBitmapImageFromFile(plan.HeadPictureAddress);

            plan.NickName = data.User.NickName;

            // Joins CodeName and PeriodName with two spaces.
            plan.SecurityInfo = data.Share.CodeName + "  " + data.Share.PeriodName;

            plan.IsRecommendPlan = true;

            plan.NoLongerSubscribeVisible = false;

            plan.BottomInfoVisibility = Visibility.Collapsed;

            // The subscribed mark is set only if the share is already in SubscribedPlanList, which
            // holds the current period only.
            foreach (var item in SubscribedPlanList)
            {
                if (item.ShareID == plan.ShareID)
                {
                    plan.IsRecommendPlanSubscribed = true;

                    break;
                }
            }

            return plan;
        }

        private string ReplaceHTMLEmoJiFace(string content)
        {
            //Convert HTML to Normal Content.
            Regex emojiReg = new Regex("<[^<>]*?title=\"([^\"]*)\"[^<>]*>");

            // Replaces each tag that has a title attribute with that attribute's text and leaves
            // other markup untouched. For example, 'hi <img src="a" title="[ok]">' becomes 'hi
            // [ok]'.
            return emojiReg.Replace(content, "$1");
        }

        /// <summary>
        /// 客户取消订阅某个方案
        /// </summary>
        /// <param name="shareID"></param>
        private void CancelSubscribePlan(long shareID)
        {
            // The item is looked up before DeletePlanFile removes it from SubscribedPlanList, so
            // its PlanApplied flag can still be read afterwards. An unknown share ID changes
            // nothing.
            var item = SubscribedPlanList.Where(x => x.ShareID == shareID).FirstOrDefault();

            if (item != null)
            {
                // Empties the security cache, so the picker fetches the list again on its next
                // open.
                _allDrawLineSecurityList.Clear();

                SearchText = string.Empty;

                ClearSearchTextIconVisibility = Visibility.Collapsed;

                // Removes the plan from the list, clears its recommended mark and deletes its
                // cached files.
                DeletePlanFile(shareID);

                //如退订的方案正在应用，则恢复原样。
                if (item.PlanApplied)
                {
                    // When the removed plan was applied, the stored applied ID for this market,
                    // code and period is saved as "-1". Every chart function showing that same
                    // market, code and period then reloads its drawings with no shared plan.
                    _currentAppliedID = -1;

                    DrawlinePlanShareManager.GetInstance().SaveAppliedPlanSharedID(_currentMarket, _currentCode, _currentPeriodID, ((long)(-1)).ToString());

                    foreach (var drawlineChartFunc in DrawlineManager.GetInstance().DrawLineChartFunctions)
                    {
                        string FuncMarket = drawlineChartFunc.CurrentSecurity.Market.ToString();

                        string FuncCode = drawlineChartFunc.CurrentSecurity.Code.ToString();

                        string FuncPeriodID = drawlineChartFunc.GetPeriodID(true);

                        if (string.Equals(FuncMarket, _currentMarket) && string.Equals(FuncCode, _currentCode) && string.Equals(FuncPeriodID, _currentPeriodID))
                        {
                            IndicatorKeyHelper.GetInditorID(drawlineChartFunc.IsCandle(), drawlineChartFunc.IndicatorKey);

                            drawlineChartFunc.AppliedPlanShareID = -1;

                            drawlineChartFunc.StartLoadDrawlineDataAsync();
                        }
                    }

                    // MyPlanList holds only the local entry, so this marks the local drawing as
                    // applied again.
                    foreach (var item2 in MyPlanList)
                    {
                        item2.PlanApplied = true;
                    }
                }
            }
        }

        private void OnSearchTextChanged(string text)
        {
            // Does nothing while the picker is not checked. This is why resets that run before it
            // opens, or after it closes, leave MatchedSecurityList alone.
            if (SecurityManagerIsChecked)
            {
                MatchedSecurityList.Clear();

                if (!string.IsNullOrEmpty(text))
                {
                    ClearSearchTextIconVisibility = Visibility.Visible;

                    // Trimmed and upper-cased once. The code and the GetFirstSpell result are
                    // upper-cased too, so those checks ignore case.
                    text = text.Trim().ToUpper();

                    foreach (var item in _allDrawLineSecurityList)
                    {
                        // The name is compared with the upper-cased text as it is stored, using an
                        // ordinal Contains.
                        if (item.Code.ToUpper().Contains(text) || (item.CodeName.Contains(text)))
                        {
                            MatchedSecurityList.Add(item);
                        }
                        else if (PinYinClass.GetFirstSpell(item.CodeName).ToUpper().Contains(text))
                        {
                            MatchedSecurityList.Add(item);
                        }
                    }

                    // The not-found tip replaces the list when nothing matches.
                    if (MatchedSecurityList.Count == 0)
                    {
                        NotFoundTipVisible = Visibility.Visible;

                        SecurityListVisible = Visibility.Collapsed;
                    }
                    else
                    {
                        NotFoundTipVisible = Visibility.Collapsed;

                        SecurityListVisible = Visibility.Visible;
                    }
                }
                else
                {
                    ClearSearchTextIconVisibility = Visibility.Collapsed;

                    // Empty text shows the whole cache, or the tip when the cache is empty.
                    if (_allDrawLineSecurityList.Count == 0)
                    {
                        NotFoundTipVisible = Visibility.Visible;

                        SecurityListVisible = Visibility.Collapsed;
                    }
                    else
                    {
                        NotFoundTipVisible = Visibility.Collapsed;

                        SecurityListVisible = Visibility.Visible;

                        MatchedSecurityList.Clear();

                        foreach (var item in _allDrawLineSecurityList)
                        {
                            MatchedSecurityList.Add(item);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Syncs the view model to a chart function. updateSharePlan refreshes the local picture
        /// and the subscribed list. updateSearchRelatedPlans empties the security cache and reloads
        /// the recommended plans and the title. Both are always set when forceUpdate is true.
        /// </summary>
        private void UpdatePlanInfo(DrawLineChartFunction func, bool forceUpdate)
        {
            SecurityManagerIsChecked = false;

            SecurityManagerVisible = Visibility.Collapsed;

            NotFoundTipVisible = Visibility.Collapsed;

            string curretMarket = func.CurrentSecurity.Market.ToString();

            string curretCode = func.CurrentSecurity.Code.ToString();

            string periodID = func.GetPeriodID(true);

            //Check if shared plan applied
            long newAppliedID = DrawlinePlanShareManager.GetInstance().GetAppliedPlanShareID(curretMarket, curretCode, periodID);

            //是否切股票，或者切周期或者切方案
            bool updateSharePlan = false;
            // Any change of market, code or period string, or of the stored applied share ID,
            // counts as a change.
            if (forceUpdate || !string.Equals(curretMarket, _currentMarket) || !string.Equals(curretCode, _currentCode) || !string.Equals(periodID, _currentPeriodID) || (newAppliedID != _currentAppliedID))
            {
                updateSharePlan = true;
            }

            //只切换股票时，更新股票列表
            bool updateSearchRelatedPlans = false;
            // Here the != comparison on Security decides, not the string fields.
            if (forceUpdate || _currentSecuity == null || func.CurrentSecurity != _currentSecuity)
            {
                _allDrawLineSecurityList.Clear();

                SearchText = string.Empty;

                ClearSearchTextIconVisibility = Visibility.Collapsed;

                updateSearchRelatedPlans = true;
            }

            // Security, applied ID and period are stored before the buttons are synced, because
            // InitSelectedPeriods and PeriodSelecteChanged read them. _currentMarket still holds
            // the old value at the check below; that is how a market change is detected.
            _currentSecuity = func.CurrentSecurity;

            _currentAppliedID = newAppliedID;

            _currentPeriodID = periodID;

            //Init Selected Periods on UI
            if (DisplayedPeriodList.Count == 0)
            {
                InitSelectedPeriods();
            }
            else if (!string.Equals(func.CurrentSecurity.Market.ToString(), _currentMarket))
            {
                InitSelectedPeriods();
            }
            else
            {
                // A period ID that is not a whole number throws here, and InitPlanManager's catch
                // logs it.
                int selID = int.Parse(_currentPeriodID);

                PeriodSelecteChanged(selID, false);
            }

            _currentMarket = curretMarket;

            _currentCode = curretCode;

            if (updateSharePlan)
            {
                //用当前Function的最新画线截图Update Local Plan Model
                string localPictureFilePath = DrawlinePlanShareManager.GetInstance().GetSharedPlanFilePath(_currentMarket, _currentCode, _currentPeriodID, string.Empty, "Local", "png");

                BitmapImage localImage;
                // With no shared plan applied, the chart is first written to the local file. The
                // picture loaded next then shows the current drawing.
                if (_currentAppliedID == -1)
                {
                    string folder = DrawlinePlanShareManager.GetInstance().GetSecurityFolderPath(_currentMarket, _currentCode);

                    string filename = DrawlinePlanShareManager.GetInstance().GetSharedPlanFileName(_currentPeriodID, string.Empty, "Local", "png");

                    //Load图片不完全的话用当前图片overwrite
                    func.ScreenShotToFile(folder, filename);
                }

                localImage = DrawlineUtil.GetBitmapImageFromFile(localPictureFilePath);

                InitLocalPlan(localImage);

                // These requests are not awaited; they run fire-and-forget and clear their lists
                // first. An older call stops adding once a newer call has started.
                RequestSubscribedPlanInfoAsync();

            }

            if (updateSearchRelatedPlans)
            {
                //Subscribed Plans populated according to securities.
                RequestRecommendPlanInfoAsync();

                //Create Right-Side Title 显示股票名称
                UpdateCodeNameAsync();
            }
        }

        /// <summary>
        /// 创建右侧标题
        /// </summary>
        private async Task UpdateCodeNameAsync()
        {
            // A null or bad security clears the title.
            if (Security.IsNullOrBad(_currentSecuity))
            {
                CodeNameTitle = string.Empty;
                return;
            }

            string codeName = await DrawLineShareHelper.GetSecurityNameAsync(_currentSecuity);

            if (string.IsNullOrEmpty(codeName))
            {
                CodeNameTitle = string.Empty;
            }
            else
            {
                // The awaited name is wrapped in parentheses; an empty name clears the title
                // instead.
                CodeNameTitle = "(" + codeName + ")";
            }

        }

        /// <summary>
        /// 切图后 更新Local画图以及Subscribed当前周期
        /// </summary>
        private void UpdateLocalAndSubcribedPlans()
        {
            //切换周期，方案截取标准

            //Check if shared plan applied
            long newAppliedID = DrawlinePlanShareManager.GetInstance().GetAppliedPlanShareID(_currentMarket, _currentCode, _currentPeriodID);

            // Re-reads the stored applied share ID for the current market, code and period,
            // because each period keeps its own applied plan. The local plan and the subscribed
            // list are then rebuilt from it.
            _currentAppliedID = newAppliedID;

            //用当前Function的最新画线截图Update Local Plan Model
            string localPictureFilePath = DrawlinePlanShareManager.GetInstance().GetSharedPlanFilePath(_currentMarket, _currentCode, _currentPeriodID, string.Empty, "Local", "png");

            // When no shared plan is applied and a grid has been supplied, the grid is captured to
            // the local file and that image is used. Otherwise the picture saved earlier is
            // loaded.
            if (_currentAppliedID == -1 && _cutGrid != null)
            {
                string folder = DrawlinePlanShareManager.GetInstance().GetSecurityFolderPath(_currentMarket, _currentCode);
                BitmapImage localImage = DrawlineUtil.ScreenShot(folder, localPictureFilePath, _cutGrid);
                InitLocalPlan(localImage);
            }
            else
            {
                //Maybe this is going to affect loading logic for future implementation.
                BitmapImage localImage = DrawlineUtil.GetBitmapImageFromFile(localPictureFilePath);

                InitLocalPlan(localImage);
            }

            // Started without awaiting; the version counter keeps an older call from filling the
            // list.
            RequestSubscribedPlanInfoAsync();
        }

        #endregion

        #region API
        /// <summary>
        /// 从IDrawlinePlanShareManager接口来。
        /// </summary>
        /// <param name="func"></param>
        public void InitPlanManager(DrawLineChartFunction func, bool forceUpdate)
        {
            // A null function, security or data provider is ignored. Exceptions from
            // UpdatePlanInfo are logged, not rethrown, so state stays as far as UpdatePlanInfo had
            // got.
            try
            {
                if ((func == null) || (func.CurrentSecurity == null) || (func.DataProvider == null))
                {
                    return;
                }

                UpdatePlanInfo(func, forceUpdate);

            }
            catch (System.Exception ex)
            {
                APMLogger.AddQuoteExceptionAndLocal(ex, "Share plan manager init error! Code = " + func.CurrentSecurity.Code.ToString());
            }
        }

        public void InitSelectedPeriods()
        {
            // Also reached from the ApplyPeriod event; before any security is known there is
            // nothing to build.
            if (_currentSecuity == null)
            {
                return;
            }

            List<PeriodInformation> periodsList = DrawlinePlanShareManager.GetInstance().GetSelectedPeriodsList(_currentSecuity.Market);

            // A null period list leaves the existing buttons as they are.
            if (periodsList != null)
            {
                DisplayedPeriodList.Clear();

                MorePeriodsList.Clear();

                MoreBtnIsSelected = false;

                MoreBtnSelectedName = MORETEXT;

                int index = 0;

                // The entry whose ID matches _currentPeriodID is marked, so that field must be set
                // before this call. Example: ten periods give seven buttons and three More
                // entries. If the match is one of the three, the More button is selected and shows
                // its name.
                foreach (var item in periodsList)
                {
                    PeriodInfoModel periodModel = new PeriodInfoModel() { PeriodName = item.PeriodName, PeriodID = item.PeriodID };

                    if (index > DISPLAYITEMMAXCOUNT)
                    {
                        if (item.PeriodID.ToString() == _currentPeriodID)
                        {
                            periodModel.IsSelected = true;

                            MoreBtnIsSelected = true;

                            MoreBtnSelectedName = item.PeriodName;
                        }

                        MorePeriodsList.Add(periodModel);
                    }
                    else
                    {
                        if (item.PeriodID.ToString() == _currentPeriodID)
                        {
                            periodModel.IsSelected = true;
                        }

                        DisplayedPeriodList.Add(periodModel);
                    }

                    index++;
                }

                // Seven or fewer periods leave More empty, so the More button is collapsed.
                if (MorePeriodsList.Count == 0)
                {
                    MoreBtnVisibility = Visibility.Collapsed;
                }
                else
                {
                    MoreBtnVisibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Chart Trigger this Method to change plans.
        /// </summary>
        /// <param name="func"></param>
        public void SetNewSecurity(Security security, int periodID, Grid grid)
        {
            // Called when the chart switches security. Code, grid and period are stored before a
            // market change rebuilds the buttons, so the right period is marked. Unlike
            // UpdatePlanInfo, _currentMarket is updated here before the rebuild.
            _currentSecuity = security;

            _currentCode = security.Code.ToString();

            _cutGrid = grid;

            _currentPeriodID = periodID.ToString();

            if (security.Market.ToString() != _currentMarket)
            {
                _currentMarket = security.Market.ToString();

                InitSelectedPeriods();
            }

            // Resets the security cache and search, then reloads the local, subscribed and
            // recommended plans and the title for the new security.
            _allDrawLineSecurityList.Clear();

            SearchText = string.Empty;

            ClearSearchTextIconVisibility = Visibility.Collapsed;

            UpdateLocalAndSubcribedPlans();

            //Subscribed Plans populated according to securities.
            RequestRecommendPlanInfoAsync();

            //Create Right-Side Title 显示股票名称
            UpdateCodeNameAsync();
        }

        public void SetPeriod(Security security, int periodID, Grid grid)
        {
            // A security other than the current one is ignored.
            if (security != _currentSecuity)
            {
                return;
            }

            bool findPeriod = false;

            _currentSecuity = security;

            //Check if Market still same.
            if (security.Market.ToString() != _currentMarket)
            {
                // This runs before _currentPeriodID is updated, so it marks the old period. The
                // loops below then move the selection to the new one.
                InitSelectedPeriods();
            }


            // Remembers the entry that was selected before, so it can be reselected if the new
            // period is in neither list.
            PeriodInfoModel lastSelect = null;
            foreach (var item in DisplayedPeriodList)
            {
                if (item.PeriodID == periodID)
                {
                    if (!item.IsSelected)
                    {
                        item.IsSelected = true;
                    }

                    findPeriod = true;
                }
                else
                {
                    if (item.IsSelected)
                    {
                        lastSelect = item;
                    }

                    item.IsSelected = false;
                }
            }

            if (findPeriod)
            {
                MoreBtnSelectedName = MORETEXT;

                MoreBtnIsSelected = false;
            }

            foreach (var item in MorePeriodsList)
            {
                if (item.PeriodID == periodID)
                {
                    if (!item.IsSelected)
                    {
                        item.IsSelected = true;

                        MoreBtnIsSelected = true;

                        MoreBtnSelectedName = item.PeriodName;

                        findPeriod = true;
                    }

                }
                else
                {
                    if (item.IsSelected)
                    {
                        lastSelect = item;
                    }

                    item.IsSelected = false;
                }
            }

            //If not Found Period, need Undo Last Select Period Status
            if (!findPeriod)
            {
                if (lastSelect != null)
                {
                    lastSelect.IsSelected = true;
                }

                return;
            }

            // Only a found period updates the grid and the period and reloads the period-dependent
            // local and subscribed plans.
            _cutGrid = grid;

            _currentPeriodID = periodID.ToString();

            //Local Image / Subscribed plan List
            UpdateLocalAndSubcribedPlans();
        }

        /// <summary>
        /// Marks the plan with this share ID as applied in both lists and clears the rest.
        /// _currentAppliedID changes only on a match, so an unknown ID clears every flag but leaves
        /// the field as it was.
        /// </summary>
        public void SetPlanSelected(long shareID)
        {
            foreach (var item in MyPlanList)
            {
                if (item.ShareID == shareID)
                {
                    item.PlanApplied = true;

                    _currentAppliedID = shareID;
                }
                else
                {
                    item.PlanApplied = false;
                }
            }

            foreach (var item in SubscribedPlanList)
            {
                if (item.ShareID == shareID)
                {
                    item.PlanApplied = true;

                    _currentAppliedID = shareID;
                }
                else
                {
                    item.PlanApplied = false;
                }
            }
        }

        public void DeletePlanFile(long shareID)
        {
            // Runs even when the share is not in SubscribedPlanList.
            DrawlinePlanShareManager.GetInstance().SharedPlanIsDownload[shareID] = false;

            if (SubscribedPlanList != null)
            {
                DrawLinePlanInfoModel item = SubscribedPlanList.Where(x => x.ShareID == shareID).FirstOrDefault();

                if (item != null)
                {
                    SubscribedPlanList.Remove(item);

                    // Shows the empty tip when the last subscribed plan is removed.
                    if (SubscribedPlanList.Count == 0)
                    {
                        NotFindSubscribedPlanTipVisibility = Visibility.Visible;
                    }

                    // A recommended entry with the same share ID uses the same picture and avatar
                    // paths. Its subscribed mark is cleared and the files are kept; they are
                    // deleted only when no such entry exists. The bundled avatar is never deleted.
                    bool findInRecommendList = false;
                    foreach (var item2 in RecommendPlanList)
                    {
                        if (item2.ShareID == item.ShareID)
                        {
                            item2.IsRecommendPlanSubscribed = false;

                            findInRecommendList = true;

                            break;
                        }
                    }
                    if (!findInRecommendList)
                    {
                        //删除本地方案
                        File.Delete(item.PictureLocalAddress);

                        if (item.HeadPictureAddress != _backUpAvatarAddress)
                        {
                            File.Delete(item.HeadPictureAddress);
                        }
                    }

                    // XML files are searched only in the folder of the security now shown, and
                    // only for the current period.
                    string path = $"{DrawLineCommon.DrawLineFolder}\\{_currentMarket}_{_currentCode}\\";

                    var files = Directory.GetFiles(path);

                    foreach (var item2 in files)
                    {
                        var fileExtesion = Path.GetExtension(item2);
                        var fileName = item2;
                        // A shared plan's pages are saved as "{shareID}_{period}_{page}.xml", so
                        // only names that start with this share ID and the current period are
                        // deleted; share 12 at period 5 does not match "123_5_K.xml" or "5_12.xml".
                        if (Path.GetFileName(fileName).StartsWith($"{shareID}_{_currentPeriodID}_") && fileExtesion == ".xml")
                        {
                            File.Delete(item2);
                        }
                    }
                }
            }
        }
        #endregion

        #region 请求网络接口

        /// <summary>
        /// 请求当前股票+周期已订阅的方案数据
        /// </summary>
        private async Task RequestSubscribedPlanInfoAsync()
        {
            try
            {
                // Taken before the list is cleared and the request sent, so a later call makes
                // this number stale.
                int requestVersion = ++_subscribedRequestVersion;

                // Cleared before the request so stale plans disappear at once, and the tip stays
                // hidden while loading.
                SubscribedPlanList.Clear();

                NotFindSubscribedPlanTipVisibility = Visibility.Collapsed;

                string requestURL = string.Format(HttpManager.GetReplaceUrl(UrlType.SubscribedPlan), _currentMarket, _currentCode, _currentPeriodID);

                string JsonResult = await DrawlineUtil.DrawlineHttpCommonRequestAsync(HttpMethod.Get, requestURL, "application/x-www-form-urlencoded", string.Empty);

                // Checked again after each per-plan await below, since a newer call may have
                // cleared the list and started refilling it.
                if (requestVersion != _subscribedRequestVersion)
                {
                    return;
                }

                if (!string.IsNullOrEmpty(JsonResult))
                {
                    var resultModel = JsonHelper.DeserializeObjectByString<SubscribedPlanReplyModel>(JsonResult);

                    if (resultModel != null)
                    {
                        if (resultModel.Code == 0)
                        {
                            LogHelper.Quote.LogWhenInnerUser($"Get subscribe plan data success, subscribe plan count = {resultModel.Data.Count}.");

                            if (resultModel.Data.Count > 0)
                            {
                                SubscribedPlanList.Clear();

                                foreach (var item in resultModel.Data)
                                {
                                    var plan = await InitsubscribePlanInfoAsync(item, _currentMarket, _currentCode, _currentAppliedID);

                                    if (requestVersion != _subscribedRequestVersion)
                                    {
                                        return;
                                    }

                                    // Rechecked after the awaits because _currentAppliedID can
                                    // change while the images download.
                                    if (plan.ShareID == _currentAppliedID)
                                    {
                                        plan.PlanApplied = true;
                                    }

                                    SubscribedPlanList.Add(plan);
                                }

                                // Only a success with at least one plan returns here. An empty or
                                // unparsable reply, a non-zero code or zero plans fall through to
                                // the tip.
                                return;
                            }
                        }
                        else
                        {
                            LogHelper.Quote.LogError($"Get subscribe plan data error! Code = {resultModel.Code}");
                        }
                    }
                }

                NotFindSubscribedPlanTipVisibility = Visibility.Visible;
            }
            catch (Exception ex)
            {
                // An exception also shows the tip, even if some plans were already added.
                NotFindSubscribedPlanTipVisibility = Visibility.Visible;

                APMLogger.AddQuoteExceptionAndLocal(ex, "RequestSubscribedPlanInfoAsync.PlanManagerVM", string.Empty);
            }
        }

        /// <summary>
        /// Returns true only when the reply parses and its status_code is 0. An empty reply,
        /// another code, a missing field or any exception, including a status_code that is not a
        /// number, gives false.
        /// </summary>
        private async Task<bool> SubscribePlanReuqestAsync(long shareID, long userID)
        {
            try
            {
                string requestURL = string.Format(HttpManager.GetReplaceUrl(UrlType.Subscribe), shareID, userID);

                string JsonResult = await DrawlineUtil.DrawlineHttpCommonRequestAsync(HttpMethod.Get, requestURL, "application/x-www-form-urlencoded", string.Empty);

                if (!string.IsNullOrEmpty(JsonResult))
                {
                    JsonNode jsonNode = JsonNode.Parse(JsonResult);
                    var jsonToken = jsonNode["status_code"];

                    if ((jsonToken != null) && ((int)jsonToken == 0))
                    {
                        LogHelper.Quote.LogWhenInnerUser($"Subscribe plan success, shearID = {shareID}, userID = {userID}");

                        return true;
                    }
                    else
                    {
                        LogHelper.Quote.LogError($"Subscribe plan error, shearID = {shareID}, userID = {userID}, Code = {jsonToken}");
                    }
                }

                return false;
            }
            catch (Exception ex)
            {
                APMLogger.AddQuoteExceptionAndLocal(ex, $"Subscribe plan error, shearID = {shareID}, userID = {userID}", string.Empty);

                return false;
            }
        }

        /// <summary>
        /// 请求当前股票+周期 推荐的方案信息
        /// </summary>
        private async Task RequestRecommendPlanInfoAsync()
        {
            try
            {
                // Cleared first so plans of the previous security vanish at once. There is no
                // version check, so overlapping calls can both add entries.
                RecommendPlanList.Clear();

                string requestURL = string.Format(HttpManager.GetReplaceUrl(UrlType.RecommendPlan), _currentMarket, _currentCode);

                string JsonResult = await DrawlineUtil.DrawlineHttpCommonRequestAsync(HttpMethod.Get, requestURL, "application/x-www-form-urlencoded", string.Empty);

                if (!string.IsNullOrEmpty(JsonResult))
                {
                    var recommendPlans = JsonHelper.DeserializeObjectByString<SharePlanRecommendResponseModel>(JsonResult);

                    if (recommendPlans != null)
                    {
                        if (recommendPlans.Code == 0)
                        {
                            RecommendPlanList.Clear();

                            // Plans are built one at a time, each awaiting its image downloads, so
                            // the list grows as each one finishes.
                            foreach (var item in recommendPlans.Data)
                            {
                                var model = await InitRecommendPlanInfoAsync(item, _currentMarket, _currentCode);

                                RecommendPlanList.Add(model);
                            }

                            LogHelper.Quote.LogWhenInnerUser($"Get subscribe plan data success, recommend plans count = {recommendPlans.Data.Count}");

                            return;
                        }
                        else
                        {
                            LogHelper.Quote.LogError($"Get recommend plan data error! Code = {recommendPlans.Code}");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // On failure the list stays as far as it had been filled, and the error is logged.
                APMLogger.AddQuoteExceptionAndLocal(ex, "Get recommend plan data error");
            }
        }

        /// <summary>
        /// 请求不再订阅该方案
        /// </summary>
        /// <returns></returns>
        private async Task NoLongerSubscribePlanAsync(object o)
        {
            // Sends the cancel request for the share. A status_code of 0 removes the plan locally
            // through CancelSubscribePlan on the UI thread. Any other reply changes nothing and is
            // not logged; exceptions are logged.
            if (o is long didShareID)
            {
                try
                {
                    BratenorControl.SendActionInPage(1, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, new string[] { "画线", "方案管理", "取消订阅" });

                    string requestURL = string.Format(HttpManager.GetReplaceUrl(UrlType.Cancel), didShareID);

                    string JsonResult = await DrawlineUtil.DrawlineHttpCommonRequestAsync(HttpMethod.Get, requestURL, "application/x-www-form-urlencoded", string.Empty);

                    if (!string.IsNullOrEmpty(JsonResult))
                    {
                        JsonNode jsonNode = JsonNode.Parse(JsonResult);
                        var jsonToken = jsonNode["status_code"];

                        if ((jsonToken != null) && ((int)jsonToken == 0))
                        {
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                CancelSubscribePlan(didShareID);

                                LogHelper.Quote.LogWhenInnerUser("Cancel subscribe drawline plan success！");
                            });
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Quote.LogError($"Cancel shareID={didShareID} subscribe drawline plan error:{ex.ToString()}");

                    APMLogger.AddQuoteExceptionAndLocal(ex, $"Cancel shareID={didShareID} subscribe drawline plan");
                }
            }
        }

        /// <summary>
        /// Fetches every security that has subscribed plans and rebuilds the cache. Any failure
        /// empties the cache and resets the search text.
        /// </summary>
        private async Task RequestSubscribedPlanSecurityListAsync()
        {
            try
            {
                string requestURL = HttpManager.GetReplaceUrl(UrlType.SubscribedPlanSecurityCount);

                string JsonResult = await DrawlineUtil.DrawlineHttpCommonRequestAsync(HttpMethod.Get, requestURL, "application/x-www-form-urlencoded", string.Empty);

                if (!string.IsNullOrEmpty(JsonResult))
                {
                    var planCountModel = JsonHelper.DeserializeObjectByString<SubscribedPlanCountReplyModel>(JsonResult);

                    if (planCountModel.Code == 0)
                    {
                        _allDrawLineSecurityList.Clear();

                        // The empty assignment still goes through the SearchText setter. That
                        // setter runs OnSearchTextChanged, which does nothing until
                        // ShowSecurityManagerWindow marks the picker checked.
                        if (string.IsNullOrEmpty(SearchText))
                        {
                            SearchText = string.Empty;

                            ClearSearchTextIconVisibility = Visibility.Collapsed;
                        }

                        //订阅方案大于6个，置顶，或者订阅方案少
                        if (planCountModel.Data.Count > DISPLAYITEMMAXCOUNT)
                        {
                            var selfStockList = await DrawlinePlanShareManager.GetInstance().GetSelftStockList();

                            Dictionary<Security, int> securityOrderList = new Dictionary<Security, int>();

                            List<SubscribePlanCountModel> remainingList = new List<SubscribePlanCountModel>();

                            if (selfStockList != null && selfStockList.Count > 0)
                            {
                                foreach (var item in planCountModel.Data)
                                {
                                    // Example: self list [B, A] and data A, B, C give B at index
                                    // 0, A at index 1, then C among the rest.
                                    int indexSecurity = selfStockList.FindIndex(x => x.Market.ToString() == item.Market && x.Code.ToString() == item.Code);

                                    if (indexSecurity > -1)
                                    {
                                        securityOrderList.Add(selfStockList[indexSecurity], indexSecurity);
                                    }
                                    else
                                    {
                                        remainingList.Add(item);
                                    }
                                }

                                //Order by 自己stock list里面总数
                                List<SubscribePlanCountModel> orderByCustom = planCountModel.Data;

                                foreach (var item in securityOrderList.OrderBy(x => x.Value))
                                {
                                    SubscribePlanCountModel model = orderByCustom.Find(x => x.Market == item.Key.Market.ToString() && x.Code == item.Key.Code.ToString());

                                    if (model != null)
                                    {
                                        _allDrawLineSecurityList.Add(model);
                                    }
                                }
                            }
                            else
                            {
                                // With no self-selected stocks, every entry is sorted by plan
                                // count.
                                remainingList = planCountModel.Data;
                            }

                            //Order 剩余的
                            remainingList = remainingList.OrderByDescending(x => long.TryParse(x.PlanNumber, out long planCount) ? planCount : 0).ToList();

                            _allDrawLineSecurityList.AddRange(remainingList);
                        }
                        else
                        {
                            List<SubscribePlanCountModel> orderByPlanCount = planCountModel.Data.OrderByDescending(x => long.TryParse(x.PlanNumber, out long planCount) ? planCount : 0).ToList();

                            _allDrawLineSecurityList.AddRange(orderByPlanCount);
                        }

                        LogHelper.Quote.LogWhenInnerUser($"Get subscribed plan count success!");
                    }
                    else
                    {
                        // A non-zero code empties the cache; ShowSecurityManagerWindow then shows
                        // the not-found tip.
                        _allDrawLineSecurityList.Clear();

                        SearchText = string.Empty;

                        ClearSearchTextIconVisibility = Visibility.Collapsed;
                    }
                }
                else
                {
                    _allDrawLineSecurityList.Clear();
                    SearchText = string.Empty;
                    ClearSearchTextIconVisibility = Visibility.Collapsed;
                }
            }
            catch (Exception ex)
            {
                _allDrawLineSecurityList.Clear();

                SearchText = string.Empty;

                APMLogger.AddQuoteExceptionAndLocal(ex, "RequestSubscribedPlanSecurityListAsync.PlanManagerVM", string.Empty);
            }
        }
        #endregion
    }
}
