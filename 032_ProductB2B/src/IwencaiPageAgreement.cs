/*
 * Tracks whether the current account has accepted a user agreement, keeping the answer in a small
 * per-account XML file. When no acceptance is stored, it asks through a modal browser dialog.
 * CheckUserAgree drives the flow: it consults GetNodeAgreement, shows a tip window if the
 * agreement page file is gone, and otherwise opens the window built by ShowCheckWindowDialog.
 * Pressing accept there writes the ZongHe node through SaveZongHeAgreement, so later checks read
 * True from the file and skip the dialog. All file access goes through LocalFilePath.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Xml;
using Weldalio;
using Weldalio.Sdk;
using Weldalio.Sdk.WebIntegration;
using Weldalio.UI.Controls;

namespace Product.B2B
{
    class IwencaiPageAgreement
    {
        public static string LocalFilePath
        {
            get
            {
                // Each read builds the path from the current token's account and creates the cache
                // folder if needed, so the file location follows whichever account is logged in.
                var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Cache\\" + NewProtocol.CurrentToken.Info.Account);
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                return path + "\\xieyi.bin";
            }
        }

        /// <summary>
        /// Path of the agreement page; when it is null or empty, CheckUserAgree treats the
        /// agreement as accepted.
        /// </summary>
        public static string ZongHeUserAgreeUrl { get; set; }

        public static bool CheckUserAgree
        {
            get
            {
                // A stored acceptance short-circuits everything, so the dialog appears once per
                // account until the XML file is deleted or its Result no longer reads True.
                if (string.IsNullOrEmpty(ZongHeUserAgreeUrl) || GetNodeAgreement("ZongHe"))
                {
                    return true;
                }
                // The value is checked as a local file path here, and the same string is later
                // handed to the browser as its Url.
                if (!File.Exists(ZongHeUserAgreeUrl))
                {
                    ShowTipsWindow("协议文件丢失！");
                    return false;
                }
                // ShowDialog returns null if the window closes without either button setting
                // DialogResult, and GetValueOrDefault turns that into false, so only an explicit
                // accept yields true.
                var result = ShowCheckWindowDialog(ZongHeUserAgreeUrl).ShowDialog();
                return result.GetValueOrDefault();
            }
        }

        private static void ShowTipsWindow(string message)
        {
            var messageBoxControl = new Weldalio.Sdk.Controls.MessageBoxControl(message, Weldalio.Sdk.Controls.message_box_button_type.colse);
            var messageBoxWindow = new WeldalioWindow
            {
                Content = messageBoxControl,
                Width = 310,
                Height = 170,
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
            };
            messageBoxWindow.Focus();
            // The Loaded handler sets the title text and hides the maximize and minimize buttons;
            // ShowDialog then blocks until the user closes the window.
            messageBoxWindow.Loaded += TipWindow_Loaded;
            messageBoxWindow.ShowDialog();
        }
        private static void TipWindow_Loaded(object sender, RoutedEventArgs e)
        {
            (sender as WeldalioWindow).SetTitleContent("提示信息");
            var window = sender as WeldalioWindow;
            window.CaptionBar.Title.Margin = new Thickness(5, 0, 0, 0);
            window.MaximizeButton.Visibility = Visibility.Collapsed;
            window.MinimizeButton.Visibility = Visibility.Collapsed;
        }

        public static bool GetNodeAgreement(string nodeName)
        {
            XmlDocument xml = new XmlDocument();
            // With XmlResolver set to null, loading does not resolve external entities or DTDs.
            xml.XmlResolver = null;
            try
            {
                if (!File.Exists(LocalFilePath))
                {
                    return false;
                }

                xml.Load(LocalFilePath);

                // Expected layout: /Weldalio/{nodeName}/Result holding the text True.
                var responseNode = xml.SelectSingleNode("/Weldalio/" + nodeName + "/Result");
                if (responseNode != null)
                {
                    // true.ToString() is "True", the text SaveZongHeAgreement writes for an
                    // accepted result, so a stored "False" or any other text counts as not
                    // accepted.
                    if (responseNode.InnerText == true.ToString())
                    {
                        return true;
                    }
                }
            }
            catch
            {
            }
            // A missing file, unreadable XML or any other exception all fall through to false, the
            // same answer as an explicit rejection.
            return false;
        }

        public static void SaveZongHeAgreement(string nodeName, bool result)
        {
            XmlDocument xml = new XmlDocument();
            xml.XmlResolver = null;
            try
            {
                // An existing file is loaded first so that other nodes under the root are kept;
                // otherwise the document starts empty.
                if (File.Exists(LocalFilePath))
                {
                    xml.Load(LocalFilePath);
                }

                // GetSingleXmlNode finds or creates each level, so the path /Weldalio/{nodeName}
                // with its Result and Time children is built on the first save and reused
                // afterwards.
                var root = GetSingleXmlNode(xml, xml, "Weldalio");
                var nodenode = GetSingleXmlNode(xml, root, nodeName);

                var resultNode = GetSingleXmlNode(xml, nodenode, "Result");
                // bool.ToString gives "True" or "False", which is the text GetNodeAgreement
                // compares against.
                resultNode.InnerText = result.ToString();

                var timeNode = GetSingleXmlNode(xml, nodenode, "Time");
                timeNode.InnerText = DateTime.Now.ToString();
                root.AppendChild(nodenode);
                xml.Save(LocalFilePath);
            }
            catch
            {
                // Any failure deletes the whole file, which turns every stored node back to not
                // accepted on the next read.
                if (File.Exists(LocalFilePath))
                {
                    File.Delete(LocalFilePath);
                }
            }
        }

        /// <summary>
        /// Looks up nodeName relative to parent with XPath and, when nothing matches, creates an
        /// element of that name and appends it; the document argument is needed because elements
        /// are created through it.
        /// </summary>
        private static XmlNode GetSingleXmlNode(XmlDocument xml, XmlNode parent, string nodeName)
        {
            XmlNode node = parent.SelectSingleNode(nodeName);
            if (node == null)
            {
                node = xml.CreateElement(nodeName);
                parent.AppendChild(node);
            }
            return node;
        }

        /// <summary>
        /// Builds the window but does not show it; the caller shows it, and the DialogResult
        /// assignments in the button handlers need it to be shown with ShowDialog.
        /// </summary>
        public static WeldalioWindow ShowCheckWindowDialog(string url)
        {
            WeldalioWindow web_window = new WeldalioWindow();
            web_window.EnableEscapeQuit();

            var cefWinform = new CefWinformBrowser(DispatchType.HttpResourceRequestHandler)
            {
                EnableHttps = false,
                Url = url,
                Background = System.Windows.Media.Brushes.White,
            };

            DockPanel dockPanel = new DockPanel();
            // top
            Grid borderContainer = new Grid()
            {
                Height = 630,
            };
            borderContainer.Children.Add(cefWinform);

            StackPanel buttonPanel = new StackPanel()
            {
                Orientation = Orientation.Horizontal,
                HorizontalAlignment = HorizontalAlignment.Center,
            };

            var acceptBtn = new WeldalioPrimaryButton
            {
                Content = "同意",
                Margin = new Thickness(5, 2, 5, 2),
                VerticalAlignment = VerticalAlignment.Center,
            };
            var rejectBtn = new WeldalioPrimaryButton
            {
                Content = "拒绝",
                Margin = new Thickness(5, 2, 5, 2),
                VerticalAlignment = VerticalAlignment.Center,
            };

            // Accepting saves the choice before closing so that GetNodeAgreement sees it on the
            // next check; rejecting stores nothing, so the question comes back next time.
            acceptBtn.Click += (sender, e) =>
            {
                SaveZongHeAgreement("ZongHe", true);

                web_window.DialogResult = true;
                web_window?.Close();
            };
            rejectBtn.Click += (sender, e) =>
            {
                web_window.DialogResult = false;
                web_window?.Close();
            };
            buttonPanel.Children.Add(acceptBtn);
            buttonPanel.Children.Add(rejectBtn);

            dockPanel.AddChild(borderContainer, Dock.Top);
            dockPanel.AddChild(buttonPanel, Dock.Bottom);

            web_window.Content = dockPanel;
            web_window.Width = 950;
            web_window.Height = 700;
            web_window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            web_window.Owner = System.Windows.Application.Current.MainWindow;
            // Title updates are queued onto the application dispatcher before they touch the
            // window, and they are skipped once web_window has been cleared on close or while the
            // window is not loaded.
            cefWinform.webBrowser.TitleChanged += (sender1, e1) =>
            {
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    try
                    {
                        if (web_window == null)
                        {
                            return;
                        }
                        var headerValue = e1.Title;
                        if (!string.IsNullOrEmpty(headerValue) && web_window.IsLoaded)
                        {
                            headerValue = headerValue.get_limited_title();
                            web_window.SetTitleContent(headerValue);
                            web_window.Title = headerValue;
                        }
                    }
                    catch (Exception)
                    {
                    }
                }));
            };
            // On close the browser is disposed and both captured references are cleared, which is
            // what the null check in the title callback relies on.
            web_window.Closed += (sender3, e3) =>
            {
                cefWinform?.CefDisposed();
                cefWinform = null;
                web_window = null;
            };

            return web_window;
        }
    }
}
