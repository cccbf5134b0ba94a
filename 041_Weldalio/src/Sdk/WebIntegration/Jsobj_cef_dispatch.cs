/*
 * Acts as a dispatch object for a CEF-hosted web page, named "JsObj" and reporting itself as
 * synchronous, and turns page requests into actions in the WPF desktop window. One path takes an
 * image index and a list of image URLs, downloads the chosen image and shows it in a small owned
 * viewer window. The other path reads a "pageIndex" value and switches the main window to the
 * quotation, discovery or search page, passing along a security, URL or keyword. All UI work runs
 * inside Application.Current.Dispatcher.Invoke, and every jump first asks CanJumpToPage whether
 * the main window's minimized state allows it.
 */
using CefSharp;
using CefSharp.Wpf;
using Weldalio.Core.Data;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI.Controls;
using Weldalio.Util;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using PageNames = Weldalio.Context.Misc.PageNames;

namespace Weldalio.Sdk.WebIntegration
{
    class Jsobj_cef_dispatch : base_cef_dispatch
    {
        public Jsobj_cef_dispatch(CefWinformBrowser webbrowser)
            : base(webbrowser)
        {
        }

        /// <summary>
        /// Does nothing unless both "currentIndex" and "detailImages" are present; for example
        /// currentIndex 1 with detailImages ["a", "b"] shows "b". An index outside the list throws,
        /// and the exception is rethrown to the caller.
        /// </summary>
        public void displayImageThumbnail(Dictionary<string, object> dic)
        {
            try
            {
                if (dic.ContainsKey("currentIndex"))
                {
                    int currentIndex = System.Convert.ToInt32(dic["currentIndex"]);

                    if (dic.ContainsKey("detailImages"))
                    {
                        // The list is expected to arrive as List<object>; each element is turned
                        // into a URL string with ToString.
                        var images = dic["detailImages"] as List<object>;
                        string url = images[currentIndex].ToString();
                        // showPicture creates a window, so it has to run on the UI thread; Invoke
                        // blocks this call until the window has been shown.
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            showPicture(url);
                        });

                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Must run on the UI thread because it reads and may change the main window state. A
        /// window that is not minimized always allows the jump. When the "window_set" setting is
        /// "always", a minimized window is restored to Normal and the jump is allowed; with any
        /// other setting, a minimized window blocks it.
        /// </summary>
        private bool CanJumpToPage()
        {
            if (MiniAppManager.instance.get_key_value("window_set").Equals("always"))
            {
                if (Application.Current.MainWindow.WindowState == WindowState.Minimized)
                {
                    Application.Current.MainWindow.WindowState = WindowState.Normal;
                }
            }
            else
            {
                if (Application.Current.MainWindow.WindowState == WindowState.Minimized)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Only "gegu", "faxian" and "xuangu" lead to an action; an empty, missing or unknown
        /// pageIndex returns without doing anything.
        /// </summary>
        public void jumpToPage(dynamic dic)
        {
            try
            {
                string pageIndex = cefWebCenter.instance.getStringProperty(dic, "pageIndex");
                if (!string.IsNullOrEmpty(pageIndex))
                {
                    if (pageIndex.Equals("gegu"))
                    {
                        ExpandoObject paramsArgs = cefWebCenter.instance.getExpandoProperty(dic, "params");
                        string code = DispatchHelper.GetValue<string>(paramsArgs, "code");
                        string old_id = DispatchHelper.GetValue<string>(paramsArgs, "marketId");
                        // The old numeric market id from the page is matched against each entry's
                        // OldID, and the key of the first match becomes the security prefix. If no
                        // entry matches, First throws, and a non-numeric id makes Convert throw.
                        string _market = DataModelConstants.MarketDictionary.First(kv => kv.Value.OldID == Convert.ToInt32(old_id)).Key.ToString();

                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            if (CanJumpToPage())
                            {
                                KeyboardElfResultCastArgs e = new KeyboardElfResultCastArgs();
                                // The security string is the market key text followed directly by
                                // the code.
                                e.new_security = Weldalio.Core.Security.FromString(_market + code);
                                // The quotation page is brought up first, and then the security is
                                // sent through the keyboard result command, with the main window
                                // as the command target.
                                ModuleHost.Product.MainWidget.GotoPage(PageNames.QuotationPage);
                                ConsoleCommands.keyboard_elf_result_cast.command.Execute(e, Application.Current.MainWindow);
                            }
                        });
                    }
                    else if (pageIndex.Equals("faxian"))
                    {
                        ExpandoObject paramsArgs = cefWebCenter.instance.getExpandoProperty(dic, "params");
                        string url = DispatchHelper.GetValue<string>(paramsArgs, "url");
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            if (CanJumpToPage())
                            {
                                ModuleHost.Product.MainWidget.GotoPage(PageNames.DiscoveryPage);
                                // The discovery page layout is expected to implement
                                // IOpenNewWebPage, which opens the given URL as a new web view.
                                IOpenNewWebPage newWebPage = ModuleHost.Product.MainWidget.FindWidgetLayoutByName(PageNames.DiscoveryPage) as IOpenNewWebPage;
                                newWebPage.InsertNewWeb(url);

                            }
                        });
                    }
                    else if (pageIndex.Equals("xuangu"))
                    {
                        ExpandoObject paramsArgs = cefWebCenter.instance.getExpandoProperty(dic, "params");
                        string keyword = DispatchHelper.GetValue<string>(paramsArgs, "keyword");
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            if (CanJumpToPage())
                            {
                                ModuleHost.Product.MainWidget.GotoPage(PageNames.IwencaiPage);
                                ModuleHost.Product.MainWidget.FindWidgetLayoutByName(PageNames.IwencaiPage);
                                // The search sub-tab is activated before the search URL is sent,
                                // so the URL change goes to an active tab.
                                ConsoleCommands.active_sub_page_tabitem.command.Execute(new sub_page_path_args("i问财", "", PageNames.IwencaiPage), Application.Current.MainWindow);
                                // The keyword is encoded and appended as the final query value after "w=".
                                ConsoleCommands.Iwencai_url_change_cast.command.Execute("http://www.Iwencai.com/stockpick/search?typed=0&preParams=&ts=1&f=1&qs=client_new_sousuo&selfsectsn=&querytype=&searchfilter=&tid=stockpick&w=" + Uri.EscapeDataString(keyword), Application.Current.MainWindow);
                            }
                        });
                    }
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Returns null for any URL that is not absolute http or https, and for any download or
        /// decode failure; callers have to allow for a null result.
        /// </summary>
        public static System.Windows.Controls.Image get_image(string url)
        {
            System.Windows.Controls.Image image = new System.Windows.Controls.Image();
            try
            {
                if (!url.Contains("http"))
                {
                    url = "http:" + url;
                }
                if (!Uri.TryCreate(url, UriKind.Absolute, out Uri uri)
                    || (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps))
                {
                    return null;
                }
                // The using blocks dispose the response, stream and decoded image in reverse order
                // once the WPF source has been built.
                using (WebResponse webResponse = WebRequest.Create(uri).GetResponse())
                using (Stream stream = webResponse.GetResponseStream())
                using (System.Drawing.Image mImage = System.Drawing.Image.FromStream(stream))
                {
                    // The decoded image is copied into a Bitmap so that GetHbitmap can produce a
                    // GDI handle for the WPF conversion.
                    using (Bitmap mBitmap = new Bitmap(mImage))
                    {
                        // The image is converted from a GDI+ bitmap handle into a WPF ImageSource
                        // while the Bitmap is still alive; the handle is deleted once it is copied.
                        IntPtr hBitmap = mBitmap.GetHbitmap();
                        ImageSource imgsource = Imaging.CreateBitmapSourceFromHBitmap(
                                hBitmap,
                                IntPtr.Zero,
                                Int32Rect.Empty,
                                BitmapSizeOptions.FromEmptyOptions());
                        Weldalio.UI.Theming.WinApi.DeleteObject(hBitmap);
                        image.Source = imgsource;
                        // Uniform stretch scales the picture to fit the window while keeping its
                        // aspect ratio.
                        image.Stretch = Stretch.Uniform;
                    }
                }
            }
            catch (Exception)
            {
                return null;
            }
            return image;
        }

        /// <summary>
        /// If get_image returns null, the window still opens with an empty label. Any exception
        /// while the window is built is swallowed, so a failed preview shows nothing.
        /// </summary>
        private void showPicture(string url)
        {
            try
            {
                System.Windows.Controls.Image img = get_image(url);
                WeldalioWindow module_window = new WeldalioWindow(true);
                module_window.Content = new Label() { Content = img };
                // Owning the window by the main window keeps it above that window, and CenterOwner
                // centers it over the owner.
                module_window.Owner = Application.Current.MainWindow;
                module_window.Width = 580;
                module_window.Height = 350;
                module_window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                module_window.EnableEscapeQuit();
                module_window.Focus();
                // The title content is set in the Loaded handler, after the window has been built.
                module_window.Loaded += (object sender1, RoutedEventArgs e1) =>
                {
                    module_window.SetTitleContent("图片查看器");
                };
                // Show opens the window without blocking, so displayImageThumbnail returns while
                // the viewer is still open.
                module_window.Show();
            }
            catch (Exception)
            {
            }
        }

        public override string name
        {
            get
            {
                return "JsObj";
            }
        }

        /// <summary>
        /// Returning false marks this dispatch as synchronous, which matches the blocking
        /// Dispatcher.Invoke calls used by its handlers.
        /// </summary>
        public override bool isAsync
        {
            get
            {
                return false;
            }
        }
    }
}
