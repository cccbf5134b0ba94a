/*
 * Shows one line of highlight text for the current security, fetched over HTTP and read from a
 * JSON reply. Setting Security to a new, valid value calls StartDataFeed, which goes on only when
 * the widget is loaded and visible, and then runs GetHighlight. GetHighlight resets the line to
 * "--" and hides the widget for B-share markets. Otherwise it queues the request on the dispatcher
 * at ContextIdle priority and applies only reply entries whose stock and market codes match the
 * security current at that moment. Errors are logged and reported to APM, and font size changes
 * recompute the text height.
 */
using System;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Weldalio.Context;
using Weldalio.Core.Protocols;
using Weldalio.Sdk.Apm;
using ISecuritySettable = Weldalio.Sdk.ModuleModel.ISecuritySettable;
using WeldalioBratenor = Weldalio.Sdk.WeldalioBratenor;

namespace Weldalio.Widgets
{
    public class HighlightWidget : Widget, ISecuritySettable, IWeekEventFont
    {
        /// <summary>
        /// The widget's only child; every state below is shown through this block's text, tooltip
        /// and visibility.
        /// </summary>
        readonly TextBlock highlighttext;
        Security _security;
        public HighlightWidget(ViewableModule parent) : base(parent)
        {

            highlighttext = new TextBlock
            {
                Padding = new Thickness(3, 1, 0, 1),
                TextTrimming = TextTrimming.CharacterEllipsis
            };
            highlighttext.VerticalAlignment = VerticalAlignment.Center;
            highlighttext.SetFontSizeKey(FontKeys.Smaller);
            highlighttext.SetForegroundKey(BrushKeys.C2);

            Child = highlighttext;
            // The bottom border is removed whenever the text is collapsed, so no empty bordered
            // line is left.
            BorderThickness = new Thickness(0, 0, 0, 1);
            this.MouseEnter += (sender, e) =>
            {
                WeldalioBratenor.Current.SendActionNew(25150, WeldalioBratenor.NoneKey, WeldalioBratenor.NoneMouse, new string[] { "个股", "盘口", "亮点" });
            };

            // The height comes from the Smaller font key and is recomputed in
            // FontSizeChangedEvent.
            highlighttext.Height = (double)Helpers.SetHeight(FontKeys.Smaller, 3);
        }

        #region override methods
        /// <summary>
        ///                              当前市场
        /// </summary>
        /// <param name="market"></param>
        public override void MarketChanged(string market)
        {
            // Restarts only when the market string is two characters long and appears in the
            // security's market text starting at index 1.
            if (market.Length == 2 && !Security.IsNullOrBad(_security) && _security.Market.ToString().IndexOf(market) == 1)
            {
                RestartDataFeed();
            }
        }

        /// <summary>
        /// 开始订阅数据
        /// </summary>
        public override void StartDataFeed()
        {
            // Skipped while the widget is not loaded or is hidden; nothing here retries, so the
            // text stays as it was.
            if (!IsLoaded || !IsVisible)
            {
                return;
            }
            // Not awaited: the returned task completes once the dispatcher call is queued, not
            // when the reply arrives.
            GetHighlight();
        }

        private async Task GetHighlight()
        {
            highlighttext.Visibility = Visibility.Visible;
            BorderThickness = new Thickness(0, 0, 0, 1);
            highlighttext.Text = "--";
            highlighttext.ToolTip = null;
            // A default security leaves the "--" placeholder showing.
            if (_security == default)
            {
                return;
            }

            // B-share markets hide both the line and its border.
            if (_security.Market.IsOneOfStockB())
            {
                highlighttext.Visibility = Visibility.Collapsed;
                BorderThickness = new Thickness(0, 0, 0, 0);
                return;
            }

            // The request runs on the dispatcher at ContextIdle priority, so the text block is
            // touched on the UI thread. The async lambda is an Action, so only the try/catch
            // inside it handles its exceptions.
            Dispatcher.BeginInvoke(
                new Action(async () =>
                {
                    try
                    {
                        var response = await Helpers.GlobalHttpGetStringAsync(string.Format("http://highlight.example/stockrecommend/company/highlight/stock/{0}/market/{1}/",
                        _security.Code, _security.Market.Info.OldID));

                        // An empty reply keeps the "--" placeholder.
                        if (string.IsNullOrEmpty(response))
                        {
                            return;
                        }
                        using var parser = JsonDocument.Parse(response);
                        JsonElement root = parser.RootElement;//返回JsonElement类的实例
                        var code = root.GetProperty("code");
                        // Any code other than "0" leaves the placeholder.
                        if (code.ToString() == "0")
                        {
                            JsonElement data = root.GetProperty("data");

                            foreach (JsonElement item in data.EnumerateArray()) //返回item的枚举，此枚举的数组
                            {
                                JsonElement marketCode = item.GetProperty("marketCode");
                                JsonElement stockCode = item.GetProperty("stockCode");
                                // _security is read again here, after the await. If the security
                                // changed during the request, the old reply finds no match and the
                                // new placeholder stays.
                                if (stockCode.ToString() == _security.Code.ToString()) //返回字符串
                                {
                                    if (marketCode.ToString() == _security.Market.Info.OldID.ToString())
                                    {
                                        JsonElement highlight = item.GetProperty("highlight");
                                        // A blank highlight hides the line and its border, but the
                                        // blank text and tooltip are still written below.
                                        if (string.IsNullOrWhiteSpace(highlight.ToString()))
                                        {
                                            highlighttext.Visibility = Visibility.Collapsed;
                                            BorderThickness = new Thickness(0, 0, 0, 0);
                                        }
                                        highlighttext.Text = highlight.ToString();
                                        highlighttext.ToolTip = highlighttext.Text;
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Parse failures and missing properties (GetProperty throws
                        // KeyNotFoundException) end here and leave the placeholder.
                        Logger.Info("highlight" + ex.StackTrace, true);

                        //Apm监控
                        var apmInfo = new WidgetStatisticInfo
                        {
                            WidgetName = "HighlightWidget",
                            Business = "GetHighlight"
                        };
                        StatisticApmCenter.Instance.GenerateWidgetApmInfo(apmInfo, ex);
                    }
                }),
                DispatcherPriority.ContextIdle);
        }


        /// <summary>
        /// 停止订阅数据
        /// </summary>
        public override void StopDataFeed()
        {

        }

        /// <summary>
        /// 设置该控件证券值
        /// </summary>
        public Security Security
        {
            get
            {
                return _security;
            }
            set
            {
                // Setting the same security again does nothing.
                if (_security == value)
                {
                    return;
                }
                _security = value;
                // A null or bad security is stored but starts no fetch, so the previous text
                // stays.
                if (Security.IsNullOrBad(_security))
                {
                    return;
                }
                this.StartDataFeed();
            }
        }
        /// <summary>
        /// 是否不受联动按钮控制
        /// </summary>
        public override bool isLogicSealMember
        {
            // Plain auto-property that stays false unless it is set.
            get; set;
        }

        /// <summary>
        /// 动态改变字体大小
        /// </summary>
        /// <param name="managerType"></param>
        /// <param name="e"></param>
        public void FontSizeChangedEvent(Type managerType, EventArgs e)
        {
            highlighttext.Height = (double)Helpers.SetHeight(FontKeys.Smaller, 3);  //动态改变字体高度
        }
        #endregion
    }
}
