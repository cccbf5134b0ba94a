using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Weldalio.UI;
using Weldalio.UI.Controls;

namespace Weldalio.Sdk
{
    /// <summary>
    /// The guest prompt (GuestUserPushBox) shown modally over the main window: the callers' 518 by
    /// 516 box, with the given lines, the given message, or the common greeting.
    /// </summary>
    public static partial class Helpers
    {
        public static bool? ShowGuestUserMessageBox()
        {
            return ShowGuestUserMessageBox(518, 516, null);
        }

        public static bool? ShowGuestUserMessageBox(List<string> messageLines, double width, double height)
        {
            return ShowGuestUserBox(new GuestUserPushBox(messageLines), width, height);
        }

        public static bool? ShowGuestUserMessageBox(double width, double height, GuestUserPushBox.MessageInfo info = null)
        {
            info ??= new GuestUserPushBox.MessageInfo { Message = Theme.Strings["Common.Greeting"] };
            return ShowGuestUserBox(new GuestUserPushBox(info), width, height);
        }

        private static bool? ShowGuestUserBox(GuestUserPushBox box, double width, double height)
        {
            var window = new WeldalioWindow(false, false, false, false)
            {
                Content = box,
                Width = width,
                Height = height,
                ResizeMode = ResizeMode.NoResize,
                ShowInTaskbar = false,
            };
            var owner = Application.Current?.MainWindow;
            if (owner != null && owner.IsVisible)
            {
                window.Owner = owner;
                window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            else
            {
                window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
            return window.ShowDialog();
        }

        /// <summary>
        /// Cuts a message into its pieces in order, each marked whether it is one of the highlighted
        /// words; where two words could start at one place the longer is taken.
        /// </summary>
        public static List<(string text, bool highlighted)> SplitHighlights(string message, IEnumerable<string> highlights)
        {
            var result = new List<(string, bool)>();
            if (string.IsNullOrEmpty(message))
            {
                return result;
            }
            var words = (highlights ?? Enumerable.Empty<string>()).Where(w => !string.IsNullOrEmpty(w)).OrderByDescending(w => w.Length).ToList();
            int plainStart = 0;
            int i = 0;
            while (i < message.Length)
            {
                var word = words.FirstOrDefault(w => string.CompareOrdinal(message, i, w, 0, w.Length) == 0);
                if (word == null)
                {
                    i++;
                    continue;
                }
                if (i > plainStart)
                {
                    result.Add((message.Substring(plainStart, i - plainStart), false));
                }
                result.Add((word, true));
                i += word.Length;
                plainStart = i;
            }
            if (plainStart < message.Length)
            {
                result.Add((message.Substring(plainStart), false));
            }
            return result;
        }
    }
}
