using System.Collections.Generic;
using System.Linq;
using Weldalio.Sdk.ModuleModel;

namespace Product.B2B
{
    /// <summary>
    /// A page of the B2B shell whose tabs are widgets made by key: each key is a module's widget
    /// key, shown under its language-key header, made once its tab is first shown and known by its
    /// key (the tab's Tag). The page
    /// opens on its default tab, else on its first.
    /// </summary>
    public abstract class TabbedPage : Widget
    {
        /// <summary>
        /// The tab strip of the page.
        /// </summary>
        public WidgetContainer Tabs { get; } = new WidgetContainer() { isStop = true };

        /// <summary>
        /// Adds a tab for each key, in order, and selects the default one.
        /// </summary>
        protected void MakeTabs(string name, IEnumerable<string> keys, string default_key)
        {
            Name = name;
            foreach (var key in keys)
                Tabs.AddWidget_Animation(key, key, key, key);
            SelectTab(default_key);
            Child = Tabs;
        }

        /// <summary>
        /// Selects the tab of this key; an unknown or empty key selects the first tab.
        /// </summary>
        public void SelectTab(string key)
        {
            var items = Tabs.Items.OfType<TabItemAnimation>().ToList();
            Tabs.SelectedItem = items.FirstOrDefault(item => Equals(item.Tag, key)) ?? items.FirstOrDefault();
        }
    }
}
