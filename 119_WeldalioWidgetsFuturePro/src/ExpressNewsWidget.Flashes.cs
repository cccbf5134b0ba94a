using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Newtonsoft.Json.Linq;
using Weldalio.Sdk;
using Weldalio.Sdk.WebIntegration;
using Weldalio.UI.Controls;

namespace Weldalio.Widgets.FuturePro
{
    /// <summary>
    /// The express news widget's reading of the news service's replies and its page window.
    /// </summary>
    public partial class ExpressNewsWidget
    {
        /// <summary>
        /// The news service's reply ({"code":"200", "data":{"list":[...], "total":"578"}}, as the
        /// sample <c>olderNews</c>): each list item a flash (id, title, digest, url, ctime in
        /// seconds; an item whose "import" is above 0 is an important one, which "只看要闻" keeps),
        /// and the service's total count kept in <see cref="TotalCount"/>. A reply that is not
        /// code 200 or cannot be read gives null.
        /// </summary>
        private List<ExpressNew> ParseJsonResponse(string json)
        {
            try
            {
                var root = JObject.Parse(json);
                if ((string)root["code"] != "200" || !(root["data"] is JObject data))
                {
                    return null;
                }
                if (int.TryParse((string)data["total"], out var total))
                {
                    TotalCount = total;
                }
                var result = new List<ExpressNew>();
                if (data["list"] is JArray list)
                {
                    foreach (var item in list)
                    {
                        long.TryParse((string)item["ctime"], out var ctime);
                        int.TryParse((string)item["import"], out var importance);
                        result.Add(new ExpressNew
                        {
                            Id = (string)item["id"],
                            Title = (string)item["title"],
                            Digest = (string)item["digest"],
                            Url = (string)item["url"],
                            TimeSpanTime = ctime,
                            IsEmergency = importance > 0
                        });
                    }
                }
                return result;
            }
            catch (Exception ex)
            {
                Log("快讯解析失败:" + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Opens a flash's page in the widget's web window (950 x 700 over the main window, titled
        /// with the page's title); while it is open, another flash's page loads in it.
        /// </summary>
        private void on_show_web_dialog(string url)
        {
            if (cefWinform != null)
            {
                cefWinform.nagevite(url);
                return;
            }
            WeldalioWindow web_window = new WeldalioWindow(true);
            web_window.EnableEscapeQuit();
            cefWinform = new CefWinformBrowser { Url = url, Background = Brushes.White };
            web_window.Content = cefWinform;
            web_window.Width = 950;
            web_window.Height = 700;
            web_window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            web_window.Owner = Application.Current.MainWindow;
            cefWinform.webBrowser.TitleChanged += (sender, e) =>
            {
                Dispatcher.BeginInvoke((Action)(() =>
                {
                    string title = e.Title?.ToString();
                    if (web_window != null && web_window.IsLoaded && !string.IsNullOrEmpty(title))
                    {
                        web_window.SetTitleContent(title);
                        web_window.Title = title;
                    }
                }));
            };
            web_window.Closed += (sender, e) =>
            {
                cefWinform?.CefDisposed();
                cefWinform = null;
                web_window = null;
            };
            web_window.Show();
        }
    }
}
