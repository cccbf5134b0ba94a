/*
 * Small status widget that shows one quote's latest value and percentage change as
 * "value(change%)", colored by the sign of the change. StartDataFeed fetches a snapshot, fills in
 * the text and points the popup chart at the same security. It then subscribes to pushes, which
 * update the text on the UI thread. Hovering underlines the text and opens a chart popup to the
 * widget's left; moving away closes it. A left click goes to the quotation page and sends the
 * security through the keyboard elf command.
 */
using Weldalio.Api.Quotes;
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using ISecuritySettable = Weldalio.Sdk.ModuleModel.ISecuritySettable;
using PageNames = Weldalio.Context.Misc.PageNames;
using Weldalio.Table;
// ReSharper disable AsyncConverter.AsyncAwaitMayBeElidedHighlighting

namespace Weldalio.NanoApps
{
    public class CN0YValueWidget : Widget
    {
        private readonly TextBlock StrBlock = new() { FontSize = 12.0, Padding = new Thickness(3.0, 0.0, 0.0, 0.0) };

        private readonly TextBlock TextValue = new() { FontSize = 12.0, Padding = ThickNessHelper.zero, Text = "--" };

        private readonly StackPanel panel = new() { Orientation = Orientation.Horizontal };

        /// <summary>
        /// The two fields that are both requested and subscribed; HandleReplied and on_pushed read
        /// exactly these.
        /// </summary>
        private readonly List<QuoteField> Fields = new()
        {
            QuoteFields.latest,
            QuoteFields.rise_percentage
        };

        /// <summary>
        /// The single security that is requested, charted and opened on click; only index 0 is ever
        /// read.
        /// </summary>
        private readonly List<Security> securities = new() { new Security("UCMNCN0Y") };

        private TopMostPopup CN0YPopup;
        private ISecuritySettable PopupChart;

        /// <summary>
        /// Always reports true; assignments are ignored.
        /// </summary>
        public override bool isLogicSealMember
        {
            get
            {
                return true;
            }

            set
            {
            }
        }

        public CN0YValueWidget(ViewableModule parent_module) : base(parent_module)
        {
            // panel is filled with its text blocks after it becomes the content; the same instance
            // is shown, so the children still appear.
            Child = (UIElement)CreateDefaultLayout();
            StrBlock.set_ui_text("WatchTool.CN0Y");
            CN0YPopup = MakeTrendPopup();
            CN0YPopup.PlacementTarget = this;
            CN0YPopup.Placement = PlacementMode.Left;
            MouseEnter += CNOY_MouseEnter;
            MouseLeave += CNOY_MouseLeave;
            PreviewMouseLeftButtonDown += CN0Y_PreviewMouseLeftButtonDown;
            BorderThickness = new Thickness(0.0, 0.0, 0.0, 1.0);
            BorderExtension.SetBorderBrushKey(this, BrushKeys.L2);
            panel.Children.Add(StrBlock);
            panel.Children.Add(TextValue);
            Padding = new Thickness(0d, 1, 0, 1);
        }

        private void CN0Y_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            KeyboardElfResultCastArgs arg = new()
            {
                new_security = securities[0]
            };
            // The page switch comes before the command runs, so the security is delivered once the
            // quotation page is current.
            ModuleHost.Product.MainWidget.GotoPage(PageNames.QuotationPage);
            ConsoleCommands.keyboard_elf_result_cast.command.Execute(arg, Application.Current.MainWindow);
        }

        private void CNOY_MouseLeave(object sender, MouseEventArgs e)
        {
            StrBlock.TextDecorations = null;
            TextValue.TextDecorations = null;
            CN0YPopup.IsOpen = false;
        }

        private void CNOY_MouseEnter(object sender, MouseEventArgs e)
        {
            StrBlock.TextDecorations = TextDecorations.Underline;
            TextValue.TextDecorations = TextDecorations.Underline;
            CN0YPopup.IsOpen = true;
        }

        /// <summary>
        /// Chart popup of 400 by 270 inside a border. StaysOpen is true, so it closes only when
        /// CNOY_MouseLeave sets IsOpen to false.
        /// </summary>
        private TopMostPopup MakeTrendPopup()
        {
            TopMostPopup popup = new()
            {
                Focusable = true,
                IsActiovePop = false,
                Topmost = false
            };

            Widget widget = Helpers.MakeChartNumber01(ChartGroupBarTypes.main_chart);
            // Kept so HandleReplied can point the chart at the security.
            PopupChart = widget as ISecuritySettable;
            widget.CastGroup = WidgetGroups.InLayout;
            DockPanel dockPanel = new();
            dockPanel.Children.Add(widget);
            popup.Width = 400.0;
            popup.Height = 270.0;
            popup.StaysOpen = true;
            Border border = new();
            BorderExtension.SetBorderBrushKey(border, BrushKeys.L4);
            border.BorderThickness = new Thickness(1.0);
            border.Child = dockPanel;
            popup.Child = border;
            return popup;
        }

        public UserControl CreateDefaultLayout()
        {
            UserControl userControl = new();
            userControl.Content = panel;
            WidgetExtension.SetDefaultFontConfig(userControl);
            return userControl;
        }

        /// <summary>
        /// Does nothing while hidden. Existing push jobs are stopped first; then the snapshot is
        /// awaited and passed to HandleReplied, which starts the new subscription, so old and new
        /// subscriptions never overlap.
        /// </summary>
        private async Task DoRequestAsync()
        {
            if (!IsVisible)
            {
                return;
            }

            StopDataFeed();
            RealtimeReplyData data = new RealtimeReplyData(await NewProtocol.DataCenter.RequestRealtimeV2(securities, Fields), Fields);
            HandleReplied(data);
        }

        /// <summary>
        /// Example: latest 3.456 and change 1.234 give "3.46(+1.23%)" in the rise color, while a
        /// change of -0.5 shows "-0.50" in the fall color. A NaN change fails both comparisons,
        /// takes the unchanged branch, and the text becomes "--(--)".
        /// </summary>
        private void HandleReplied(RealtimeReplyData data)
        {
            PopupChart.Security = securities[0];
            foreach (var dictionary in data.data)
            {
                string riseText;
                if (dictionary.Value[QuoteFields.rise_percentage].ValueAsDouble() > 0.0)
                {
                    riseText = "+" + dictionary.Value[QuoteFields.rise_percentage].ValueAsDouble().ToString("F2");
                    TextValue.SetForegroundKey(BrushKeys.DataRise);
                }
                else if (dictionary.Value[QuoteFields.rise_percentage].ValueAsDouble() < 0.0)
                {
                    riseText = dictionary.Value[QuoteFields.rise_percentage].ValueAsDouble().ToString("F2");
                    TextValue.SetForegroundKey(BrushKeys.DataFall);
                }
                else
                {
                    riseText = dictionary.Value[QuoteFields.rise_percentage].ValueAsDouble().ToString("F2");
                    TextValue.SetForegroundKey(BrushKeys.DataUnchanged);
                }

                TextValue.Text = double.IsNaN(dictionary.Value[QuoteFields.latest].ValueAsDouble()) || double.IsNaN(dictionary.Value[QuoteFields.rise_percentage].ValueAsDouble()) ? "--(--)" : (dictionary.Value[QuoteFields.latest].ValueAsDouble().ToString("F2") + "(" + riseText + "%)");
            }

            // Subscribes only after the snapshot has been shown.
            DoSubscriptionAsync();
        }

        private List<DataPushJob> push_jobs = new();

        /// <summary>
        /// Drops any previous jobs before subscribing; while the widget is hidden, no new
        /// subscription is made.
        /// </summary>
        private void DoSubscriptionAsync()
        {
            push_jobs?.Stop();
            push_jobs?.Clear();
            if (IsVisible)
            {
                var d = NewProtocol.DataCenter.SubscribeRealtimeV2(securities, Fields);
                foreach (var j in d)
                {
                    j.Pushed += on_pushed;
                }

                push_jobs.AddRange(d);
            }
        }

        /// <summary>
        /// Thread id of the thread that constructed the widget; IsUiThread compares the current
        /// thread against it.
        /// </summary>
        private readonly int UiThread = Thread.CurrentThread.ManagedThreadId;

        public bool IsUiThread => Thread.CurrentThread.ManagedThreadId == UiThread;

        /// <summary>
        /// Handles only pushes whose changed set contains the security. The UI update goes through
        /// Dispatcher.Invoke, which blocks the pushing thread until the update finishes.
        /// </summary>
        private void on_pushed(DataPushJob push_job, DataResponse rsp_v2)
        {
            if ((rsp_v2 as DataResponseV2).AsPushChanged().ContainsKey(securities[0]))
            {
                GenericSubscribePushData replydata = new GenericSubscribePushData(rsp_v2 as DataResponseV2, Fields);
                Dispatcher.Invoke(() =>
                {
                    var dictionary = replydata.find_data_by_security(securities[0]);
                    if (dictionary != null)
                    {
                        string empty = "";
                        // A push that lacks either field leaves the text and color unchanged.
                        if (dictionary.TryGetValue(QuoteFields.rise_percentage, out object rise_percentage) && dictionary.TryGetValue(QuoteFields.latest, out object latest))
                        {
                            if (rise_percentage.ValueAsDouble() > 0.0)
                            {
                                empty = "+" + rise_percentage.ValueAsDouble().ToString("F2");
                                TextValue.SetForegroundKey(BrushKeys.DataRise);
                            }
                            else if (rise_percentage.ValueAsDouble() < 0.0)
                            {
                                empty = rise_percentage.ValueAsDouble().ToString("F2");
                                TextValue.SetForegroundKey(BrushKeys.DataFall);
                            }
                            else
                            {
                                empty = rise_percentage.ValueAsDouble().ToString("F2");
                                TextValue.SetForegroundKey(BrushKeys.DataUnchanged);
                            }

                            TextValue.Text = double.IsNaN(rise_percentage.ValueAsDouble()) || double.IsNaN(latest.ValueAsDouble()) ? "--(--)" : latest.ValueAsDouble().ToString("F2") + "(" + empty + "%)";
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Market changes have no effect on this widget.
        /// </summary>
        public override void MarketChanged(string market)
        {
        }

        /// <summary>
        /// Starts the request without awaiting it; the reply is applied whenever it arrives.
        /// </summary>
        public override void StartDataFeed()
        {
            DoRequestAsync();
        }

        /// <summary>
        /// Only push jobs are stopped; a request already in flight still completes and subscribes
        /// again if the widget is visible.
        /// </summary>
        public override void StopDataFeed()
        {
            push_jobs?.Stop();
            push_jobs?.Clear();
        }
    }
}
