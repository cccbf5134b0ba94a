/*
 * Title strip of four bordered info panels side by side, filled from one XML file on the info
 * server. While the strip is visible, a System.Timers.Timer requests the file once a minute, after
 * an immediate first request; hiding it stops the timer. Each reply goes through
 * handle_request_data, which moves to the UI dispatcher when on a background thread, and
 * handleUIdata then routes each /result/record to one panel by the record's first child text.
 */
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Xml;

namespace Product.B2B
{
    class china_hk_connect_title : WidgetLayout
    {
        private System.Timers.Timer sub_timer;

        /// <summary>
        /// The string is the panel's title text key, and each panel is fixed at 220 wide.
        /// </summary>
        private sub_item_info_control sh_hk = new sub_item_info_control("Product.ShanghaiStockExchange2") { Width = 220 };
        private sub_item_info_control sz_hk = new sub_item_info_control("Product.ShenStockExchange2") { Width = 220 };
        private sub_item_info_control hk_sh = new sub_item_info_control("Product.HkExchangeShanghai2") { Width = 220 };
        private sub_item_info_control hk_sz = new sub_item_info_control("Product.HkExchangeShen2") { Width = 220 };
        public china_hk_connect_title()
        {
            var border = new Border() { BorderThickness = new Thickness(0, 0, 0, 0) };
            border.SetBorderBrushKey(BrushKeys.Border);
            // With LastChildFill false the fourth panel keeps its 220 width instead of stretching;
            // children dock Left by default, so the four sit in a row.
            var dockpanel = new DockPanel() { LastChildFill = false };
            dockpanel.Children.Add(sh_hk);
            dockpanel.Children.Add(sz_hk);
            dockpanel.Children.Add(hk_sh);
            dockpanel.Children.Add(hk_sz);
            dockpanel.SetBackgroundKey(BrushKeys.Module);
            border.Child = dockpanel;
            Content = border;
            // Polling is tied to visibility: becoming visible starts the service and becoming
            // hidden stops it.
            IsVisibleChanged += TittleVisibleChanged;
        }
        private void TittleVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((Boolean)e.NewValue)
            {
                start_data_service();
            }
            else stop_data_service();
        }

        public void handleUIdata(Weldalio.Core.InfoServerFileReplyData reply_data)
        {
            try
            {
                string data = reply_data.data;
                XmlDocument xDoc = new XmlDocument();
                // With no resolver, LoadXml does not fetch external DTDs or entities referenced by
                // the reply.
                xDoc.XmlResolver = null;
                xDoc.LoadXml(data);
                string xmlParth = @"/result/record";
                XmlNodeList xnl = xDoc.SelectNodes(xmlParth);
                foreach (XmlNode xnf in xnl)
                {
                    // The category comes from the record's first child; for example a record whose
                    // first child text is "sz" updates sz_hk, and unrecognised categories are
                    // ignored.
                    string cat = xnf.FirstChild.InnerText;
                    if (cat == "sh")
                    {
                        sh_hk.update(xnf);
                    }
                    else if (cat == "hk")
                    {
                        hk_sh.update(xnf);
                    }
                    else if (cat == "sz")
                    {
                        sz_hk.update(xnf);
                    }
                    else if (cat == "sg")
                    {
                        hk_sz.update(xnf);
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }

        private void handle_request_data(Weldalio.Core.Protocols.DataResponseV2 rsp_v2)
        {
            // requestInfo is set before the reply wrapper is built from the response.
            rsp_v2.requestInfo = "hk_connect";
            Weldalio.Core.InfoServerFileReplyData reply_data = new Weldalio.Core.InfoServerFileReplyData(rsp_v2);
            try
            {
                // Elapsed fires on thread-pool threads, which are background threads, so those
                // replies are marshaled to the dispatcher; a foreground caller updates the panels
                // directly.
                if (Thread.CurrentThread.IsBackground)
                {
                    this.Dispatcher.Invoke(new Action<Weldalio.Core.InfoServerFileReplyData>(handleUIdata), reply_data);
                }
                else
                {
                    handleUIdata(reply_data);
                }
            }
            catch (Exception ex)
            {
            }

        }
        public override void start_data_service()
        {
            // Any running timer is stopped first so repeated starts do not leave two timers
            // issuing requests.
            if (sub_timer != null)
            {
                sub_timer.Stop();
                sub_timer = null;
            }
            // 60 * 1000 ms gives one request per minute, repeating because AutoReset is true.
            sub_timer = new System.Timers.Timer(60 * 1000);
            sub_timer.Elapsed += (s, e) =>
            {
                RequestXml();
            };
            sub_timer.AutoReset = true;
            sub_timer.Enabled = true; // 是否执行System.Timers.Timer.Elapsed事件
            sub_timer.Stop();
            sub_timer.Start();
            // The first request goes out immediately instead of waiting a full minute for the
            // first Elapsed.
            RequestXml();
        }
        public async void RequestXml()
        {
            var rsp_v2 = await Weldalio.Sdk.NewProtocol.DataCenter.RequestInfoServerFileV2("/zx/shhk.xml");
            handle_request_data(rsp_v2);
        }
        public override void stop_data_service()
        {
            if (sub_timer != null)
            {
                sub_timer.Stop();
                sub_timer = null;
            }
        }
    }
}
