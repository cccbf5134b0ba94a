/*
 * Adds a centred, wrapped line of small text to the base about box. The line is built from three
 * localized runs, and the middle one is a blue hyperlink that opens in the default browser. The
 * constructor builds the text, inserts it into the base panel and enlarges the window. Link clicks
 * go through Link_RequestNavigate, which logs a failure instead of letting it escape. MakeRunByKey
 * gives each run its text, colour and font size.
 */
using Weldalio.Core.Protocols;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Navigation;

namespace Product.B2B.LorroZa
{
    public class AboutBoxSpecial : B2BAboutBox
    {
        public AboutBoxSpecial(string resouceKey) : base(resouceKey)
        {
            this.WindowWidth = 400;
            TextBlock textBlock = new TextBlock()
            {
                TextWrapping = TextWrapping.Wrap,
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Center,
                TextAlignment = TextAlignment.Center,
                Padding = new Thickness(10, 0, 10, 0),
            };

            string url = "https://www.broker.example/NoticeInformationInfo.shtml?ItemId=11390";
            TextBlock textBlock1 = new TextBlock();
            // The hyperlink sits in its own inner TextBlock. Adding the runs to the outer block in
            // the order r1, link, r3 sets the reading order of the sentence.
            Hyperlink hyperlink = new Hyperlink(MakeRunByKey("Product.AboutBox.LorroZaTips2", "Brush.Blue6"))
            {
                NavigateUri = new Uri(url)
            };
            hyperlink.RequestNavigate += Link_RequestNavigate;
            textBlock1.Inlines.Add(hyperlink);
            Run r1 = MakeRunByKey("Product.AboutBox.LorroZaTips1", "Brush.C2");
            Run r3 = MakeRunByKey("Product.AboutBox.LorroZaTips3", "Brush.C2");
            textBlock.Inlines.Add(r1);
            textBlock.Inlines.Add(textBlock1);
            textBlock.Inlines.Add(r3);


            DockPanel.SetDock(textBlock, Dock.Top);
            // Inserting at index 4 needs MainPanel to already hold at least four children from the
            // base constructor. A larger index than the child count makes Insert throw
            // ArgumentOutOfRangeException.
            MainPanel.Children.Insert(4, textBlock);
            this.WindowHeight = 270;
        }
        private void Link_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            try
            {
                // UseShellExecute = true hands the URL to the shell, so it opens in the default
                // browser instead of being started as a program path.
                Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri) { UseShellExecute = true });
                // Handled is set only when the browser starts. After an exception the event stays
                // unhandled.
                e.Handled = true;
            }
            catch (Exception ex)
            {
                // The log entry keeps both the failing URL and the exception text.
                Logger.Error($"浏览器打开失败, 链接{e.Uri.AbsoluteUri}, 异常{ex}", true);
            }
        }
        /// <summary>
        /// Text and foreground are set through resource keys rather than literal values, and every
        /// run gets the smallest theme font.
        /// </summary>
        private Run MakeRunByKey(string Text_key, string foregroundKey)
        {
            Run r = new Run();
            r.SetTextKey(Text_key);
            r.FontSize = Fonts.Smallest;
            r.SetForegroundKey(foregroundKey);
            return r;
        }
    }
}
