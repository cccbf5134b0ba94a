/*
 * Shows a stock pool in a layout of a tip line, a count row, a hidden "no result" panel and a
 * security grid, filled from a remote stock-pick query. StartDataFeed and MarketChanged stop the
 * timer, run DoRequest and restart the timer. DoRequest reads the codes from the JSON reply,
 * resolves them to securities and passes them to the grid with a per-security field table built by
 * CalcData. The labels and the grid widget are fields shared between construction, layout and
 * DoRequest, so they must exist before CreateDefaultLayout runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;

using Weldalio.UI;
using Weldalio.UI.Controls;
using Microsoft.Scripting.Utils;
namespace Weldalio.Widgets
{
    public class AchievementExpectedIncreaselPoolWidget : Widget, IModuleGroup
    {


        /// <summary>
        /// Holds a list of pool items, with a method that removes the items the comparer treats as
        /// duplicates.
        /// </summary>
        public class MultitrayStockPoolData
        {
            public List<Poolitem> result = new List<Poolitem>();
            public MultitrayStockPoolData()
            {
            }

            /// <summary>
            /// Sorting by ctime descending first means that, of the items PoolComparer treats as
            /// equal, Distinct keeps the first one met, which is the one with the latest ctime.
            /// </summary>
            public void Disinct()
            {
                result = result.OrderByDescending(re => re.ctime).ToList();
                result = result.Distinct(new PoolComparer()).ToList();
            }
        }

        private Widget PoolWidget;

        /// <summary>
        /// Restarted by StartDataFeed and MarketChanged and stopped by StopDataFeed; it fires
        /// HandlerRequestTick.
        /// </summary>
        private DispatcherTimer RequestTimer;



        private Label CountLabel;

        private DockPanel NoResultTipDoc;

        private Label CountSubLabelTitle;

        private Label CountSubLabelEnd;

        /// <summary>
        /// The three count labels and NoResultTipDoc are assigned before CreateDefaultLayout is
        /// called, because the layout adds those same instances to its panels and sets their border
        /// brushes.
        /// </summary>
        public AchievementExpectedIncreaselPoolWidget(ViewableModule parent_module) : base(parent_module)
        {
            this.RequestTimer = new DispatcherTimer();
            Label countValueLabel = new Label();
            countValueLabel.VerticalContentAlignment = VerticalAlignment.Center;
            countValueLabel.BorderThickness = new Thickness(0, 1, 0, 0);
            this.CountLabel = countValueLabel;
            this.NoResultTipDoc = new DockPanel() { VerticalAlignment = VerticalAlignment.Center, Visibility = Visibility.Collapsed };
            Label countTitleLabel = new Label();
            countTitleLabel.Content = "选出股票";
            countTitleLabel.VerticalContentAlignment = VerticalAlignment.Center;
            countTitleLabel.Margin = new Thickness(2, 0, 0, 0);
            countTitleLabel.Padding = new Thickness(4, 4, 2, 4);
            countTitleLabel.BorderThickness = new Thickness(1, 1, 0, 0);
            this.CountSubLabelTitle = countTitleLabel;
            Label countEndLabel = new Label();
            countEndLabel.Content = "只";
            countEndLabel.VerticalContentAlignment = VerticalAlignment.Center;
            countEndLabel.BorderThickness = new Thickness(0, 1, 1, 0);
            this.CountSubLabelEnd = countEndLabel;
            base.Child = this.CreateDefaultLayout();
            // Ten minutes, since the TimeSpan arguments are days, hours, minutes and seconds.
            this.RequestTimer.Interval = new TimeSpan(0, 0, 10, 0);
            this.RequestTimer.Tick += HandlerRequestTick;
        }


       /// <summary>
       /// The getter always returns false, and the setter discards any value assigned.
       /// </summary>
       public override bool isLogicSealMember
        {
            get
            {
                return false;
            }
            set
            {

            }
        }
       
        /// <summary>
        /// Builds the visual tree once and creates PoolWidget through the module host, so DoRequest
        /// depends on this having run.
        /// </summary>
        public UserControl CreateDefaultLayout()
        {
            UserControl userControl = new UserControl();
            userControl.SetDefaultFontConfig();
           
            DockPanel layoutPanel = new DockPanel();
            Label tipsLabel = new Label()
            {
                Padding = new Thickness(15, 10, 0, 10)
            };
            tipsLabel.SetContentKey("StockPool.PreIncreaseTips");
            CountSubLabelTitle.SetBorderBrushKey(BrushKeys.L2);
            CountLabel.SetBorderBrushKey(BrushKeys.L2);
            CountSubLabelEnd.SetBorderBrushKey(BrushKeys.L2);
            // The count row starts collapsed, as does NoResultTipDoc, so at first only the tip
            // line and the grid take space.
            DockPanel countPanel = new DockPanel
            {
                Visibility = Visibility.Collapsed
            };
            Image image = new Image
            {
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Center,
                Height = 200,
                Width = 150,
                Source = new BitmapImage(new Uri(AppDomain.CurrentDomain.BaseDirectory + "res/no_result.png"))
            };
            Label noResultLabel = new Label()
            {
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center
            };
            noResultLabel.SetContentKey("StockPool.NoResultTips");
           
            NoResultTipDoc.AddChild(image, Dock.Top);
            NoResultTipDoc.AddChild(noResultLabel, Dock.Top);
           
            countPanel.AddChild(CountSubLabelTitle, Dock.Left);
            countPanel.AddChild(CountLabel, Dock.Left);
            countPanel.AddChild(CountSubLabelEnd, Dock.Left);
            
            // The casts throw InvalidCastException if the widget created for SecurityGrid does not
            // implement each of these setter interfaces.
            PoolWidget = ModuleHost.CreateWidget(WidgetKeys.SecurityGrid);
            ((IBlockSettable)PoolWidget).block = Blocks.AchievementStock_pool;
            ((IFunctionSettable)PoolWidget).weldalio_func = weldalio_function.Level1;
            ((IBoardTypeSettable)PoolWidget).SetBoardType(GridIdentity.CreateGridIdentity(GridBoardTypes.AnnualReportEarnings));
            PoolWidget.CastGroup = WidgetGroups.InLayout;
            PoolWidget.Margin = new Thickness(2, 0, 0, 2);
            PoolWidget.Name = "业绩预增股票池";
            PoolWidget.BorderThickness = new Thickness(1, 1, 1, 1);
           
            layoutPanel.AddChild(tipsLabel, Dock.Top);
            layoutPanel.AddChild(countPanel, Dock.Top);
            layoutPanel.AddChild(NoResultTipDoc, Dock.Top);
            
            // Every child is docked Top in turn, so the order of these AddChild calls is the
            // vertical order on screen, with the grid last.
            layoutPanel.AddChild(PoolWidget, Dock.Top);
            userControl.Content = layoutPanel;
            return userControl;
        }

        private void HandlerRequestTick(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// The method is async void, so callers resume once it reaches its first await, and errors
        /// never reach them. A failure in the HTTP call, the JSON parsing or the security lookup
        /// shows its message in a message box, and the grid keeps its earlier data.
        /// </summary>
        private async void DoRequest()
        {
            try
            {
                // 发起 HTTP 请求
                var response = await Globals.HttpGetStringAsync("http://stockpick.example/?querykey=预告净利润变动排名前20且业绩预增&market=USHA,USZA,USHT&id=1600", false);

                // The dictionary uses each code as both key and value, so repeated codes collapse.
                // For example, {"a":"600000","b":"600000","c":"000001"} gives the codes
                // ["600000","000001"].
                var jObjKeys = new Dictionary<string, string>();
                var codes = new List<string>();

                // 解析响应
                using (JsonDocument doc = JsonDocument.Parse(response))
                {
                    var root = doc.RootElement;
                    var codevalue = root.GetProperty("codevalue");
                    // GetProperty throws KeyNotFoundException when the root has no "codevalue"
                    // property, and EnumerateObject throws if that property is not a JSON object.
                    foreach (var item in codevalue.EnumerateObject())
                    {
                        jObjKeys[item.Value.ToString()] = item.Value.ToString();
                    }

                    foreach (var kv in jObjKeys)
                    {
                        codes.Add(kv.Key);
                    }
                }

                // 请求证券数据
                var data = new SearchLikeSecurityReplyData(await Sdk.NewProtocol.DataCenter.RequestFuzzySecurityV2(codes));

                // 更新 UI
                CountLabel.Content = data.securities.Count;
                ((ILocalSecuritiesSettable)PoolWidget).local_securities = data.securities;

                // 计算数据
                var StockPoolData = CalcData(data.securities, jObjKeys);
                ((ISetStockPoolDataSettable)PoolWidget).StockPoolData = StockPoolData;
            }
            catch (Exception ex)
            {
                // 错误处理
                MessageBox.Show(ex.Message);
            }

        }


        /// <summary>
        /// Stopping and starting the timer makes the next tick come a full interval after this
        /// request starts.
        /// </summary>
        public override void MarketChanged(string market)
        {
            this.RequestTimer.Stop();
            this.DoRequest();
            this.RequestTimer.Start();
        }

        /// <summary>
        /// Same stop, request, restart sequence as MarketChanged, so starting the feed fetches
        /// right away instead of waiting ten minutes.
        /// </summary>
        public override void StartDataFeed()
        {
            this.RequestTimer.Stop();
            this.DoRequest();
            this.RequestTimer.Start();
        }

        /// <summary>
        /// Joins the codes with commas and no trailing comma. ["A","B","C"] gives "A,B,C", a single
        /// item gives itself, and an empty list gives String.Empty.
        /// </summary>
        public string CombineCodeString(List<string> CodeList)
        {
            string CodeOutString = String.Empty;
            for (int i = 0; i < CodeList.Count; i++)
            {
                if (i != CodeList.Count - 1)
                {
                    CodeOutString += CodeList[i] + ",";
                }
                else
                {
                    CodeOutString += CodeList[i];
                }
            }
            return CodeOutString;
        }

        public override void StopDataFeed()
        {
            this.RequestTimer.Stop();
        }

        /// <summary>
        /// Builds a single field, QuoteField 900005, for each security whose code is a key in
        /// pooldata. Securities with no matching key are left out of the table, so the grid has no
        /// value for them.
        /// </summary>
        private RealtimeReplyData CalcData(List<Security> securities, Dictionary<string, string> pooldata)
        {
            var dataTable = new Dictionary<Security, Dictionary<Field, object>>();

            foreach (var sec in securities)
            {
                // When nothing matches, FirstOrDefault returns a default pair with a null Key, and
                // the next comparison fails. Each security scans the whole dictionary rather than
                // doing a key lookup.
                var item = pooldata.FirstOrDefault(i=>i.Key == sec.Code.ToString());
                if (item.Key == sec.Code.ToString())
                {
                    Dictionary<Field, object> kvpairs = new Dictionary<Field, object>();
                    QuoteField key = new QuoteField(900005, string.Empty, FieldDataType.STRING, TradeClass.Other);
                    kvpairs[key] = item.Value;
                    dataTable[sec] = kvpairs;
                }
            }
            return new RealtimeReplyData(dataTable);
        }


    }
}
