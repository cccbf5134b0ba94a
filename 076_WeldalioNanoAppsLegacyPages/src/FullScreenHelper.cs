/*
 * Builds and manages a single full-screen window that hosts a FullScreenPage, and provides two
 * small factories for widgets used on that page. ShowFullWindow creates the window, wires keyboard
 * navigation and cleanup, and keeps it in the static fullWindow. A second call while that window
 * is visible only re-enters full screen. MakeBrief produces a one-row quote strip for a security,
 * and MakeTitle produces a large bold heading.
 */
namespace Weldalio.NanoApps.LegacyPages
{
    using Weldalio.Core;
    using Weldalio.Core.Protocols;
    using Weldalio.Sdk.ModuleModel;
    using Weldalio.UI;
    using Weldalio.UI.Controls;
    using System;
    using System.Collections.Generic;
    using System.Windows.Controls;
    using System.Windows;
    using Weldalio.Sdk;
    using System.Windows.Input;

    public static class FullScreenHelper
    {
        /// <summary>
        /// Holds only the latest window created by ShowFullWindow. It is not cleared on close, but
        /// a closed window is no longer visible, so the next call builds a new one.
        /// </summary>
        public static WeldalioFullWindow fullWindow = null;
        /// <summary>
        /// Six quote fields are shown as six columns in one row. Each LabelConfig lines up by
        /// position with the field list, so adding a field needs a matching config at the same
        /// index. A null or bad security is replaced by Security.BadSecurity.
        /// </summary>
        public static Widget MakeBrief(Security security)
        {
            Widget w = ModuleHost.CreateWidget(WidgetKeys.SecurityBrief);
            w.SetBorderBrushKey(BrushKeys.L2);
            w.Padding = new Thickness(50, 0, 16, 0);
            w.IsLayoutBackgroundEnabled = false;
            (w as IShowStopBrandSettable).IsStopShow = (true);
            var fl = new SecurityFieldAndLayouts
            {
                Fields = new List<Field>()
                {
                    QuoteFields.high, QuoteFields.low, QuoteFields.open,    
                     QuoteFields.latest,QuoteFields.transaction_volume, QuoteFields.transaction_amount
                }
            };
            fl.LabelLayout.column_count = (6);
            fl.LabelLayout.row_count = (1);
            fl.LabelLayout.label_configs = (new List<LabelConfig>()
                {
                    new LabelConfig(80, true,FieldValueColor.quote_reference, FieldValueFormat.amounts, FieldValueColor.tooltip,false){
                        TextAlignment =TextAlignment.Right,fontsize=18,margin_th=new Thickness(80,0,0,0)},//display high
                    new LabelConfig(80, true,FieldValueColor.quote_reference,FieldValueFormat.amounts, FieldValueColor.tooltip,false){
                        TextAlignment =TextAlignment.Right,fontsize=18,margin_th=new Thickness(80,0,0,0)},//display low
                    new LabelConfig(80, true,FieldValueColor.quote_reference, FieldValueFormat.amounts, FieldValueColor.tooltip,false){
                        TextAlignment =TextAlignment.Right,fontsize=18,margin_th=new Thickness(80,0,0,0)},//display open
                    new LabelConfig(80, true,FieldValueColor.quote_reference,FieldValueFormat.amounts, FieldValueColor.tooltip,false){
                        TextAlignment =TextAlignment.Right,fontsize=18,margin_th=new Thickness(80,0,0,0)}, //display latest
                    new LabelConfig(80, true,FieldValueColor.quote_change,FieldValueFormat.volume, FieldValueColor.tooltip,false){
                        TextAlignment =TextAlignment.Right,fontsize=18,margin_th=new Thickness(80,0,0,0)},//display volume
                    new LabelConfig(80,true,FieldValueColor.quote_change,FieldValueFormat.amount_with_unit, FieldValueColor.tooltip,false){
                       TextAlignment =TextAlignment.Right,fontsize=18,margin_th=new Thickness(80,0,0,0)},//display amount
                });

            (w as IFieldLayoutsSettable).fields_and_layouts = (fl);
            (w as ISecuritySettable).Security = (Security.IsNullOrBad(security) ? Security.BadSecurity : security);
            return w;
        }
        public static Label MakeTitle(string title)
        {
            var head = new Label
            {
                Content = title,
                Margin = new Thickness(0, 0, 24, 0),
                FontWeight = System.Windows.FontWeights.Bold,
                FontSize = 36
            };
            head.SetResourceReference(Label.ForegroundProperty, BrushKeys.C1);
            return head;
        }

        /// <summary>
        /// Runs once per window: it unhooks itself from Loaded, then queues the switch with
        /// BeginInvoke so it runs after the Loaded handlers return, and finally focuses and
        /// activates the window.
        /// </summary>
        public static void GoToFullScreenWhenLoad(object obj, EventArgs e)
        {
            var window = obj as WeldalioFullWindow;
            window.Loaded -= GoToFullScreenWhenLoad;
            window.Dispatcher.BeginInvoke(new Action(() => 
            {
                window.GoFullscreen();//全屏化   
                window.Focus();
                window.Activate();
            }));
        }
        /// <summary>
        /// 是否直接通过窗体全屏化来实现全屏化
        /// </summary>
        public static void ShowFullWindow(bool isShowFull)
        {
            if (fullWindow != null && fullWindow.IsVisible)
            {
                fullWindow.GoFullscreen();
                return;
            }
            // A fresh page and window are built for each new session. The page is told to listen
            // for market changes and is bound to the window for keyboard input.
            var pageControl = new FullScreenPage();
            var window = new WeldalioFullWindow(false, false)
            {
                Title = "全屏模式",
                ShowInTaskbar = (true),
                Content = pageControl,
                WindowStartupLocation = WindowStartupLocation.Manual
            };
            fullWindow = window;
            pageControl.AddMarketChangedNotify();
            pageControl.pControl.BindToKeyBordWidget(window);
            // With isShowFull, the window goes full screen once loaded and the main application
            // window is minimized; otherwise it opens as a normal window.
            if (isShowFull)
            {
                window.Loaded += GoToFullScreenWhenLoad;
                Application.Current.MainWindow.WindowState = WindowState.Minimized;
            }
            // Escape and Back return to the previous page, F5 switches charting and F8 switches
            // period. Each handled key is marked Handled so it goes no further.
            window.PreviewKeyDown += (sender,e2) =>
            {
                var keywidget = (sender as WeldalioFullWindow).Content as FullScreenPage;
                if (e2.Key == Key.Escape || e2.Key == Key.Back)
                {
                    //判断如果 正在编辑中 忽略2017/9/7
                    if (e2.OriginalSource != null && e2.OriginalSource is TextBox)
                    {
                        return;
                    }
                    keywidget.GotoPrePage();
                    e2.Handled = true;
                }
                else if (e2.Key == Key.F5)
                {
                    keywidget.SwitchCharting();
                    e2.Handled = true;
                }
                else if (e2.Key == Key.F8)
                {
                    keywidget.SwichPeriod();
                    e2.Handled = true;
                }
            };
            // On close, the page is unbound from the window's keyboard handling and releases its
            // resources, undoing the binding made above.
            window.Closed += (sender, e2) => 
            {
                var win = sender as WeldalioFullWindow;
                var hwidget = (win.Content as FullScreenPage);
                hwidget.pControl.RemoveFromKeyBordWidget(win);
                hwidget.ReleaseResources();
            };
            window.AddKeyboardHandle();

            window.Show();
            // Closing is hooked after Show. Stopping the page timer swallows any exception, so a
            // failure there does not interrupt closing.
            window.Closing += (sender, e1) =>
            {
                try
                {
                    var cur = (sender as WeldalioFullWindow).Content as FullScreenPage;
                    cur.StopTimer();
                }
                catch (Exception)
                {
                }
            };
        }

    }
}
