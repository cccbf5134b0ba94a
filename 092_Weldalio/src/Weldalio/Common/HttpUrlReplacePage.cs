/*
 * Lets the user enter a replacement address for each entry in WeldalioHttpReplaceUrl.ReplaceUrls,
 * then saves the entries that have one into HttpManager.HttpReplaceConfig. RefreshControl builds
 * one UrlControl per key. It puts the control in the modified group when a config with that key is
 * already saved, and in the unmodified group otherwise. _urlControls holds those same controls for
 * the save, clear and search handlers. Save and clear both write the config file and then call
 * RefreshControl, so the grouping matches what was just saved.
 */
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using Jalsavan.Sdk;

namespace Weldalio.Common
{
    public class HttpUrlReplacePage : DockPanel
    {
        /// <summary>
        /// Both wrap panels are created once and stay in the layout; a refresh only swaps their
        /// children, so the scroll viewer built in CreatStackPanel keeps showing them.
        /// </summary>
        private WrapPanel _warpPanelUpdated = new WrapPanel();
       private WrapPanel _warpPanelNoUpdate = new WrapPanel();
        /// <summary>
        /// Every UrlControl currently shown, in the order of ReplaceUrls.Keys; the handlers read
        /// and filter through this list rather than through the panels' children.
        /// </summary>
        private List<UrlControl> _urlControls = new List<UrlControl>();

        public HttpUrlReplacePage()
        {
            this.SetBackgroundKey(BrushKeys.F1);
            CreatStackPanel();
        }

        /// <summary>
        /// Throws away all controls, including text typed but not saved, and builds new ones whose
        /// test addresses come from the saved config.
        /// </summary>
        private void RefreshControl()
        {
            _urlControls?.Clear();
            _warpPanelNoUpdate?.Children.Clear();
            _warpPanelUpdated?.Children.Clear();
            foreach (var key in WeldalioHttpReplaceUrl.ReplaceUrls.Keys)
            {
                var config = new ReplaceConfig() { MatchKeyString = key};
                var urlControl = new UrlControl(key)
                {
                    Margin = new Thickness(6, 10, 0, 0)
                }; 

                // A key counts as modified only when the saved list holds a config for it; a null
                // list puts every key in the unmodified group.
                if(HttpManager.HttpReplaceConfig?.Find(o=>o.MatchKeyString==key)==null)
                {
                    _warpPanelNoUpdate.Children.Add(urlControl);
                }
                else
                {
                    _warpPanelUpdated.Children.Add(urlControl);
                }
                 
                _urlControls.Add(urlControl);
            }
        }

        private void CreatStackPanel()
        {
            // With LastChildFill on, the scroll viewer, added after the top toolbar, takes all
            // remaining space whatever its dock value.
            this.LastChildFill = true;

            // Fills the panels before they are placed in the layout; this works because they are
            // fields created at construction.
            RefreshControl();

            var Btnsave = new Button()
            {
                Content = "保存",
                Width = 80,
                HorizontalAlignment = HorizontalAlignment.Left,
            };
            var BtnClear = new Button()
            {
                Content = "清空",
                Width = 80,
                HorizontalAlignment = HorizontalAlignment.Left,
                Margin = new Thickness(10, 0, 0, 0),
            };
            var tbSerach = new TextBox()
            {
                Width = 200,
                Margin = new Thickness(10, 0, 0, 0),
            };
            tbSerach.TextChanged += TbSerach_TextChanged;
            var panelOperator = new StackPanel() { Orientation = Orientation.Horizontal, Margin = new Thickness(10, 10, 0, 10) };
            panelOperator.Children.Add(Btnsave);
            panelOperator.Children.Add(BtnClear);
            panelOperator.Children.Add(tbSerach); 
                          
            this.Children.Add(panelOperator);
            SetDock(panelOperator, Dock.Top);
               

            var viewer = new ScrollViewer();
             
            var panelUrl = new StackPanel()
            {
                Margin = new Thickness(0, 10, 0, 10),
                VerticalAlignment = VerticalAlignment.Top
            };

            var tvUpdated = new TextBlock() { Text = "已经修改", FontSize = 16 };
            tvUpdated.SetForegroundKey(BrushKeys.Blue8);
            panelUrl.Children.Add(tvUpdated);

           

            panelUrl.Children.Add(_warpPanelUpdated);

            var tvNoUpdate = new TextBlock() { Text = "未修改", Margin = new Thickness(0, 10, 0, 10), FontSize = 16 };
            tvNoUpdate.SetForegroundKey(BrushKeys.Blue8);
            panelUrl.Children.Add(tvNoUpdate);

            panelUrl.Children.Add(_warpPanelNoUpdate);
            
            viewer.Content = panelUrl;

            this.Children.Add(viewer);
            SetDock(viewer, Dock.Bottom);

            Btnsave.Click += BtnSave_Click;
            BtnClear.Click += BtnClear_Click;
           
        }

        /// <summary>
        /// Empties every test box, replaces the saved list with an empty one and writes it out, so
        /// after the refresh every key sits in the unmodified group.
        /// </summary>
        private void BtnClear_Click(object sender, RoutedEventArgs e)
        {
            _urlControls?.ForEach(o => o.Clear());
            HttpManager.HttpReplaceConfig = new List<ReplaceConfig>();
            HttpManager.SaveDefalutConfigFile();
            this.RefreshControl();
        }

        /// <summary>
        /// Filters the shown controls by the search text; text of only spaces counts as empty and
        /// shows everything, while other text is matched as typed, untrimmed.
        /// </summary>
        private void TbSerach_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox tb = sender as TextBox;
            if (string.IsNullOrEmpty(tb.Text.Trim()))
            {
                _urlControls?.ForEach(o => o.Visibility = Visibility.Visible);
            }
            else
            {
                _urlControls?.ForEach(o =>
                {
                    // A control stays visible when the text appears in its key's description or in
                    // its real address, compared case-sensitively. Reading RepeatConfig here also
                    // copies the control's typed text into its config.
                    if (o.RepeatConfig.MatchKeyString.GetDescription().Contains(tb.Text)
                    || (WeldalioHttpReplaceUrl.ReplaceUrls.ContainsKey(o.RepeatConfig.MatchKeyString) && WeldalioHttpReplaceUrl.ReplaceUrls[o.RepeatConfig.MatchKeyString].Contains(tb.Text)))
                    {
                        o.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        o.Visibility = Visibility.Collapsed;
                    }
                });
            }
        }

        /// <summary>
        /// Collects the configs whose test address is non-empty. Reading RepeatConfig first copies
        /// each text box into its config, so a box holding only spaces becomes null and that key is
        /// left out. For example, with three keys and one filled box, the saved list holds that one
        /// config.
        /// </summary>
        private void BtnSave_Click(object sender, RoutedEventArgs e)
        {
            List<ReplaceConfig> repeatConfigs = new List<ReplaceConfig>();
            _urlControls?.ForEach(o=> 
            {
                if(!string.IsNullOrEmpty(o.RepeatConfig.NewUrlString))
                {
                    repeatConfigs.Add(o.RepeatConfig);
                }
            });
            // The list replaces the whole saved configuration, so a key whose box was emptied
            // drops out of it on save.
            HttpManager.HttpReplaceConfig = repeatConfigs;
            HttpManager.SaveDefalutConfigFile();
            this.RefreshControl();
        }
    }
}
