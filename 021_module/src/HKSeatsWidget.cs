/*
 * Shows two side-by-side lists for the current security: the HKMR fields with bid prices and
 * counts on the left, and the HKMC fields with ask prices and counts on the right. Setting a valid
 * security while the widget is visible fetches the previous close, sends a one-shot request for
 * the seat, price and count fields, and opens a push subscription for the same fields. Both the
 * request reply and each push copy the ten-level price and count strings into shared lists, then
 * hand HkManger's data for each side to a new HkSeatsHelper. The MRIteams and MCIteams setters
 * render on the dispatcher and raise a flag for each side. A push builds a helper for a side only
 * when that side's setter has run since the last one.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Sdk;
using System.Collections.Generic;
using System.Windows.Threading;
using Weldalio.Sdk.Quotes;
using RealtimeReplyData = Weldalio.Sdk.Quotes.RealtimeReplyData;
using System.Linq;
using System.Collections.ObjectModel;
using Weldalio.Core;
using QuoteField = Weldalio.Core.QuoteField;

namespace module {
    public class HKSeatsWidget:Weldalio.Sdk.ModuleModel.Widget,Weldalio.Sdk.ModuleModel.ISecuritySettable,ISetHKIteams {
        
        /// <summary>
        /// Current live subscription, or null when the feed is stopped; while the widget is hidden,
        /// the security setter resubscribes only when this is non-null.
        /// </summary>
        public GenericSubscriptor brief_subscriptor;
        public Grid rootPanel=new Grid();
        /// <summary>
        /// Starts as BadSecurity, so the setter's early return keeps anything from loading until a
        /// real security is set.
        /// </summary>
        private Security _security=Security.BadSecurity;

        #region "UI control Big Variable"
        public  ListBox LeftBox=new ListBox();
        public   ListBox RightBox=new ListBox();
        /// <summary>
        /// LastChildFill false keeps each list box at its own size rather than stretching it across
        /// the dock panel's remaining space.
        /// </summary>
        public DockPanel LeftDock=new DockPanel(){LastChildFill = false};
        public DockPanel RightDock=new DockPanel(){LastChildFill = false};
        #endregion

        #region "Variables"
        /// <summary>
        /// Sixty fields in a fixed order: ten HKMR, ten HKMC, then ten bid prices, ten bid counts,
        /// ten ask prices and ten ask counts. GetSeatsData takes twenty entries starting at HKMR1
        /// in each pushed record, which matches the seat fields only when they arrive in this order
        /// and stay together.
        /// </summary>
        private static readonly List<Field> req_hk_xw_fields=new List<Field>{
                QuoteField.HKMR1,
                QuoteField.HKMR2,
                QuoteField.HKMR3,
                QuoteField.HKMR4,
                QuoteField.HKMR5,
                QuoteField.HKMR6,
                QuoteField.HKMR7,
                QuoteField.HKMR8,
                QuoteField.HKMR9,
                QuoteField.HKMR10,
                QuoteField.HKMC1,
                QuoteField.HKMC2,
                QuoteField.HKMC3,
                QuoteField.HKMC4,
                QuoteField.HKMC5,
                QuoteField.HKMC6,
                QuoteField.HKMC7,
                QuoteField.HKMC8,
                QuoteField.HKMC9,
                QuoteField.HKMC10,


                QuoteField.bid_price_1,
                QuoteField.bid_price_2,
                QuoteField.bid_price_3,
                QuoteField.bid_price_4,
                QuoteField.bid_price_5,
                QuoteField.bid_price_6,
                QuoteField.bid_price_7,
                QuoteField.bid_price_8,
                QuoteField.bid_price_9,
                QuoteField.bid_price_10,
                QuoteField.bid_count_1,
                QuoteField.bid_count_2,
                QuoteField.bid_count_3,
                QuoteField.bid_count_4,
                QuoteField.bid_count_5,
                QuoteField.bid_count_6,
                QuoteField.bid_count_7,
                QuoteField.bid_count_8,
                QuoteField.bid_count_9,
                QuoteField.bid_count_10,


                QuoteField.ask_price_1,
                QuoteField.ask_price_2,
                QuoteField.ask_price_3,
                QuoteField.ask_price_4,
                QuoteField.ask_price_5,
                QuoteField.ask_price_6,
                QuoteField.ask_price_7,
                QuoteField.ask_price_8,
                QuoteField.ask_price_9,
                QuoteField.ask_price_10,
                QuoteField.ask_count_1,
                QuoteField.ask_count_2,
                QuoteField.ask_count_3,
                QuoteField.ask_count_4,
                QuoteField.ask_count_5,
                QuoteField.ask_count_6,
                QuoteField.ask_count_7,
                QuoteField.ask_count_8,
                QuoteField.ask_count_9,
                QuoteField.ask_count_10

            }; 
        #endregion
        

        #region "Variables Defind"
        private List<string> _indexList=new List<string>();
        /// <summary>
        /// IsMrPushed and IsMcPushed are raised by the item setters and cleared by the push
        /// handler. IsRequested turns true once the request reply finds the security, and
        /// IsGotPrevClose stops GotPrevClose from fetching again.
        /// </summary>
        private bool IsMrPushed,IsMcPushed,IsRequested,IsGotPrevClose=false;
        /// <summary>
        /// One lock per side, held both around the push handler's flag test and around the setter's
        /// list box update.
        /// </summary>
        private object push_mr=new Object();
        private object push_mc=new Object();
        /// <summary>
        /// Holds the latest pushed record, first as the full field set and then as its twenty-entry
        /// seat slice.
        /// </summary>
        private Dictionary<Field, FieldValue> dic{get;set;} 
        private ObservableCollection<HKSeatsItem> _hkMCIteams=new ObservableCollection<HKSeatsItem>();
        private ObservableCollection<HKSeatsItem> _hkMRIteams=new ObservableCollection<HKSeatsItem>();
        #endregion

        #region [Request固定基础数据]
        /// <summary>
        /// GotListByDic reads each of these lists in order, so index 0 of the filled string list is
        /// level 1 and index 9 is level 10.
        /// </summary>
        private readonly List<QuoteField> req_BuyPrices = new List<QuoteField>{
                        QuoteField.bid_price_1,
                        QuoteField.bid_price_2,
                        QuoteField.bid_price_3,
                        QuoteField.bid_price_4,
                        QuoteField.bid_price_5,
                        QuoteField.bid_price_6,
                        QuoteField.bid_price_7,
                        QuoteField.bid_price_8,
                        QuoteField.bid_price_9,
                        QuoteField.bid_price_10
                    };
        private readonly List<QuoteField> req_BuyCounts = new List<QuoteField>{
                        QuoteField.bid_count_1,
                        QuoteField.bid_count_2,
                        QuoteField.bid_count_3,
                        QuoteField.bid_count_4,
                        QuoteField.bid_count_5,
                        QuoteField.bid_count_6,
                        QuoteField.bid_count_7,
                        QuoteField.bid_count_8,
                        QuoteField.bid_count_9,
                        QuoteField.bid_count_10
                    };
        private readonly List<QuoteField> req_SellCounts = new List<QuoteField>{
                    QuoteField.ask_count_1,
                    QuoteField.ask_count_2,
                    QuoteField.ask_count_3,
                    QuoteField.ask_count_4,
                    QuoteField.ask_count_5,
                    QuoteField.ask_count_6,
                    QuoteField.ask_count_7,
                    QuoteField.ask_count_8,
                    QuoteField.ask_count_9,
                    QuoteField.ask_count_10
                };
        private readonly List<QuoteField> req_SellPrices = new List<QuoteField>{
                    
                    QuoteField.ask_price_1,
                    QuoteField.ask_price_2,
                    QuoteField.ask_price_3,
                    QuoteField.ask_price_4,
                    QuoteField.ask_price_5,
                    QuoteField.ask_price_6,
                    QuoteField.ask_price_7,
                    QuoteField.ask_price_8,
                    QuoteField.ask_price_9,
                    QuoteField.ask_price_10
                };
        private readonly List<QuoteField> req_BuySeatsData = new List<QuoteField>{
                    QuoteField.HKMR1,
                    QuoteField.HKMR2,
                    QuoteField.HKMR3,
                    QuoteField.HKMR4,
                    QuoteField.HKMR5,
                    QuoteField.HKMR6,
                    QuoteField.HKMR7,
                    QuoteField.HKMR8,
                    QuoteField.HKMR9,
                    QuoteField.HKMR10
                };
        private readonly List<QuoteField> req_SellSeatsData = new List<QuoteField>{
                    QuoteField.HKMC1,
                    QuoteField.HKMC2,
                    QuoteField.HKMC3,
                    QuoteField.HKMC4,
                    QuoteField.HKMC5,
                    QuoteField.HKMC6,
                    QuoteField.HKMC7,
                    QuoteField.HKMC8,
                    QuoteField.HKMC9,
                    QuoteField.HKMC10
            };

        #endregion

        #region [填充数据基础数据]
        /// <summary>
        /// PrevClose and the four string lists are written by request replies and pushes and read
        /// by the item setters when their dispatched actions run, so the presenter sees whatever
        /// was last written. PrevClose stays empty until the previous-close reply arrives.
        /// </summary>
        private string PrevClose=string.Empty;
            List<string> BuyPriceList=new List<string>(); 
            List<string> BuyCountList=new List<string>();
            List<string> SellPriceList=new List<string>();
            List<string> SellCountList=new List<string>();
        
        #endregion
        /// <summary>
        /// Lays out two equal star columns, with the buy dock on the left and the sell dock on the
        /// right. Disabling horizontal scrolling and CanContentScroll makes each list box scroll
        /// vertically by pixels. Loading is left to the visibility handler and the security setter.
        /// </summary>
        public HKSeatsWidget (Weldalio.Sdk.ModuleModel.ViewableModule parent_module) : base(parent_module) {
            IsVisibleChanged+=SeatWidgetVisualChangedEvent;
            
            rootPanel.AddColumns(new GridLength(50, GridUnitType.Star),new GridLength(50, GridUnitType.Star));
            rootPanel.Children.Add(LeftDock);
            rootPanel.Children.Add(RightDock);
            Grid.SetColumn(LeftDock, 0);
            Grid.SetColumn(RightDock, 1);

            RightDock.Children.Add(RightBox);
            LeftDock.Children.Add(LeftBox);
            ScrollViewer.SetHorizontalScrollBarVisibility(RightBox, ScrollBarVisibility.Disabled);
            ScrollViewer.SetHorizontalScrollBarVisibility(LeftBox, ScrollBarVisibility.Disabled);
            ScrollViewer.SetCanContentScroll (LeftBox,false);
            ScrollViewer.SetCanContentScroll(RightBox, false);
        }
        private GenericSubscriptor do_subscription() {
            // Uses the current security; when called from the setter, that is the newly stored
            // one.
            var subscritpor=new GenericSubscriptionArgs("HKSeats.do_sub",security,req_hk_xw_fields);
            // Cancels any earlier subscription first, so only one push handler stays live for this
            // widget.
            if(brief_subscriptor != null) {
                brief_subscriptor.Cancel();
                brief_subscriptor=null;
            }
            var wite=DataService.Current.Provider.SendSubscription(subscritpor) as GenericSubscriptor;
            wite.SetPushHandler((sender,data)=>{
                var rd=data as GenericSubscribePushData;
                // Only a push carrying exactly one record is handled; other pushes are dropped.
                if(rd.data.Count==1){
                   dic=rd.data.First();
                    // The price and count lists must be filled from the full record before the
                    // next line cuts it down to the seat fields.
                    GotListColllectionByDic(dic);
                    dic=GetSeatsData(dic);     
                    // A side is built only when its flag is up, and the flag is lowered before the
                    // helper is made. The next push for that side therefore waits until the setter
                    // raises the flag again.
                    lock (push_mr) {
                        if(IsMrPushed)
                        {
                            IsMrPushed=false;
                            new HkSeatsHelper((HkManger.GetData(HkManger.GetMaiRuDic(dic))),TradingType.Buy,this);
                        }
                    }
                     lock(push_mc) {
                        if(IsMcPushed)
                        {
                            IsMcPushed=false;
                            new HkSeatsHelper((HkManger.GetData(HkManger.GetMaiChuDic(dic))),TradingType.Sell,this);
                        }
                     }
                }
            });
            return wite;
        }
        private void DealSubDic(Dictionary<Field,FieldValue> dic)
        {
            if (dic.Count <= 20) return;
            dic.Remove(dic.Keys.First());
            dic.Remove(dic.Keys.First());
        }
        /// <summary>
        /// Becoming visible reloads the previous close (unless one is already held) and the request
        /// data, but opens no subscription.
        /// </summary>
        private void SeatWidgetVisualChangedEvent(object sender, DependencyPropertyChangedEventArgs e) {
               if(IsVisible) 
               {
                    GotPrevClose();
                    Init();    
               }
        }
        public override Weldalio.Sdk.ModuleModel.WidgetLayout CreateDefaultLayout() {
            return new Weldalio.Sdk.ModuleModel.WidgetLayout { Content=rootPanel};
        }
        /// <summary>
        /// Routes the interface property through security, so setting it through the interface runs
        /// the same reload logic.
        /// </summary>
        Weldalio.Core.Security Weldalio.Sdk.ModuleModel.ISecuritySettable.Security { get => security; set => security = value; }
        public Weldalio.Core.Security security {
            get {
                return _security;
            }
            // The value is always stored, but nothing is reloaded for a bad security, and while the
            // widget is hidden only a running subscription is moved to it. Only this path clears the
            // previous close, so a new stock fetches its own.
            set {
                _security=value;
                if(_security.IsBad) return; 
               IsGotPrevClose=false;
                if(!IsVisible)
                {
                    if(brief_subscriptor != null) brief_subscriptor=do_subscription();
                    return;
                }
               GotPrevClose();
               Init();
               brief_subscriptor=do_subscription();
            }
        }
        public List<string> IndexList
        {
            get { return _indexList;}
            set { _indexList=value;}
        }
        /// <summary>
        /// True when every item reports IsNullOrEmpty; an empty list also counts, since 0 equals 0.
        /// Ten items with one filled compares 10 with 9, giving false.
        /// </summary>
        private bool IsListNullOrEmpty(ObservableCollection<HKSeatsItem> list)
        {
            var Count=list.Count;
            if(Count.Equals( list.Where(it=>it.IsNullOrEmpty).Count()))
                return true;
            return false;
        }
        public ObservableCollection<HKSeatsItem> MRIteams
        {
            get { return _hkMRIteams;}
            set { 
                // The update runs later on the UI thread through BeginInvoke, while the backing
                // field below is assigned at once. The getter can therefore return the new list
                // before the box shows it.
                Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(delegate {
                        lock(push_mr)
                        {
                            // A list with nothing in it leaves the old rows showing. IsMrPushed is
                            // still set below.
                            if(!IsListNullOrEmpty(value))
                            {
                                LeftBox.ItemsSource=null;
                                // Reads PrevClose, BuyPriceList and BuyCountList as they are when
                                // this action runs, not as they were when the setter was called.
                                LeftBox.ItemsSource=new HKSeatsPresenter(security,TradingType.Buy,PrevClose).GetListItemSource(value,IndexList,BuyPriceList,BuyCountList);
                            }
                        }
                        // The flag goes up only after the request reply has set IsRequested, so
                        // pushes are not turned into helpers before the first request completes.
                        if(IsRequested.Equals(true)) IsMrPushed=true;
                }));
                _hkMRIteams=value;

            }
        }
        public ObservableCollection<HKSeatsItem> MCIteams
        {
            get { return _hkMCIteams;}
            // Same flow as MRIteams for the sell side: the right box, the sell price and count
            // lists, and IsMcPushed under push_mc.
            set {  
                Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(delegate {
                        lock(push_mc)
                        {
                            if(!IsListNullOrEmpty(value))
                            {
                                RightBox.ItemsSource=null;
                                RightBox.ItemsSource=new HKSeatsPresenter(security,TradingType.Sell,PrevClose).GetListItemSource(value,IndexList,SellPriceList,SellCountList);
                            }
                        }
                        if(IsRequested.Equals(true)) IsMcPushed=true;
                }));
                    _hkMCIteams=value;

            }
        }   
        /// <summary>
        /// init Get Prev_Close
        /// </summary>
        private void  GotPrevClose()
        {
                // Skips the fetch once a non-empty close is held; the security setter clears the
                // flag so that a new security fetches its own.
                if(IsGotPrevClose)return;
                var request_PrevClose=new RealtimeRequestArgs(security,new Field[]{QuoteField.prev_close});
                DataService.Current.Provider.SendRequest(request_PrevClose).RequestReplied((_,data)=>{
                        var replyValues=(data as RealtimeReplyData).data;
                        Dictionary<Field,FieldValue> dic=new Dictionary<Field, FieldValue>();
                        // Looks up the reply by the security that is current when the reply
                        // arrives.
                        if(replyValues.TryGetValue(security,out dic))
                        {
                            PrevClose=dic[QuoteField.prev_close].ToString();
                            // An empty string leaves the flag down, so the next visibility or
                            // security change asks again.
                            if(!string.IsNullOrEmpty (PrevClose)) IsGotPrevClose=true;
                        }
                });
        }
        /// <summary>
        /// Requests the same sixty fields plus m_nflag once; its reply is where IsRequested turns
        /// true.
        /// </summary>
        private void RequestHeatsData() {
            var req=new RealtimeRequestArgs(security,new Field[]{
                QuoteField.HKMR1,
                QuoteField.HKMR2,
                QuoteField.HKMR3,
                QuoteField.HKMR4,
                QuoteField.HKMR5,
                QuoteField.HKMR6,
                QuoteField.HKMR7,
                QuoteField.HKMR8,
                QuoteField.HKMR9,
                QuoteField.HKMR10,
                QuoteField.HKMC1,
                QuoteField.HKMC2,
                QuoteField.HKMC3,
                QuoteField.HKMC4,
                QuoteField.HKMC5,
                QuoteField.HKMC6,
                QuoteField.HKMC7,
                QuoteField.HKMC8,
                QuoteField.HKMC9,
                QuoteField.HKMC10,


                QuoteField.bid_price_1,
                QuoteField.bid_price_2,
                QuoteField.bid_price_3,
                QuoteField.bid_price_4,
                QuoteField.bid_price_5,
                QuoteField.bid_price_6,
                QuoteField.bid_price_7,
                QuoteField.bid_price_8,
                QuoteField.bid_price_9,
                QuoteField.bid_price_10,
                QuoteField.bid_count_1,
                QuoteField.bid_count_2,
                QuoteField.bid_count_3,
                QuoteField.bid_count_4,
                QuoteField.bid_count_5,
                QuoteField.bid_count_6,
                QuoteField.bid_count_7,
                QuoteField.bid_count_8,
                QuoteField.bid_count_9,
                QuoteField.bid_count_10,


                QuoteField.ask_price_1,
                QuoteField.ask_price_2,
                QuoteField.ask_price_3,
                QuoteField.ask_price_4,
                QuoteField.ask_price_5,
                QuoteField.ask_price_6,
                QuoteField.ask_price_7,
                QuoteField.ask_price_8,
                QuoteField.ask_price_9,
                QuoteField.ask_price_10,
                QuoteField.ask_count_1,
                QuoteField.ask_count_2,
                QuoteField.ask_count_3,
                QuoteField.ask_count_4,
                QuoteField.ask_count_5,
                QuoteField.ask_count_6,
                QuoteField.ask_count_7,
                QuoteField.ask_count_8,
                QuoteField.ask_count_9,
                QuoteField.ask_count_10,
                QuoteField.m_nflag
                
            }); 
            DataService.Current.Provider.SendRequest(req).RequestReplied((requestor,data) => {
                var replyValues=(data as RealtimeReplyData).data;
               Dictionary<Field,FieldValue> dic=new Dictionary<Field,FieldValue>();
                // IsRequested is set only when the reply holds this security, which is what lets
                // the setters raise their push flags.
                if(replyValues.TryGetValue(security,out dic)){
                    IsRequested=true;
                    GotListByDic(dic,req_BuyCounts,BuyCountList);
                    GotListByDic(dic,req_BuyPrices,BuyPriceList);
                    GotListByDic(dic,req_SellCounts,SellCountList);
                    GotListByDic(dic,req_SellPrices,SellPriceList);
                   // Unlike the push path, the full record goes to HkManger here without the
                   // GetSeatsData slice.
                   var buyDic=HkManger.GetMaiRuDic(dic);
                   var sellDic=HkManger.GetMaiChuDic(dic);
                   new HkSeatsHelper((HkManger.GetData(buyDic)),TradingType.Buy,this);
                   new HkSeatsHelper((HkManger.GetData(sellDic)),TradingType.Sell,this);
                }
                // The requestor is handed to GC_Timer_Instance whether or not the security was
                // found.
                GC_Timer_Instance.GetInstance().AddNewRequest(requestor);
            });
        }
        private void Init()
        {
            // HkManger.QingQiu is called with null before the new request is sent.
            HkManger.QingQiu(null);
            RequestHeatsData();
        }
        private Dictionary<Field,FieldValue> GetSeatsData(Dictionary<Field,FieldValue> dataSource)
        {
            Dictionary<Field,FieldValue> newDic=new Dictionary<Field, FieldValue>();
            // Finds HKMR1's position among the keys in enumeration order and takes twenty entries
            // from there. With keys ordered as in req_hk_xw_fields, the index is 0 and the result
            // is HKMR1 to HKMR10, then HKMC1 to HKMC10. If HKMR1 is missing, IndexOf returns -1,
            // Skip(-1) skips nothing, and the first twenty entries are taken.
            var Index=dataSource.Keys.ToList().IndexOf( QuoteField.HKMR1);
            return dataSource.Skip(Index).Take(20).ToDictionary(it=>it.Key,its=>its.Value);
        }
        private void GotListColllectionByDic(Dictionary<Field,FieldValue> dict)
        {
                /*request 固定列表*/
                GotListByDic(dict,req_BuyCounts,BuyCountList);
                GotListByDic(dict,req_BuyPrices,BuyPriceList);
                GotListByDic(dict,req_SellCounts,SellCountList);
                GotListByDic(dict,req_SellPrices,SellPriceList);
        }
        private void GotListByDic(Dictionary<Field,FieldValue> dic,List<QuoteField> args,List<string> needSetList)
        {
            // Clears first, so the target ends with exactly args.Count strings in args order. A
            // field missing from dic makes the indexer throw KeyNotFoundException after the clear,
            // leaving the list partly filled.
            needSetList.Clear();
            Int32 count=args.Count;
            for(var i=0;i<count;i++)
                needSetList.Add(dic[args[i]].ToString());
        }
       private void DealItem(Dictionary<Field,FieldValue> dic, List<string> list,int count)
        {
                var temlist=dic.Skip(count).Take(10).ToDictionary(it=>it.Key,it=>it.Value).Values.ToList();
                list.Clear();
                foreach(var item in temlist)
                    list.Add(item.ToString());
        }
        #region [ISecurityWidget]
        public override void MarketChanged (string market) {
        }
        #endregion

        #region [IDataFeeder] 其他
        public override void StartDataFeed() {
            // Replaces any existing subscription with a fresh one for the current security.
            brief_subscriptor=do_subscription();
        }
        public override void StopDataFeed () {
            // Nulling the field also tells the security setter not to resubscribe while the widget
            // is hidden.
            if(brief_subscriptor != null) { 
                brief_subscriptor.Cancel();
                brief_subscriptor=null;
            }
        }
        #endregion


    }
}
