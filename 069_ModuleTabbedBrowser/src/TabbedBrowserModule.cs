/*
 * Hosts a set of web pages as tabs inside a module widget, with one WebControl per TabItem.
 * Assigning urls rebuilds every tab from (TextMapping, address) pairs and, on the first assignment
 * only, hooks the selection and visibility handlers. Reading urls goes the other way and returns
 * each tab's mapping with its current address. Selecting a tab shows its page, hides the other
 * pages and reports the tab header to Bratenor.
 */
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.WebIntegration;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using System.ComponentModel.Composition;

namespace Module.TabbedBrowser
{
    public class TabbedBrowserWidget : Widget, IUrlsSettable, i_active_gettable, i_active_tab
    {
        /// <summary>
        /// The single TabControl that owns every tab; the setter stores the TextMapping in each
        /// TabItem's Tag and the page in its Content.
        /// </summary>
        TabControl browser_tab = new TabControl();
        /// <summary>
        /// Stays false until urls is first assigned, so repeated assignments do not stack duplicate
        /// event handlers.
        /// </summary>
        bool handlers_added;

        public TabbedBrowserWidget(ViewableModule parent_module)
            : base(parent_module)
        { }

        public override WidgetLayout CreateDefaultLayout()
        {
            WidgetLayout layout = new WidgetLayout();

            layout.Content = browser_tab;

            return layout;
        }

        public WebControl active_conrol
        {
            get
            {
                // When nothing is selected but tabs exist, the first tab's page is used; with no
                // tabs, SelectedContent is null and so is the result.
                if(browser_tab.SelectedIndex < 0 && browser_tab.Items.Count > 0)
                    return (((TabItem)browser_tab.Items[0]).Content as WebControl); 
                return browser_tab.SelectedContent as WebControl;
            }
        }

        public ICollection<Tuple<TextMapping, string>> urls
        {
            get
            {
                List<Tuple<TextMapping, string>> urls = new List<Tuple<TextMapping, string>>();

                // Builds a new list on each read and skips any item that is not a TabItem holding
                // a WebControl.
                foreach (object obj in browser_tab.Items)
                {
                    TabItem tab_item = obj as TabItem;
                    WebControl web = tab_item == null ? null : tab_item.Content as WebControl;
                    if (web == null)
                        continue;

                    // The returned pairs carry the TextMapping the tab was built from.
                    urls.Add(new Tuple<TextMapping, string>((TextMapping)tab_item.Tag, web._webbrowser.Url.ToString()));
                }

                return urls;
            }
            set
            {
                // Every assignment discards all existing tabs before adding the new ones.
                browser_tab.Items.Clear();

                foreach (Tuple<TextMapping, string> pair in value)
                {
                    TabItem tabitem = new TabItem();

                    tabitem.set_header_text(pair.Item1.text_key);
                    // The getter casts this Tag back to TextMapping, so tabs must be created here.
                    tabitem.Tag = pair.Item1;
                    
                    WebControl web = new WebControl(ParentModule);

                    tabitem.Content = web;

                    web.navigate(pair.Item2);

                    browser_tab.Items.Add(tabitem);
                }

                // With zero or one tab, the single TabItem is set Hidden.
                if(browser_tab.Items.Count <= 1)
                {
                    foreach (TabItem item in browser_tab.Items)
                        item.Visibility = Visibility.Hidden;
                }

                // The handlers are added on the first assignment of urls only.
                if (!handlers_added)
                {
                    // The flag is set before subscribing, so later assignments skip this block and
                    // each handler runs once per event.
                    handlers_added = true;
                    browser_tab.SelectionChanged += browser_tab_SelectionChanged;

                    // set to bratenor
                    browser_tab.IsVisibleChanged += (sender, e) =>
                    {
                        // Reacts only when the control becomes visible, not when it is hidden.
                        if((bool)e.NewValue)
                        {
                            TabItem the_item = browser_tab.SelectedItem as TabItem;
                            if (the_item == null)
                                return;
                            Bratenor.Current.SetCurrentPath(2, the_item.Header.ToString());
                        }
                    };
                }

            }
        }

        public string active_tabname
        {
            set
            {
                foreach (TabItem item in browser_tab.Items)
                {
                    // Matches only when Header is a string exactly equal to value; the first match
                    // is selected, and with no match the selection is left as it is.
                    if (item.Header as string == value)
                    {
                        item.IsSelected = true;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// The feed and market hooks do nothing here.
        /// </summary>
        public override void StartDataFeed()
        { }

        public override void StopDataFeed()
        { }

        public override void MarketChanged(string market)
        { }

        /// <summary>
        /// Makes only the selected tab's page visible and reports that tab's header.
        /// </summary>
        void browser_tab_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Object item = browser_tab.SelectedItem;
            if (item == null) return;

            foreach (Object obj in browser_tab.Items)
            {
                TabItem tab_item = obj as TabItem;
                // Tabs are compared by reference with the selected item.
                TabItem select_item = item as TabItem;
                if (tab_item == select_item)
                {
                    WebControl wc = tab_item.Content as WebControl;
                    if (wc != null)
                    {
                        wc.Visibility = Visibility.Visible;
                        Bratenor.Current.SetCurrentPath(2, tab_item.Header.ToString());
                        // The same header goes to Bratenor.Current at level 2 and to BratenorData
                        // at level 1.
                        BratenorData.set_cur_path(1, tab_item.Header.ToString(), true);
                    }
                }
                else
                {
                    WebControl wc = tab_item.Content as WebControl;
                    if (wc != null)
                    {
                        wc.Visibility = Visibility.Hidden;
                    }
                }
            }
        }
    }

    /// <summary>
    /// The MEF Export lets a composition container find this class as a ViewableModule.
    /// </summary>
    [Export(typeof(ViewableModule))]
    public class TabbedBrowserModule : ViewableModule
    {
        public TabbedBrowserModule()
        { }

        public override ModuleKey key
        {
            get { return InternalKeys.TabbedWebBrowser; }
        }

        public override Widget CreateWidget()
        {
            // Each call returns a new widget bound to this module.
            return new TabbedBrowserWidget(this);
        }
    }
}
