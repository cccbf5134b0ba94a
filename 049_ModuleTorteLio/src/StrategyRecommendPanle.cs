/*
 * Shows a bold title followed by one button per recommended query. Clicking a button first raises
 * AddQueryChanged with that query, if anyone subscribed. It then sends a user-action report
 * through WeldalioBratenor with the query and the title name.
 */
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.UI.Controls;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace Module.TorteLio
{
    class StrategyRecommendPanle:UserControl
    {
        public NotifyAdd AddQueryChanged;
        private string title_name = string.Empty;
        public WrapPanel main_content_panel = new WrapPanel { Orientation = Orientation.Horizontal, Height = 33 };
        public DockPanel main_panel = new DockPanel();
        public StrategyRecommendPanle(string title_name)
        {
            this.title_name = title_name;
            // The title is the first child, so buttons added by AddRecommend follow it in the same
            // wrap panel.
            TextLabel title = new Weldalio.Sdk.Controls.TextLabel() { Text = title_name + ":", HorizontalAlignment = HorizontalAlignment.Center, Padding = new Thickness(12, 6, 12, 6) };
            title.FontWeight = FontWeights.Bold;
            main_content_panel.Children.Add(title);
            main_panel.AddChild(main_content_panel, Dock.Left);
            this.Content = main_panel;
            this.HorizontalAlignment = HorizontalAlignment.Left;
        }

        public void AddRecommend(string query) 
        {
            Button button = new Button();
            button.Content = query;
            button.Padding = new Thickness(4, 2, 4, 3);
            button.HorizontalAlignment = HorizontalAlignment.Center;
            button.SetBackgroundKey("Brush.Control");
            button.SetResourceReference(BorderThicknessProperty, new Thickness(0));
            button.Margin = new Thickness(5, 4, 5, 4);
            // The lambda captures query, so each button reports its own text rather than the last
            // one added.
            button.Click += (sender, e) =>
            {
                if (AddQueryChanged != null)
                {
                    // Subscribers run before the report is sent.
                    AddQueryChanged(query);
                }
                WeldalioBratenor.Current.SendActionAnywhereKeyvalue(Weldalio.Context.Misc.PageNames.FavouritesPage, BratenorInputDevice.IID_Mouse,
                    BratenorUserInput.IID_User, BratenorBurying.IID_None, new Dictionary<string, string>()
                    {
                        { "指标名称",query }
                    },
                        title_name + "指标", "指标名称" ,"策略板块");
            };
            main_content_panel.Children.Add(button);
        }

        /// <summary>
        /// Signature of AddQueryChanged handlers; they receive the clicked query text.
        /// </summary>
        public delegate void NotifyAdd(string query);
    }
}
