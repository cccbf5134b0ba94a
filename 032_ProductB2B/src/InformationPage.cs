/*
 * Turns the tab list that each subclass supplies through AllTabItems into a tabbed web browser
 * widget. Each item becomes one tab, in array order, with its text, name and address.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Sdk;
using Weldalio.Core;
using Weldalio.Core.DataModel;
using Weldalio.Core.Protocols;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Widgets;
using Weldalio.NanoApps.LegacyPages;

namespace Product.B2B
{
    public abstract class InformationPage : Weldalio.NanoApps.LegacyPages.InformationPage
    {
        #region methods

        protected override Widget GetTabbedBrowserWidget()
        {
            Widget tabbedBrowser = ModuleHost.CreateWidget(WidgetKeys.TabbedWebBrowser);
            tabbedBrowser.CastGroup = WidgetGroups.InLayout;

            List<Tuple<TextMapping, string>> pages = new List<Tuple<TextMapping, string>>();
            // An empty array gives the browser an empty url list.
            foreach (var item in AllTabItems)
            {
                // TextMapping takes text before name, which is the reverse of the item
                // constructor's order, so the two arguments must stay in this order.
                var t = new Tuple<TextMapping, string>(new TextMapping(item.text, item.name), item.url);
                pages.Add(t);
            }
            (tabbedBrowser as IUrlsSettable).urls = pages;
            return tabbedBrowser;
        }
        #endregion

        protected abstract InfomationPageTabItemData[] AllTabItems { get; }

        /// <summary>
        /// A plain holder whose public fields are set once by its constructor.
        /// </summary>
        public class InfomationPageTabItemData
        {
            public string name;
            public string text;
            public string url;

            public InfomationPageTabItemData(string name, string text, string url)
            {
                this.name = name;
                this.text = text;
                this.url = url;
            }
        }
    }
}
