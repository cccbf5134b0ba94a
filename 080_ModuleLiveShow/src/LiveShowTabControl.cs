using System.Windows.Controls;

namespace Module.LiveShow
{
    /// <summary>
    /// The live-show widget's tab strip (followed and hot anchors): a tab control whose items are
    /// LiveShowTabItems.
    /// </summary>
    public class LiveShowTabControl : TabControl
    {
        protected override System.Windows.DependencyObject GetContainerForItemOverride()
        {
            return new LiveShowTabItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is LiveShowTabItem;
        }
    }

    /// <summary>
    /// A live-show tab, on the theme's live-show tab background ("LiveShowTabItem.Static.Background",
    /// the key the products' widget containers also take).
    /// </summary>
    public class LiveShowTabItem : TabItem
    {
        public const string StaticBackgroundKey = "LiveShowTabItem.Static.Background";

        public LiveShowTabItem()
        {
            SetResourceReference(BackgroundProperty, StaticBackgroundKey);
        }
    }
}
