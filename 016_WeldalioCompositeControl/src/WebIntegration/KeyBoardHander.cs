using System;
using System.Collections.Generic;
using CefSharp;
using CefSharp.Wpf;
using CefSharp.Wpf.Internals;
using CefSharp.Wpf.Rendering;
using Weldalio.UI.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Weldalio.Util;
using Weldalio.Core;

namespace Weldalio.CompositeControl.WebIntegration
{
    public class KeyBoardHander : IKeyboardHandler
    {
        private FrameworkElement _webBrowser;

        private CefSharp.Wpf.HwndHost.ChromiumWebBrowser _webBrowserHwnd;

        private bool isHwnd;
        /// <summary>
        /// One constructor per browser type. isHwnd records which field is set, and the other field
        /// stays null.
        /// </summary>
        public KeyBoardHander(ChromiumWebBrowser webBrowser)
        {
            _webBrowser = webBrowser;
            isHwnd = false;
        }

        /// <summary>041's CefWinformBrowser: the host of its WinForms browser stands for the browser.</summary>
        public KeyBoardHander(System.Windows.Forms.Integration.WindowsFormsHost host)
        {
            _webBrowser = host;
            isHwnd = false;
        }

        public KeyBoardHander(CefSharp.Wpf.HwndHost.ChromiumWebBrowser webBrowser)
        {
            _webBrowserHwnd = webBrowser;
            isHwnd = true;
        }

        public bool OnKeyEvent(IWebBrowser chromiumWebBrowser, IBrowser browser, KeyType type, int windowsKeyCode, int nativeKeyCode, CefEventFlags modifiers, bool isSystemKey)
        {
            return false;
        }

        /// <summary>
        /// ORs the listed flags together and compares the result with the input as a whole. For
        /// example, ControlDown|ShiftDown does not equal ControlDown. With no flags passed, the
        /// result is 0, so it matches only an input with no modifiers.
        /// </summary>
        public bool IsEqual(CefEventFlags input_modifiers, params CefEventFlags[] modifiers)
        {
            CefEventFlags result = 0;

            foreach (CefEventFlags modifier in modifiers)
            {
                result |= modifier;
            }
            return result == input_modifiers;
        }

        /// <summary>
        /// Runs before the page sees the key. Returning true marks the key as handled by the host.
        /// </summary>
        public bool OnPreKeyEvent(IWebBrowser chromiumWebBrowser,
                                     IBrowser browser,
                                     KeyType type,
                                     int windowsKeyCode,
                                     int nativeKeyCode,
                                     CefEventFlags modifiers,
                                     bool isSystemKey,
                                     ref bool isKeyboardShortcut)
        {

            // A hidden browser never forwards keys. The check uses whichever browser type this
            // handler was built with.
            if ((!isHwnd && (_webBrowser == null || !_webBrowser.IsVisible))
                || (isHwnd && (_webBrowserHwnd == null || !_webBrowserHwnd.IsVisible)))
            {
                return false;
            }

            // Char events always stay with the page. Only key down and key up events go on to the
            // main window.
            if (type == KeyType.Char)
            {
                return false;
            }

            System.Windows.Forms.PreProcessControlState state = System.Windows.Forms.PreProcessControlState.MessageNotNeeded;
            // BeginInvoke only queues this work on the UI thread and returns at once. The lambda
            // runs later, so the state checks after it see whatever value state holds when
            // BeginInvoke returns.
            Application.Current.Dispatcher.BeginInvoke((Action)(() =>
            {
                Key key = KeyInterop.KeyFromVirtualKey(windowsKeyCode);

                PresentationSource sourceObject = PresentationSource.FromVisual(Application.Current.MainWindow);
                if (sourceObject == null)
                {
                    return;
                }

                // Only letters, top-row digits, numpad digits, Back, Escape, Enter, Delete and F5
                // go to the host. Every other key is left to the page.
                if (!((key >= Key.A && key <= Key.Z)
                    || (key >= Key.D0 && key <= Key.D9)
                    || (key >= Key.NumPad0 && key <= Key.NumPad9)
                    || key == Key.Back || key == Key.Escape || key == Key.Enter || key == Key.Delete || key == Key.F5))
                {
                    return;
                }

                // This is an exact match, so Ctrl alone stops forwarding but Ctrl+Shift does not.
                if (IsEqual(modifiers, CefEventFlags.ControlDown))
                {
                    return;
                }

                WeldalioWindow win;
                if (isHwnd)
                {
                    win = WeldalioWindow.GetParentWindow(_webBrowserHwnd);
                }
                else
                {
                    win = WeldalioWindow.GetParentWindow(_webBrowser);
                }


                switch (key)
                {
                    case Key.Escape:
                        {
                            if (win == null)
                                return;
                            // Escape closes a secondary window that hosts the page. In the main
                            // window it is replayed as a PreviewKeyDown so the host's own Escape
                            // handling runs.
                            if (win != Application.Current.MainWindow)
                            {
                                win.Close();
                                win = null;
                            }

                            else
                            {
                                Application.Current.MainWindow.Focus();
                                KeyEventArgs e = new(Keyboard.PrimaryDevice,
                                                                  sourceObject,
                                                                  0,
                                                                  key);

                                e.RoutedEvent = Keyboard.PreviewKeyDownEvent;
                                Application.Current.MainWindow.RaiseEvent(e);
                            }
                        }
                        break;
                    case Key.F5:
                        {
                            // Passing true reloads while ignoring the cache.
                            browser.Reload(true);
                        }
                        break;
                    default:
                        {
                            // When the web page owns the active control, the key stays with the
                            // page and is not replayed.
                            if (CefBrowserHelper.IsWebActiveControl(browser))
                            {
                                return;
                            }

                            Application.Current.MainWindow.Focus();
                            KeyEventArgs e = new(Keyboard.PrimaryDevice,
                                                              sourceObject,
                                                              0,
                                                              key);

                            e.RoutedEvent = Keyboard.PreviewKeyDownEvent;
                            Application.Current.MainWindow.RaiseEvent(e);

                            // The replay may move focus. Text is appended only when a TextBox ends
                            // up focused.
                            if (Keyboard.FocusedElement == null || !(Keyboard.FocusedElement is TextBox))
                            {
                                return;
                            }

                            TextBox txtbox = (TextBox)Keyboard.FocusedElement;
                            if (txtbox != null)
                            {
                                // Casts the virtual key code straight to a character. For letters
                                // and top-row digits the code equals the ASCII value, for example
                                // 0x41 gives 'A' and 0x35 gives '5'.
                                string literal_key = new string((char)windowsKeyCode, 1);
                                if (!string.IsNullOrEmpty(literal_key))
                                {
                                    txtbox.Text += literal_key;
                                    // Moves the caret to the end so later keys append after the
                                    // new text.
                                    txtbox.CaretIndex = txtbox.Text.Length;
                                }
                            }
                        }
                        break;
                }

                state = System.Windows.Forms.PreProcessControlState.MessageProcessed;
            }));

            if (state == System.Windows.Forms.PreProcessControlState.MessageNeeded)
            {
                isKeyboardShortcut = true;
            }
            else if (state == System.Windows.Forms.PreProcessControlState.MessageProcessed)
            {
                return true;
            }
            return false;
        }
    }
}
