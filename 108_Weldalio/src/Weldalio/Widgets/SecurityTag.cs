/*
 * Shows a security's name and rise percentage in a small rounded tag, optionally kept live. When
 * IsAutoRefresh is on, setting Security starts the feed: a one-off cached realtime request fills
 * the name and value, and a push subscription keeps them updated. Visibility changes then start
 * and stop that feed. While the feed runs, list-setting events recolor the value from its
 * displayed text. Clicking, when enabled, restores a minimized main window if configured and opens
 * the quotation page for the security. A double click raises a bubbling MouseDoubleClick routed
 * event.
 */
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Table.BaseModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using Weldalio.UI;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;
using Weldalio.Sdk;
using Weldalio.Sdk.Config;
using System.Windows.Input;
using Weldalio.Core.Protocols;
using Weldalio.Sdk.ModuleModel;
using Weldalio.DataModel.Business;
using FieldValueFormat = Weldalio.Sdk.ModuleModel.FieldValueFormat;
using FieldValueColor = Weldalio.Sdk.ModuleModel.FieldValueColor;
using PageNames = Weldalio.Context.Misc.PageNames;
using static Weldalio.Table.PushJobsExtension;

namespace Weldalio.Widgets
{
    public class SecurityTag : WeakEventUserControl
    {
        /// <summary>
        /// Fields for the one-off request, which also supplies the name.
        /// </summary>
        static List<QuoteField> requestFields = new List<QuoteField>
        {
            QuoteFields.rise_percentage,
            QuoteFields.security_name
        };

        /// <summary>
        /// Fields for the push subscription.
        /// </summary>
        static List<QuoteField> subscribeFields = new List<QuoteField>
        {
            QuoteFields.rise_percentage
        };

        FieldValueFormat textFormat;
        FieldValueColor color;
        private Security _security;
        TextBlock SecurityName = new TextBlock { Margin = new Thickness(5, 0, 0, 0) };
        /// <summary>
        /// Shows "--" until the first data arrives.
        /// </summary>
        TextBlock Value = new TextBlock { Text = "--", Margin = new Thickness(0, 0, 5, 0) };
        private double _height;

        public Security Security
        {
            get { return _security; }
            set
            {
                // When IsAutoRefresh is set, every assignment restarts the feed for the new value.
                _security = value;

                this.SecurityName.SetForegroundKey(_security.GetSelfStockBrushColorKey());

                if(IsAutoRefresh)
                {
                    this.StartDataFeed();
                }
            }
        }

        public double Height
        {
            get => _height;
            // Hides the base Height, forwards the value to it, and re-applies the smaller font key
            // to both texts.
            set
            {
                _height = value;
                base.Height = value;
                this.SecurityName.SetFontSizeKey(FontKeys.Smaller);
                this.Value.SetFontSizeKey(FontKeys.Smaller);
            }
        }

        /// <summary>
        /// SecurityName和Value之间的间距
        /// </summary>
        public double Interval
        {
            // Implemented as Value's left margin; the other three sides are kept as they are.
            get => Value.Margin.Left;
            set
            {
                var old = Value.Margin;
                Value.Margin = new Thickness(value, old.Top, old.Right, old.Bottom);
            }
        }

        public bool IsEnableClick
        {
            // Only true has an effect. Each true assignment adds another set of hover and click
            // handlers, and false removes none.
            set
            {
                if(value)
                {
                    this.MouseEnter += (sender, e) => (sender as SecurityTag).Cursor = Cursors.Hand;
                    this.MouseLeave += (sender, e) => (sender as SecurityTag).Cursor = Cursors.Arrow;
                    this.MouseLeftButtonDown += this.SecurityTag_MouseLeftButtonDown;
                }
            }
        }

        public bool IsAutoRefresh { get; set; }

        public SecurityTag(Security security, FieldValueFormat cellTextFormat, FieldValueColor cell_color, bool isEnableClick = true , bool isAutoRefresh = false)
        {
            textFormat = cellTextFormat;
            color = cell_color;

            IsEnableClick = isEnableClick;

            // Set before Security so that the assignment below can already start the feed. At that
            // point the tag is not yet visible, so only the one-off request runs.
            IsAutoRefresh = isAutoRefresh;

            Security = security;

            SecurityName.SetFontSizeKey(FontKeys.Smaller);
            Value.SetFontSizeKey(FontKeys.Smaller);

            // The rounded background is a border's (a user control has no corner radius).
            var border = new Border { CornerRadius = new CornerRadius(2) };
            border.SetBackgroundKey(BrushKeys.F2);


            this.IsVisibleChanged += this.SecurityTag_IsVisibleChanged;

            this.PreviewMouseLeftButtonDown += this.SecurityTag_PreviewMouseLeftButtonDown;


            // With LastChildFill off, the name sits at the left edge and the value at the right
            // edge.
            DockPanel dockPanel = new DockPanel() { LastChildFill = false };
            dockPanel.AddChild(this.SecurityName, Dock.Left);
            dockPanel.AddChild(this.Value, Dock.Right);

            border.Child = dockPanel;
            this.Content = border;
        }

        #region event

        /// <summary>
        /// Recomputes only the color, from the text already shown. For example, "1.25%" becomes
        /// 1.25 and is passed as the only rise_percentage entry. Text that does not parse leaves
        /// the color unchanged.
        /// </summary>
        private void ListConfigChanged(ListSettingEvent argEvent)
        {
            if (this.IsVisible)
            {
                if (this.Value.Text.ToString().TrimEnd('%').TryValueAsDouble(out double val))
                {
                    Dictionary<Field, object> field_data = new Dictionary<Field, object> { { QuoteFields.rise_percentage, val } };
                    this.Value.SetForegroundKey(FieldColorKeyCoverter.Convert(Security, QuoteFields.rise_percentage, field_data, color));
                }
            }
        }

        private void SecurityTag_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Without IsAutoRefresh, visibility has no effect on the feed.
            if (IsAutoRefresh == false)
                return;

            if ((bool)e.NewValue)
            {
                this.StartDataFeed();
            }
            else
            {
                this.StopDataFeed();
            }
        }
        #endregion
        public void SetSecurityName(string name)
        {
            this.SecurityName.Text = Languages.GetCurrentLanguageText(name,false, false);
        }

        /// <summary>
        /// Both the text and the color come from fields_data through the converters for the given
        /// field and this tag's formats.
        /// </summary>
        public void SetData(Field id, object value, Dictionary<Field, object> fields_data)
        {
            this.Value.Text = FieldTextConverter.Convert(Security, id, fields_data, textFormat);

            this.Value.SetForegroundKey(FieldColorKeyCoverter.Convert(Security, id, fields_data, color));
        }


         #region api_protocol

         /// <summary>
         /// DoSubScribe stops and clears this list before adding, so it holds at most one job.
         /// </summary>
         List<DataPushJob> RealtimePushSecuritiesJobs = new List<DataPushJob>();
        //静态内容Dorefresh

       private async void Dorefresh(Security sec)
        {
            var response =  await NewProtocol.DataCenter.RequestRealTimeV2WithCache(new List<Security> { sec }, requestFields);

            if (sec != Security)
                return;
            
            var secData = new RealtimeReplyDataWithCache(response , requestFields);
            
            if (secData.Data == null)
            {
                return;
            }
            if (secData.Data.TryGetValue(sec, out var fields_data))
            {
                if (fields_data.TryGetValue(QuoteFields.security_name, out var name))
                {
                    SetSecurityName(name.ValueAsString());
                }

  
                if (fields_data.TryGetValue(QuoteFields.rise_percentage, out var val))
                {
                    this.SetData(QuoteFields.rise_percentage, val.ValueAsDouble(), fields_data);
                }
            }
        }

        void DoSubScribe(Security sec)
        {
            // A hidden tag does not subscribe; the IsVisibleChanged handler starts the feed again
            // when it becomes visible.
            if (this.IsVisible == false)
                return;

            RealtimePushSecuritiesJobs.Stop();
            RealtimePushSecuritiesJobs.Clear();

            if (this.IsVisible == false)
                return;

            var job = NewProtocol.DataCenter.SubscribeRealtimeV2(sec, subscribeFields);
            job.Pushed += (pushJob, data_response) =>
            {
                var data = new Api.Quotes.GenericSubscribePushData(data_response as DataResponseV2, subscribeFields).data;
                if (data == null)
                    return;
                // Pushed rows without full_code, or with a full_code for another security, are
                // ignored.
                if (data.FirstOrDefault().TryGetValue(QuoteFields.full_code, out var security_obj))
                {
                    if (Security.FromString(security_obj.ValueAsString()) != sec)
                        return;

                    if (data.FirstOrDefault().TryGetValue(QuoteFields.security_name, out var name))
                    {
                        SetSecurityName(name.ValueAsString());
                    }

                    if (data.FirstOrDefault().TryGetValue(QuoteFields.rise_percentage, out var val))
                    {
                        this.SetData(QuoteFields.rise_percentage, val.ValueAsDouble(), data.FirstOrDefault());
                    }
                }
            };
            RealtimePushSecuritiesJobs.Add(job);
        }

        /// <summary>
        /// Also unsubscribes from list-setting events, so hidden tags stop recoloring.
        /// </summary>
        public void StopDataFeed()
        {
            AggregatorInstance.EventAggregator.Unsubscribe<ListSettingEvent>(this.ListConfigChanged);
            RealtimePushSecuritiesJobs.Stop();
            RealtimePushSecuritiesJobs.Clear();
        }

        public void StartDataFeed()
        {
            // A null or bad security starts nothing: no event subscription, no request and no push
            // job.
            if (Security.IsNullOrBad(Security))
                return;
            AggregatorInstance.EventAggregator.Subscribe<ListSettingEvent>(this.ListConfigChanged);
                    
            SecurityName.SetForegroundKey(Security.GetSelfStockBrushColorKey());
                    
            // The request and the subscription run side by side. Dorefresh is not awaited, so a
            // push may update the tag before the initial reply arrives.
            Dorefresh(Security);
            DoSubScribe(Security);

        }

        #endregion

        public event MouseButtonEventHandler MouseDoubleClick
        {
            add { AddHandler(MouseDoubleClickEvent, value); }
            remove { RemoveHandler(MouseDoubleClickEvent, value); }
        }

        /// <summary>
        /// Bubbles, so containers can handle double clicks on any tag inside them.
        /// </summary>
        public static readonly RoutedEvent MouseDoubleClickEvent = EventManager.RegisterRoutedEvent(
            "MouseDoubleClick", RoutingStrategy.Bubble, typeof(MouseButtonEventHandler), typeof(SecurityTag));

        private void SecurityTag_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A ClickCount of 2 or more means a double click. New arguments are built with
            // timestamp 0 and re-raised as this control's routed event.
            if (e.ClickCount >= 2)
            {
                var newEventArgs = new MouseButtonEventArgs(Mouse.PrimaryDevice, 0, MouseButton.Left);
                newEventArgs.RoutedEvent = MouseDoubleClickEvent;
                RaiseEvent(newEventArgs);
            }
        }

        private void SecurityTag_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if(!Security.IsNullOrBad(Security))
            {
                // The "window_set" value "always", together with a minimized main window,
                // maximizes the window before navigating.
                bool window_always = MiniAppManager.instance.get_key_value("window_set").Equals("always");
                bool mwindown_min = System.Windows.Application.Current.MainWindow != null && Application.Current.MainWindow.WindowState == WindowState.Minimized;

                if(window_always && mwindown_min)
                    Application.Current.MainWindow.WindowState = WindowState.Maximized;

                KeyboardElfResultCastArgs run_str = new KeyboardElfResultCastArgs() { new_security = Security};
                // Switches to the quotation page first, then runs the keyboard-elf command with
                // this security and the main window as its target.
                ModuleHost.Product.MainWidget.GotoPage(PageNames.QuotationPage, null);
                ConsoleCommands.keyboard_elf_result_cast.command.Execute(run_str, System.Windows.Application.Current.MainWindow);
            }
        }
    }
}
