/*
 * Hosts a tab control in which every tab shares one browser instance, so choosing a tab only
 * points that browser at the URL stored in the tab's Tag. Assigning urls rebuilds the tabs and
 * hooks selection handling. Loading, becoming visible and changing tabs record the selected tab's
 * header with a server-time entry stamp. Leaving a tab or hiding the widget reports one recorded
 * entry with its elapsed seconds through SendActionInPage and then drops it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.WebIntegration;
using Weldalio.UI.Controls;
using static Weldalio.Sdk.NewProtocol;

namespace Weldalio.Widgets
{
    /// <summary>
    /// 集成cefsharp的tab控件
    /// </summary>
    public class TabbedBrowserWidget : Widget,IUrlsSettable, i_active_gettable, i_active_tab
    {
        public TabbedBrowserWidget(ViewableModule parent_module) : base(parent_module)
        {
            // _browserTab is already built by its field initializer before this body runs, so the
            // layout can wrap it here.
            Child = CreateDefaultLayout();

            // Hiding reports the time spent on the current tab, and showing starts timing again.
            IsVisibleChanged += HandleVisibleChangedEvent;
            Loaded += HandleLoadedEvent;
        }

        private void HandleLoadedEvent(object sender, RoutedEventArgs e)
        {
            if (IsLoaded)
            {
                UpdateTimeDic();
            }
        }

        private void HandleVisibleChangedEvent(object sender, DependencyPropertyChangedEventArgs e)
        {
            if(!IsVisible)
            {
                AddActionInPage();
                return;
            }
            UpdateTimeDic();
            WeldalioBratenor.Current.SendActionInPage(24853, BratenorInputDevice.Others, BratenorUserInput.Unknown,
                BratenorBurying.None, "个股.资讯_入口");
        }

        public UserControl CreateDefaultLayout()
        {
            var layout = new UserControl { Content = _browserTab };
            layout.SetDefaultFontConfig();
            return layout;
        }

        /// <summary>
        /// 激活的窗口
        /// </summary>
        public CefWinformBrowser active_conrol { get; private set; }
        /// <summary>
        /// Keyed by tab header text, with the entry time from DataCenter.ServerTimeV2 as the value;
        /// stamping the same header again overwrites its earlier time.
        /// </summary>
        private readonly Dictionary<string, DateTime> _tabAndEnterTimeMap = new Dictionary<string, DateTime>();

        public ICollection<Tuple<TextMapping, string>> urls {
            get
            {
                return _urls;
            }
            set
            {
                _urls = value;
                _browserTab.Items.Clear();
                foreach (var url in value)
                {
                    TabItem item = new TabItem();
                    item.set_header_text(url.Item1.text_key);

                    // Only the first URL creates the browser, and every later tab gets that same
                    // instance. Because the field stays non-null, assigning urls again also reuses
                    // it.
                    if (active_conrol == null)
                    {
                        active_conrol = new CefWinformBrowser(
                            new DispatchType[] { DispatchType.Default_security, DispatchType.Out_indicator })
                        {
                            Background = Brushes.White
                        };
                    }

                    item.Content = active_conrol;
                    item.Tag = url.Item2;
                    _browserTab.AddItem(item);
                }
                // Removing the handler before adding it keeps a single subscription when urls is
                // assigned more than once.
                _browserTab.SelectionChanged -= SelectionChangedEvent;
                _browserTab.SelectionChanged += SelectionChangedEvent;
            }
        }

        private ICollection<Tuple<TextMapping, string>> _urls = new List<Tuple<TextMapping, string>>();
        private readonly WeldalioTabControl _browserTab = new WeldalioTabControl();

        private void AddActionInPage()
        {
            if (_tabAndEnterTimeMap.Count > 0)
            {

                // FirstOrDefault follows the dictionary's enumeration order rather than insertion
                // time. The Count check ensures the key is not null. For example, an entry stamped
                // 12.5 seconds before now is sent as "12.50".
                var first = (_tabAndEnterTimeMap).FirstOrDefault();
                var text = first.Key;
                var timeSpan = (DataCenter.ServerTimeV2 - first.Value).TotalSeconds;

                WeldalioBratenor.Current.SendActionInPage(24853, BratenorInputDevice.Others, BratenorUserInput.Unknown,
                    BratenorBurying.None, "个股.资讯_" + text+"时长："+ timeSpan.ToString("F2")+"秒");
                // Dropping the reported entry keeps the same stay from being sent twice.
                _tabAndEnterTimeMap.Remove(text);
            }
        }

        private void UpdateTimeDic()
        {
            var item = _browserTab.SelectedItem as TabItem;
            if(item!=null)
            {
                _tabAndEnterTimeMap[item.Header.ToString()] = DataCenter.ServerTimeV2;
            }
        }

        private void SelectionChangedEvent(object sender, SelectionChangedEventArgs e)
        {
            // Events that only deselect a tab carry no added item and are ignored.
            if (e.AddedItems.Count == 0) return;
            var item = e.AddedItems[0] as TabItem;
            if (item == null) return;
            var url = item.Tag == null ? null : item.Tag.ToString();
            // Tabs without a URL leave the browser and timing untouched. Otherwise the previous
            // tab is reported before the new one is stamped.
            if (!string.IsNullOrEmpty(url) && active_conrol != null)
            {
                active_conrol.Url = url;
                AddActionInPage();
                UpdateTimeDic();
            }
        }

        public string active_tabname
        {
            set
            {
                foreach (TabItem item in _browserTab.Items)
                {
                    // Only a string header can match. The first tab whose header matches is
                    // selected, which raises SelectionChangedEvent.
                    if (item.Header as string == value)
                    {
                        item.IsSelected = true;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Always reports true; assignments are ignored.
        /// </summary>
        public override bool isLogicSealMember {
            get { return true; }
            set { }
        }

        /// <summary>
        /// Nothing here runs on a data feed, so start, stop and market changes have no effect.
        /// </summary>
        public override void StartDataFeed()
        {
            
        }

        public override void StopDataFeed()
        {

        }

        public override void MarketChanged(string market)
        {

        }
    }
}
