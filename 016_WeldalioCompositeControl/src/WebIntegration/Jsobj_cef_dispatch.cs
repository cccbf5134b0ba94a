/*
 * Acts as a browser bridge object named "JsObj" that takes dictionaries sent from the page and
 * turns them into WPF actions on the application dispatcher. displayImageThumbnail picks one URL
 * from a list by index and passes it to showPicture. showPicture uses get_image to download the
 * picture, convert it to a WPF Image and show it in a popup window. jumpToPage reads "pageIndex"
 * and either opens the quotation page for a security built from a market and code, or opens the
 * search page with a keyword. Page jumps are dropped while the main window is minimized.
 */
using Weldalio.Core;
using Weldalio.Core.Data;
using Weldalio.Interface;
using Weldalio.Sdk;
using Weldalio.UI.Controls;
using Weldalio.UI.Theming;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Jalsavan.Sdk;
using SysWindow = System.Windows.Window;
using Color = System.Windows.Media.Color;
using Pen = System.Drawing.Pen;
using Size = System.Windows.Size;
using Stream = System.IO.Stream;
using Image = System.Windows.Controls.Image;
using PageNames = Weldalio.Context.Misc.PageNames;

namespace Weldalio.CompositeControl.WebIntegration
{
    public class Jsobj_cef_dispatch : base_cef_dispatch
    {
        public Jsobj_cef_dispatch(CefWPFBrowser webbrowser) : base(webbrowser) { }

        public override string name => "JsObj";

        public override bool isAsync => false;

        public void displayImageThumbnail(Dictionary<string, object> dic)
        {
            try
            {
                if (dic.ContainsKey("currentIndex"))
                {
                    // Both "currentIndex" and "detailImages" must be present, otherwise the call
                    // does nothing; a non-numeric index throws here.
                    int currentIndex = Convert.ToInt32(dic["currentIndex"]);
                    if (dic.ContainsKey("detailImages"))
                    {
                        List<object> imglst = dic["detailImages"] as List<object>;
                        // An index outside the list throws and reaches the catch below.
                        string imgURL = imglst[currentIndex].ToString();
                        // Invoke blocks until the popup has been created on the UI thread, since
                        // the window must be built there.
                        Application.Current.Dispatcher.Invoke(() => { showPicture(imgURL); });
                    }
                }
            }
            catch (Exception err)
            {
                // Any failure goes back to the page-side caller.
                throw err;
            }
        }

        public void jumpToPage(Dictionary<string, object> dic)
        {
            try
            {
                // An empty dictionary returns at once without touching the UI.
                if (dic.Count == 0) return;
                if (dic.ContainsKey("pageIndex"))
                {
                    string pagename = dic["pageIndex"].ToString();
                    if (pagename.Equals("gegu"))
                    {
                        string code = (dic["params"] as Dictionary<string, object>)["code"].ToString();
                        string old_id = (dic["params"] as Dictionary<string, object>)["marketId"].ToString();
                        // Finds the market whose OldID equals the numeric marketId and takes its
                        // key; First throws when no market matches, so an unknown id ends in the
                        // catch.
                        string _market = DataModelConstants.MarketDictionary.First(kv => kv.Value.OldID == Convert.ToInt32(old_id)).Key.ToString();

                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            // Checked inside the dispatcher call, so the state is read on the UI
                            // thread at the moment of the jump.
                            if (Application.Current.MainWindow.WindowState == WindowState.Minimized) return;
                            KeyboardElfResultCastArgs result = new KeyboardElfResultCastArgs
                            {
                                NewSecurity = Security.FromString(_market + code)
                            };
                            // The quotation page is opened first, then the new security is cast to
                            // the primary window.
                            LayoutWindowManager.GetProductWidget(null).GotoPage(PageNames.QuotationPage);
                            ConsoleCommands.keyboard_elf_result_cast.ExecuteCommand(result, LayoutWindowManager.PrimaryWindow);
                        });
                    }

                    // A separate if rather than else-if; only one of the two names can match a
                    // given pageIndex.
                    if (pagename.Equals("xuangu"))
                    {
                        string keyword = (dic["params"] as Dictionary<string, object>)["keyword"].ToString();

                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            if (Application.Current.MainWindow.WindowState == WindowState.Minimized) return;
                            LayoutWindowManager.GetProductWidget(null).GotoPage(PageNames.IwencaiPage);
                            //存在可能 已经加载了 i问财页面
                            ConsoleCommands.active_sub_page_tabitem.ExecuteCommand(new sub_page_path_args("i问财", "", PageNames.IwencaiPage), LayoutWindowManager.PrimaryWindow);
                            // The keyword is encoded and appended to the query string.
                            ConsoleCommands.Iwencai_url_change_cast.ExecuteCommand("http://www.Iwencai.com/stockpick/search?typed=0&preParams=&ts=1&f=1&qs=client_new_sousuo&selfsectsn=&querytype=&searchfilter=&tid=stockpick&w=" + Uri.EscapeDataString(keyword), Application.Current.MainWindow);
                        });
                    }
                }
            }
            catch (Exception err)
            {
                throw err;
            }
        }

        public static System.Windows.Controls.Image get_image(string url)
        {
            Image image = new Image();
            try
            {
                if (!url.Contains("http")) url = "http:" + url;
                // Anything that is not an absolute http or https URI yields null without a
                // request.
                if (!Uri.TryCreate(url, UriKind.Absolute, out Uri uri)
                    || (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps))
                {
                    return null;
                }
                var webRequest = System.Net.WebRequest.Create(uri);
                using (var response = webRequest.GetResponse())
                using (Stream stream = response.GetResponseStream())
                using (System.Drawing.Image gdiImage = System.Drawing.Image.FromStream(stream))
                using (System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(gdiImage))
                {
                    // GetHbitmap creates a GDI handle that the garbage collector does not free, so
                    // the finally block releases it even if conversion fails.
                    IntPtr ip = bitmap.GetHbitmap();
                    try
                    {
                        // Copies the GDI bitmap into a WPF BitmapSource so the Image holds its own
                        // pixels once the handle is deleted.
                        ImageSource imageSource = Imaging.CreateBitmapSourceFromHBitmap(ip, System.IntPtr.Zero, System.Windows.Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                        image.Source = imageSource;
                        image.Stretch = Stretch.Uniform;
                    }
                    finally
                    {
                        WinApi.DeleteObject(ip);
                    }
                }
            }
            catch (Exception err)
            {
                // Network, decoding or conversion errors all give null instead of an exception.
                return null;
            }
            return image;
        }
        private void showPicture(string url)
        {
            try
            {
                // A null image still opens the window, with an empty label as content.
                Image image = get_image(url);
                //窗口弹出逻辑
                WeldalioWindow module_window = new WeldalioWindow(true, false)
                {
                    Content = new Label { Content = image },
                    Owner = Application.Current.MainWindow,
                    Width = 580,
                    Height = 350,
                    WindowStartupLocation = WindowStartupLocation.CenterScreen
                };
                // Lets the Escape key close the popup.
                module_window.EnableEscapeQuit();
                module_window.Focus();
                // The title is set from the Loaded handler, once the window has loaded.
                module_window.Loaded += (s, e) =>
                {
                    module_window.SetTitleContent("图片查看器");
                };
                // Show is non-modal, so the dispatcher call returns while the popup stays open.
                module_window.Show();
            }
            catch (Exception err)
            {

            }
        }
    }

}
