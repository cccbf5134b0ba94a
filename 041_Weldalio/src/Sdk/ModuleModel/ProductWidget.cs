using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Weldalio.Sdk.Controls;

namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// The shell widget of a product: it holds the pages in LayoutTab, shows one page at a time
    /// and keeps the pages shown in order in PageStack, so the user can go back.
    /// </summary>
    public abstract partial class ProductWidget : Widget
    {
        protected ProductWidget(ViewableModule parent_module)
            : base(parent_module)
        {
        }

        /// <summary>
        /// Holds every page made so far; the selected one is shown.
        /// </summary>
        public readonly NoHeaderTabControl LayoutTab = new NoHeaderTabControl();

        /// <summary>
        /// The pages in the order they were last shown, the current one last.
        /// </summary>
        public List<FrameworkElement> PageStack { get; } = new List<FrameworkElement>();

        public event PageChangedEventHandler PageChanged;

        /// <summary>
        /// The page with this name, made on first use.
        /// </summary>
        public abstract FrameworkElement FindWidgetLayoutByName(string name);

        /// <summary>
        /// The page with this name among those made so far, or null.
        /// </summary>
        public FrameworkElement FindLayout(string name)
        {
            return LayoutTab.Items.OfType<FrameworkElement>().FirstOrDefault(page => page.Name == name);
        }

        /// <summary>
        /// Forgets a page, so the next visit makes it again.
        /// </summary>
        public virtual void RemovePage(string name)
        {
            var page = FindLayout(name);
            if (page != null)
                PageStack.Remove(page);
        }

        /// <summary>
        /// Takes a page out of LayoutTab.
        /// </summary>
        public void RemoveLayout(string name)
        {
            var page = FindLayout(name);
            if (page == null)
                return;
            LayoutTab.Items.Remove(page);
            PageStack.Remove(page);
        }

        /// <summary>
        /// Whether the page with this name is the one shown.
        /// </summary>
        public bool IsPageShow(string name)
        {
            return (LayoutTab.SelectedItem as FrameworkElement)?.Name == name;
        }

        /// <summary>
        /// Shows the page with this name and makes it the current page.
        /// </summary>
        public FrameworkElement GotoPage(string page_name)
        {
            var page = FindWidgetLayoutByName(page_name);
            if (page == null)
                return null;
            if (LayoutTab.SelectedItem is FrameworkElement left && left != page)
                PageSecurityMap[left] = Helpers._Security;
            if (!LayoutTab.Items.Contains(page))
                LayoutTab.Items.Add(page);
            LayoutTab.SelectedItem = page;
            PageStack.Remove(page);
            PageStack.Add(page);
            ModuleHost.CurrentPageName = page_name;
            RaisePageChanged(this, new PageChangedEventArgs { PageName = page_name });
            return page;
        }

        /// <summary>
        /// Goes back to the page shown before the current one.
        /// </summary>
        public virtual void CallReturnBack()
        {
            if (PageStack.Count < 2)
                return;
            PageStack.RemoveAt(PageStack.Count - 1);
            var page = PageStack[PageStack.Count - 1];
            LayoutTab.SelectedItem = page;
            ModuleHost.CurrentPageName = page.Name;
            RaisePageChanged(this, new PageChangedEventArgs { PageName = page.Name });
        }

        public void RaisePageChanged(object sender, PageChangedEventArgs e)
        {
            PageChanged?.Invoke(sender, e);
        }
    }
}
