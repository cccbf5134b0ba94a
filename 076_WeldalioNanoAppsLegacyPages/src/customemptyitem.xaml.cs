/*
 * A saveable docking manager for an empty item in a custom page, whose Save writes its serialized
 * layout. On its first Loaded it replaces the content of every anchorable in the root panel with
 * empty content from a shared creating center.
 */
using System.Windows;

using Weldalio.LayoutManager;

namespace Weldalio.NanoApps.LegacyPages
{
    /// <summary>
    /// 自定义页签中的空白项
    /// </summary>
    public partial class CustomEmptyItem : SaveableDockingManager
    {
        #region 构造函数
        public CustomEmptyItem(string dockingName)
            : base(dockingName)
        {
            InitializeComponent();
        }
        #endregion

        public void Save()
        {
            SaveSerializedData();
        }

        #region 事件处理
        /// <summary>
        /// Unsubscribes itself first, so contents are replaced on the first load only and not again
        /// when the control is reloaded.
        /// </summary>
        void DockingManager_Loaded(object sender, RoutedEventArgs e)
        {
            (sender as DockingManager).Loaded -= DockingManager_Loaded;

            System.Collections.Generic.IEnumerable<LayoutManager.Layout.LayoutAnchorable> anchorables = (sender as DockingManager).GetLayoutContentFromRootPanel<LayoutManager.Layout.LayoutAnchorable>();

            // One creating center instance is shared, and it builds the empty content for each
            // anchorable.
            var emptyLayoutContentFactory = LayoutManager.LayoutCenterFactory.Instance.GetSingletonCenter<LayoutManager.ICreatingCenter>();
            foreach (var anchorable in anchorables)
            {
                anchorable.Content = emptyLayoutContentFactory.CreateEmptyContent(anchorable);
            }

            return;
        }

        #endregion
    }
}
