/*
 * Lets any page that implements IClawBasePage host external windows as tabs in its MainTab.
 * OnLumiDebugWindowEvent turns each event for the page into one of four actions: select an
 * existing tab, drop a container when the handle is zero, reuse a tab after embedding, or build a
 * new container tab and save the tab layout. Tab keys are ClawEntryPrefix plus the artifact id,
 * and OnRemoveItem strips that prefix to find the id again. Init sets the prefix, so it has to run
 * before events arrive. The tabs and the LumiWidgetContainerManager singleton are the state these
 * methods share.
 */
using System;
using System.Windows.Controls;
using Weldalio.Context;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI.Controls;
using Weldalio.Util;
using Weldalio.Widgets;
using WeldalioBratenor = Weldalio.Sdk.WeldalioBratenor;
using PageNames = Weldalio.Context.Misc.PageNames;

namespace Weldalio.NanoApps.LegacyPages
{
    /// <summary>
    /// Contract a page implements so the extension methods can read and write its claw tab state.
    /// </summary>
    public interface IClawBasePage
    {
        string ClawPageName { get; set; }
        SetableDragControl MainTab { get; set; }
        /// <summary>
        /// Prepended to an artifact id to form a tab's QuoteName; Init fills it from IClawEntry.
        /// </summary>
        string ClawEntryPrefix { get; set; }
    }

    public static class ClawBasePageExtensions
    {
        public static void OnLumiDebugWindowEvent(this IClawBasePage page, LumiDebugWindowEvent e)
        {
            var (ClawPageName, MainTab, ClawEntryPrefix) = (page.ClawPageName, page.MainTab, page.ClawEntryPrefix);
            // Events addressed to other pages are ignored.
            if (e.PageName != ClawPageName)
                return;

            // A missing id falls back to the window handle as a decimal string, so a handle of
            // 0x1234 gives the id "4660".
            var artifactId = !string.IsNullOrEmpty(e.ArtifactId) ? e.ArtifactId : e.Handle.ToString();
            // The same key is built again for the new tab's QuoteName below, and lookups match on
            // it.
            var entry = ClawEntryPrefix + artifactId;

            //激活
            if (e.IsSelected)
            {
                // While the tab control is hidden, the wanted key is also stored in LastSelect.
                if (!MainTab.IsVisible)
                    MainTab.LastSelect = entry;
                page.SelectDragItemByLumi(entry);
                return;
            }

            //取消激活
            if (e.Handle == IntPtr.Zero)
            {
                // A zero handle means the window went away: only its container is dropped, and the
                // tab stays.
                Singleton<LumiWidgetContainerManager>.GetInstance().RemoveContainer(artifactId);
                return;
            }

            var needCreate = false;
            //嵌入新窗口
            if (Singleton<LumiWidgetContainerManager>.GetInstance().TryEmbedded(artifactId, e.Handle))
            {
                // After a successful embed, the selected tab is kept if it already is this entry
                // or another match is found; otherwise needCreate forces a new tab.
                var dragItem = MainTab.SelectedItem as SaveableDragTabItem;
                if (dragItem is not null)
                {
                    if (string.Equals(entry, dragItem.QuoteName) || page.SelectDragItemByLumi(entry))
                        return;
                    needCreate = true;
                }
            }

            // needCreate skips this lookup, which has already failed above.
            if (!needCreate && page.SelectDragItemByLumi(entry))
            {
                return;
            }

            var container = Singleton<LumiWidgetContainerManager>.GetInstance().CreateContainer(artifactId);
            var newItem = new SaveableDragTabItem
            {
                Header = e.Title ?? "Lumi",
                QuoteName = ClawEntryPrefix + artifactId,
                FullName = e.Title ?? "Lumi",
                Content = container,
                MinWidth = MainTab.NewItemsMinWidth,
                MaxWidth = MainTab.NewItemsMaxWidth,
                DeleteEnabled = true,
                ResetEnable = false,
                IsLumiItem = true,
                IsLumiPreview = e.IsPreview
            };
            newItem.DataModel.IsPreview = e.IsPreview;
            TabDragBehavior.SetIsDraggable(newItem, true);
            MainTab.AddItems(newItem);

            // The handle is embedded only after the tab is added and before it is selected.
            container.Embed(e.Handle);
            MainTab.SelectedItem = newItem;
            if (ClawPageName == PageNames.OptionPage)
            {
                // On the option page the "CustomPanel" border is visible only while more than one
                // tab exists.
                if (MainTab.Template.FindName("CustomPanel", MainTab) is Border
                    {
                    } border)
                    border.Visibility = MainTab.Items.Count > 1
                        ? System.Windows.Visibility.Visible
                        : System.Windows.Visibility.Collapsed;
            }

            // Saving is queued at Background priority, so it runs after the dispatcher's pending
            // higher-priority work.
            MainTab.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(() => MainTab.SaveSerializedData()));
        }

        public static void Init(this IClawBasePage clawBasePage)
        {
            clawBasePage.ClawEntryPrefix = WeldalioContextHelper.WeldalioContext.GetInterface<IClawEntry>().ClawEntryPrefix;
        }

        /// <summary>
        /// Linear scan where the first tab whose QuoteName equals the key wins. With no match, the
        /// result comes from MainTab.TryLoadLumiContainer.
        /// </summary>
        public static bool SelectDragItemByLumi(this IClawBasePage clawBasePage, string key)
        {
            foreach (var item in clawBasePage.MainTab.Items)
                if (item is SaveableDragTabItem dragItem)
                    if (string.Equals(key, dragItem.QuoteName))
                    {
                        clawBasePage.MainTab.SelectedItem = dragItem;
                        dragItem.IsSelected = true;
                        return true;
                    }

            return clawBasePage.MainTab.TryLoadLumiContainer(key);
        }

        public static void OnRemoveItem(this IClawBasePage clawBasePage, object sender, DragTabItemEventArgs e)
        {
            // Only tabs whose QuoteName carries the claw prefix are handled. The artifact id is
            // the rest of the key, used for both the preview removal and the container removal.
            if (e.DragTabItem is SaveableDragTabItem dragItem
                && dragItem.QuoteName.StartsWith(clawBasePage.ClawEntryPrefix))
            {
                WeldalioContextHelper.WeldalioContext.GetInterface<IClawEntry>().RemovePreviewClaw(dragItem.QuoteName.Substring(clawBasePage.ClawEntryPrefix.Length));
                Singleton<LumiWidgetContainerManager>.GetInstance().RemoveContainer(dragItem.QuoteName.Substring(clawBasePage.ClawEntryPrefix.Length));
                // Reports the deletion with the tab's FullName.
                WeldalioBratenor.Current.SendActionNew(29806, WeldalioBratenor.NoneKey,
                    WeldalioBratenor.LeftButtonDown, "删除", dragItem.FullName);
            }
        }

        public static void IniBratenorInfo(this IClawBasePage clawBasePage)
        {
            // Fills the selected tab's Tag only once, from BratenorData.PathNodes, and leaves null
            // when the key is absent.
            if (clawBasePage.MainTab.SelectedItem is SaveableDragTabItem tabItem)
                if (tabItem.Tag == null)
                    tabItem.Tag = BratenorData.PathNodes.TryGetValue(tabItem.QuoteName, out var temp) ? temp : null;
        }
    }
}
