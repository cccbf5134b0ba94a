/*
 * Shows the SecurityBelongs widget in a lazily created, fixed-size window titled with the
 * security's name and code. One widget instance lives for the object's lifetime and is moved into
 * each new window. setContent stores the configuration and applies it at once only while the
 * window is loaded and visible. Otherwise the widget's visibility handler applies the stored
 * configuration when it is shown. Closing discards the window, so the next getWindow builds a
 * fresh one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Sdk;
using System.Threading.Tasks;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI; using Weldalio.UI.Controls; using Weldalio.Interface;

namespace Weldalio.Sdk.Controls
{
    public class belongs_window
    {
        private WeldalioWindow sb_window;
        private LayoutWindow _ownerWindow;
        /// <summary>
        /// Created once per belongs_window and reused across windows.
        /// </summary>
        private Widget sb_ctrl = ModuleHost.CreateWidget(WidgetKeys.SecurityBelongs, null);
        private BelongsConfiguare CurrentConfig = null;
        public belongs_window()
        {
            // Async lambda: the header update finishes after the handler returns.
            sb_ctrl.IsVisibleChanged += async (sender, e) =>
            {
                if ((bool)e.NewValue)
                {
                    if (sb_ctrl is IBelongsConfigurable bcon)
                    {
                        if (sb_ctrl is ISecuritySettable ctrl && CurrentConfig != null)
                        {
                            bcon.IsExposed = CurrentConfig.IsExposed;
                            // The security and name are pushed only when the widget is connected
                            // or the configuration is exposed.
                            if (bcon.IsConnected || bcon.IsExposed)
                            {
                                ctrl.Security = CurrentConfig.security;
                                bcon.securityName = CurrentConfig.securityName;
                                await setHeader(CurrentConfig);
                            }
                        }
                    }
                }
            };
        }

        public WeldalioWindow getWindow(LayoutWindow ownerWindow = null)
        {
            // Stored on every call, even when the window already exists; it is applied as Owner in
            // window_loaded.
            _ownerWindow = ownerWindow;
            if (sb_window == null)
            {
                sb_window = new WeldalioWindow(false, false) { Width = 300, Height = 455, ResizeMode = System.Windows.ResizeMode.NoResize };
                sb_window.SetTitleContentByKey("Charting.OwningBlock");
                sb_window.Closing += new System.ComponentModel.CancelEventHandler(window_closing);
                sb_window.Loaded += new System.Windows.RoutedEventHandler(window_loaded);
                sb_window.HideMaxAndMinBtn();
                sb_window.EnableEscapeQuit();
            }
            sb_window.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
            // A freshly built window has no content, so the shared widget is placed back in it.
            if (sb_window.Content == null)
            {
                sb_window.Content = sb_ctrl;
            }
            return sb_window;
        }
        private void window_visibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (!(bool)e.NewValue)
            {
                (sb_ctrl as GridControllable).ScrollToTop();
            }
        }
        private void window_closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Detaching the widget lets it become the content of the next window, since a WPF
            // element can have only one parent.
            sb_window.Content = null;
            sb_window = null;
        }

        /// <summary>
        /// False before getWindow or after closing; otherwise true only if the widget is connected
        /// and the window is loaded.
        /// </summary>
        public bool CanEidt()
        {
            if (sb_window == null)
                return false;

            return ((sb_ctrl as IBelongsConfigurable).IsConnected && sb_window.IsLoaded);
        }
        public async Task setContent(BelongsConfiguare belongs_conf)
        {
            // Without a window the configuration is not stored either, so a later show will not
            // pick it up.
            if(sb_window == null)
            {
                return;
            }
            CurrentConfig = belongs_conf;
            // While hidden or not yet loaded, only CurrentConfig changes, and the visibility
            // handler applies it later.
            if (sb_window.IsLoaded && sb_window.IsVisible)  //已打开显示code和名称
            {
                if (sb_ctrl is IBelongsConfigurable bcon)
                {
                    if (sb_ctrl is ISecuritySettable ctrl)
                    {
                        bcon.IsExposed = belongs_conf.IsExposed;
                        if (bcon.IsConnected || bcon.IsExposed)
                        {
                            ctrl.Security = belongs_conf.security;
                            bcon.securityName = belongs_conf.securityName;
                            await setHeader(belongs_conf);
                        }
                    }
                }
            }
        }

        private async Task setHeader(BelongsConfiguare belongs_conf)
        {
            if (sb_window != null)
            {
                // Produces name(code) followed by the fixed suffix; for example, name "A" and code
                // 1 give "A(1)" plus the suffix.
                string headerFormat = "{0}({1})所属板块";  //顶部title设置为股票+所属板块
                string displayName = string.Empty;
                sb_window.CaptionBar.Title.Margin = new Thickness(5, 0, 0, 0);
                // Built before any lookup and used as the fallback title when the name query
                // returns nothing.
                displayName = string.Format(headerFormat, belongs_conf.securityName, belongs_conf.security.Code.ToString());
                if (string.IsNullOrEmpty(belongs_conf.securityName))   //传入的参数中没有股票名称，只有Security
                {
                    // The window can close during this await, hence the repeated sb_window null
                    // checks below.
                    var quoteNameList = await Weldalio.Sdk.NewProtocol.DataCenter.RequestRealtimeV2(belongs_conf.security, new List<QuoteField>() { QuoteFields.security_name });
                    // The reply is copied into RealtimeReplyData before the source list is reset.
                    var securityNameReply = new RealtimeReplyData(quoteNameList); quoteNameList.Reset();
                    if (securityNameReply.data == null || !securityNameReply.data.Any())        
                    {
                        if (sb_window != null)
                        {
                            sb_window.Title = displayName;
                            sb_window.SetTitleContent(displayName);
                        }
                        return;  //没查到股票名称
                    }
                    object securityName = null;
                    // If the reply has data but none for this security or field, the title is left
                    // unchanged.
                    if (securityNameReply.data.ContainsKey(belongs_conf.security) && securityNameReply.data[belongs_conf.security].TryGetValue(QuoteFields.security_name, out securityName))
                    {
                        var header = string.Format(headerFormat, securityName.ValueAsString(), belongs_conf.security.Code.ToString());
                        if (sb_window != null)
                        {
                            sb_window.Title = header;                                 //添加股票名称
                            sb_window.SetTitleContent(header);
                        }
                    }
                }
                else
                {
                    sb_window.Title = displayName;                                 //添加股票名称
                    sb_window.SetTitleContent(displayName);                         //和title相同
                }
            }
        }
        private void window_loaded(object sender, RoutedEventArgs e)
        {
            // Owner is set at load, when getWindow's ownerWindow is available.
            sb_window.Owner = _ownerWindow;                             //根据窗口置中
            sb_window.CaptionBar.Height = 32;
            sb_window.CaptionBar.Title.Margin = new Thickness(5, 0, 0, 0);
        }
    }

    public class BelongsConfiguare
    {
        public bool IsExposed { get; set; }
        public Security security { get; set; }
        public string securityName { get; set; }
        public BelongsConfiguare()
        {

            // Configurations are exposed unless a caller turns it off.
            IsExposed = true;
        }
    }
}
