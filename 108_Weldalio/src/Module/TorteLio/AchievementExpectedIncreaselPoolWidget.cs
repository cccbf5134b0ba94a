/*
 * Builds a stock-pool widget that lists stocks with forecast profit increases: a remark line, a
 * count summary, a no-result placeholder and an embedded security grid created from the host's
 * SecurityGrid module. StartDataFeed and MarketChanged both stop a ten-minute timer, start one
 * DoRequest call and start the timer again, while StopDataFeed only stops it. DoRequest fetches a
 * JSON code-to-value list over HTTP, resolves the codes to securities through the data center,
 * shows their count and hands the grid both the securities and a per-security value table built by
 * CalcData. DoRequest relies on PoolWidget, which only CreateDefaultLayout assigns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using System.Windows.Threading;
using Newtonsoft.Json.Linq;
using System.Windows.Media.Imaging;

namespace Module.TorteLio
{
    public class AchievementExpectedIncreaselPoolWidget : Widget
    {
        #region 成员
        
        /// <summary>
        /// Grid widget created in CreateDefaultLayout; DoRequest pushes securities and pool values
        /// into it through its settable interfaces.
        /// </summary>
        private Widget PoolWidget;
        private DispatcherTimer RequestTimer = new DispatcherTimer();
        private Label CountLabel = new Label() { VerticalContentAlignment = VerticalAlignment.Center ,BorderThickness = new Thickness(0,1,0,0)};
        private DockPanel NoResultTipDoc = new DockPanel() { VerticalAlignment = VerticalAlignment.Center, Visibility = Visibility.Collapsed};
        private Label CountSubLabelTitle = new Label() { Content = "选出股票", VerticalContentAlignment = VerticalAlignment.Center, Margin = new Thickness(2, 0, 0, 0), Padding = new Thickness(4, 4, 2, 4),BorderThickness=new Thickness(1,1,0,0) };
        private Label CountSubLabelEnd = new Label() { Content = "只", VerticalContentAlignment = VerticalAlignment.Center ,BorderThickness = new Thickness(0, 1, 1, 0) };
        #endregion

        #region 构造
        public AchievementExpectedIncreaselPoolWidget(ViewableModule parent_module)
            : base(parent_module)
        {
            // TimeSpan(days, hours, minutes, seconds), so the tick interval is ten minutes.
            RequestTimer.Interval = new TimeSpan(0, 0, 10, 0);
            RequestTimer.Tick += HandlerRequestTick;
        }
        #endregion
        

        #region 可自定义参数

        /// <summary>
        /// Always reports false and ignores any assigned value.
        /// </summary>
        public override bool isLogicSealMember { get { return false; } set { } }
        #endregion

        #region 方法
        public override WidgetLayout CreateDefaultLayout()
        {
            WidgetLayout container = new WidgetLayout();
            DockPanel maincontainer = new DockPanel();
            // 备注 
            Label RemarkTipsLabel = new Label() 
            { 
                Content = "业绩预增股票池，利用人工智能技术分析公告，自动筛选出近20个交易日出现业绩预增的股票。", 
                
                Padding = new Thickness(15,10,0,10)
            };
            CountSubLabelTitle.SetBorderBrushKey(BrushKeys.ContainerBorder);
            CountLabel.SetBorderBrushKey(BrushKeys.ContainerBorder);
            CountSubLabelEnd.SetBorderBrushKey(BrushKeys.ContainerBorder);
            // The summary row starts collapsed, as does NoResultTipDoc from its field initializer.
            DockPanel Summarydoc = new DockPanel() { Visibility=Visibility.Collapsed};
            // The placeholder picture is loaded from res/no_result.png under the application's
            // base directory each time this layout is built.
            Image imgerror = new System.Windows.Controls.Image() 
            {
                 VerticalAlignment = VerticalAlignment.Center, 
                 HorizontalAlignment = HorizontalAlignment.Center,
                 Height = 200, 
                 Width = 150, 
                 Source = new BitmapImage(new Uri(AppDomain.CurrentDomain.BaseDirectory+ @"res/no_result.png"))
            };
            Label lbltip = new Label() { Content = "暂无相关选股结果!", HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center };
            NoResultTipDoc.AddChild(imgerror, Dock.Top);
            NoResultTipDoc.AddChild(lbltip, Dock.Top);
            Summarydoc.AddChild(CountSubLabelTitle, Dock.Left);
            Summarydoc.AddChild(CountLabel, Dock.Left);
            Summarydoc.AddChild(CountSubLabelEnd, Dock.Left);
            
            // 初始化股票池widget

            PoolWidget = ModuleHost.GetViewableModule(InternalKeys.SecurityGrid).CreateWidget();

            (PoolWidget as IBlockSettable).block = Blocks.AchievementStock_pool;
            (PoolWidget as IFunctionSettable).weldalio_func = weldalio_function.Real_Time_Mulit_Function;
            (PoolWidget as IFunctionSettable).weldalio_func = weldalio_function.Default_Layout;
            (PoolWidget as IBoardTypeSettable).SetBoardType(board_type.Single_Stock);
            
            PoolWidget.CastGroup = WidgetGroups.InLayout;

            PoolWidget.Margin = new Thickness(2, 0, 0, 2);
            PoolWidget.Name = "业绩预增股票池";
            PoolWidget.BorderThickness = new Thickness(1, 1, 1, 1);


            // 赋值
            maincontainer.AddChild(RemarkTipsLabel, Dock.Top);
            // Children dock top in this order, so the remark, summary and no-result panel stack
            // above the grid, which as the last child fills the remaining space under DockPanel's
            // default LastChildFill.
            maincontainer.AddChild(Summarydoc, Dock.Top);
            maincontainer.AddChild(NoResultTipDoc, Dock.Top);
            maincontainer.AddChild(PoolWidget, Dock.Top);
            container.Content = maincontainer;
            return container;
        }
        #endregion

        #region 请求数据

        private void HandlerRequestTick(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// As async void it cannot be awaited, so callers restart the timer as soon as the first
        /// await is reached, not when the request finishes; exceptions raised inside the try, from
        /// parsing, the data center call or the grid updates, are shown in a message box.
        /// </summary>
        async void DoRequest()
        {
            string response_data = await Globals.HttpGetStringAsync("http://btx.10jqka.com.cn/?querykey=预告净利润变动排名前20且业绩预增&market=USHA,USZA,USHT&id=1600");
            try
            {
                // Expects a codevalue element whose children each hold a code first and a value
                // last, e.g. a child ["X1", "3.2"] maps "X1" to "3.2"; a repeated code keeps its
                // last value because the indexer overwrites.
                var json_array = JObject.Parse(response_data)["codevalue"];
                Dictionary<string,string> jObjKeys = new Dictionary<string, string>();
                foreach (var jObj in json_array.Children())
                {
                    jObjKeys[jObj.First.Value<string>()] = jObj.Last.Value<string>();
                }
                // 请求
                List<string> CodeList = new List<string>();
                // The dictionary keys, one per distinct code, form the request list for the fuzzy
                // security lookup.
                foreach (var item in jObjKeys)
                {       
                    CodeList.Add(item.Key);
                }
                SearchLikeSecurityReplyData securityData = new SearchLikeSecurityReplyData(await NewProtocol.DataCenter.RequestFuzzySecurityV2(CodeList));
                // The count shown is of the securities the data center returned, not of the codes
                // sent.
                CountLabel.Content = securityData.securities.Count;
                (PoolWidget as ILocalSecuritiesSettable).local_securities = securityData.securities;
                RealtimeReplyData real_data = CalcData(securityData.securities,jObjKeys);
                (PoolWidget as ISetStockPoolDataSettable).StockPoolData = real_data;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }       
        }

        // 市场变换
        public override void MarketChanged(string market)
        {
            RequestTimer.Stop();
            DoRequest();
            RequestTimer.Start();
        }
        public override void StartDataFeed()
        {
            RequestTimer.Stop();
            DoRequest();
            RequestTimer.Start();
        }
        /// <summary>
        /// Joins the codes with commas and no trailing separator: ["A","B","C"] gives "A,B,C", a
        /// single code gives just that code, and an empty list gives an empty string.
        /// </summary>
        public string CombineCodeString(List<string> CodeList)
        {
            string CodeListString = string.Empty;
            for(int i = 0;i <CodeList.Count ;i ++)
            {
                if(i != CodeList.Count-1)
                {
                    CodeListString = CodeListString + CodeList[i] + ",";
                }
                else
                {
                    CodeListString = CodeListString + CodeList[i];
                }
            }
            return CodeListString;

        }
        /// <summary>
        /// Stops only the timer; a request already awaiting a response still completes and updates
        /// the grid.
        /// </summary>
        public override void StopDataFeed()
        {
            RequestTimer.Stop();
        }
        #endregion

        #region 计算
        /// <summary>
        /// Builds one entry per returned security whose code appears in the pool, storing the pool
        /// value as text under quote field 900005; securities with no matching code are left out of
        /// the result.
        /// </summary>
        private RealtimeReplyData CalcData(List<Security> securities,Dictionary<string,string> pooldata)
        {
            Dictionary<Security, Dictionary<Field, FieldValue>> data = new Dictionary<Security, Dictionary<Field, FieldValue>>();
            foreach (Security sec in securities)
            {
                // When nothing matches, FirstOrDefault returns a default pair whose key is null,
                // so the comparison below fails and the security is skipped.
                var kv1 = pooldata.FirstOrDefault(i => i.Key == sec.Code.ToString());
                string equal_securitycode = kv1.Key;
                if (equal_securitycode == sec.Code.ToString())
                {       
                    Dictionary<Field, FieldValue> sec_data = new Dictionary<Field,FieldValue>();
                    QuoteField gpc_ksfi = new QuoteField(900005, "",FieldDataType.Text);
                    sec_data[gpc_ksfi] = new FieldValue(kv1.Value);
                    data[sec] = sec_data;
                }
            }
            return new RealtimeReplyData(data);
        }
        #endregion

        /// <summary>
        /// Holds pool items and can reduce them to one entry per PoolComparer equality group.
        /// </summary>
        public class MultitrayStockPoolData
        {
            public List<Poolitem> result = new List<Poolitem>();

            public MultitrayStockPoolData()
            {
            }      
            /// <summary>
            /// Sorts newest ctime first, then Distinct keeps the first element of each group
            /// PoolComparer treats as equal, so each surviving item is the one with the latest
            /// ctime and the list stays in descending ctime order.
            /// </summary>
            public void Disinct()
            {
                result = result.OrderByDescending(re => re.ctime).ToList();
                result = result.Distinct(new PoolComparer()).ToList();
            }
        }
    }
}
