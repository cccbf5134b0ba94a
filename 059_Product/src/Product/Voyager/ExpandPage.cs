/*
 * Hosts one of several market pages, chosen by setting PageName. Each page is created the first
 * time its name is set and cached in a dictionary, so later switches reuse the same instance.
 * Setting the name swaps the grid's single child to that page.
 */
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using PageNames = Weldalio.Context.Misc.PageNames;

namespace Product.Voyager
{
    public class ExpandPage : WidgetLayout,SetExpandPage
    {
        TabControl tab = new TabControl();
        string _PageName = string.Empty;
        /// <summary>
        /// Cache of created pages keyed by page name; entries are never removed.
        /// </summary>
        Dictionary<string, WidgetLayout> Pages = new Dictionary<string, WidgetLayout>();
        public string PageName
        {
            get { return _PageName; }
            set
            {
                WidgetLayout widgetLayout = null;
                // Only a name not yet cached creates a page; a repeated name goes straight to the
                // display step.
                if (!Pages.TryGetValue(value,out widgetLayout))
                {
                    if (value.Equals(PageNames.NewThreeBoardPage))
                    {
                        widgetLayout = new NewThreeBoardPage();
                    }
                    else if (value.Equals(PageNames.FuturesPage))
                    {
                        widgetLayout = new FuturesPage();
                    }
                    else if (value.Equals(PageNames.ShangHaiGoldPage))
                    {
                        widgetLayout = new ShangHaiGoldPage();
                    }
                    else if (value.Equals(PageNames.BondsPage))
                    {
                        widgetLayout = new BondsPage();
                    }
                    else if (value.Equals(PageNames.ForeignExchangePage))
                    {
                        widgetLayout = new ForeignExchangePage();
                    }

                    Pages.Add(value, widgetLayout);
                }
               
                // Clearing first keeps exactly one page in the grid.
                MainGrid.Children.Clear();
                MainGrid.Children.Add(Pages[value]);
                // The stored name changes only after the page is shown.
                _PageName = value;
            }
        }

        Grid MainGrid = new Grid()
        {
            Background = System.Windows.Media.Brushes.Red
        };
        public ExpandPage()
        {
            this.Content = MainGrid;
        }
        
    }
}
