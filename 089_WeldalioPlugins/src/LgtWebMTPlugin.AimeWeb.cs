/*
 * Hosts a browser page whose address depends on the current security. A security arriving in a
 * plugin message, or set directly, replaces the stored one and re-navigates if the plugin is
 * visible. Starting the data feed also re-navigates. The URL comes from the caller-supplied
 * OnGetUrl delegate, so nothing loads until it is assigned.
 */
using Weldalio.Context;
using Weldalio.Context.Interface;
using Weldalio.Core;
using Weldalio.Core.Common;
using Weldalio.DataVisualization.Interface;
using Weldalio.Plugin.Interface;
using Weldalio.Plugin.Settings;
using System;
using System.Drawing;
using Weldalio.DataModel.Business;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;
using Size = System.Drawing.Size;
using Weldalio.Widgets;
using Weldalio.UI;
using Microsoft.Win32;
using System.IO;
using Path = System.IO.Path;
using System.Xml.XPath;
 
namespace Weldalio.Plugins
{
    /// <summary>
    /// lgt网页插件
    /// </summary>
    /// <typeparam name="TOptions"></typeparam>
    /// <typeparam name="TGeneralSettings"></typeparam>
    /// <typeparam name="TSecureSettings"></typeparam>
    public class LgtWebMTPlugin<TOptions, TGeneralSettings, TSecureSettings> : AIMEWebMTPlugin<TOptions, TGeneralSettings, TSecureSettings>, ISecuritySettable
        where TOptions : PluginSettingsObject<TGeneralSettings, TSecureSettings>
        where TGeneralSettings : IPluginGroupSettings, new()
        where TSecureSettings : new()
    {
        private Security _security;
        public LgtWebMTPlugin(PluginDirectorBase director) : base(director)
        {
            //去除刷新按钮
            RefreshButton.Visibility = System.Windows.Visibility.Collapsed;
        }

        /// <summary>
        /// 插件访问连接
        /// </summary>
        public Security Security {
            get { return _security; }
            set
            {
                // Values rejected by IsNullOrBad, or equal to the stored one, are ignored, so
                // repeated messages carrying the same security do not reload the page.
                if (Security.IsNullOrBad(value) || value.Equals(_security))
                {
                    return;
                }
                _security = value;
                // While hidden, only the field changes; the page catches up on the next
                // StartDataFeed call.
                if (IsVisible)
                {
                    ResetUrl();
                }
            }
        }

        private void ResetUrl()
        {
            if (OnGetUrl != null)
            {
                // Before any security has been accepted, the delegate receives the unset field.
                var url = OnGetUrl?.Invoke(Security);
                // A null or empty URL leaves the current page unchanged.
                if (!string.IsNullOrEmpty(url))
                {
                    _cefWinformBrowser.Navigate(url);
                }
            }
        }

        /// <summary>
        /// 接受消息
        /// </summary>
        /// <param name="args"></param>
        public override void ReceviceMessage(PluginMessageArgs args)
        {
            // Messages of any other type are ignored.
            if (args is PluginSecurityArgs securityArgs)
            {
                Security = securityArgs.CastSecurity;
            }
        }

        /// <summary>
        /// 启动订阅
        /// </summary>
        public override void StartDataFeed()
        {
            ResetUrl();
        }


        #region 代理
        /// <summary>
        /// Maps a security to the address to load; returning null or empty skips navigation.
        /// </summary>
        public delegate string GetUrlDelegate(Security security);
        /// <summary>
        /// 处理输入转url
        /// </summary>
        public GetUrlDelegate OnGetUrl;
        #endregion
    }
}
