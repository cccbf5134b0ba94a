using System;
using System.Collections.Generic;
using System.Windows;
using Weldalio.LayoutManager.Layout;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI.Controls;
using Weldalio.Widgets;
using PageNames = Weldalio.Context.Misc.PageNames;

namespace Weldalio.NanoApps.LegacyPages
{
    /// <summary>
    /// The favourites page's view, which the main widget's <c>new FavouritePage { Name = ... }</c> and the
    /// code-behind's handlers name: the page is the claw-entry tab strip of its page name,
    /// whose tabs make their content when first chosen (the favourites, same-column, limit-up and auction
    /// docking pages from their default layouts, the block strategy page, a claw entry's container).
    /// </summary>
    public partial class FavouritePage
    {
        public FavouritePage()
        {
            _moduleGroupsManager = new List<FrameworkElement>();
            ClawPageName = PageNames.FavouritesPage;
            MainTab = new SetableDragControl(ClawPageName);
            Loaded += FavouritePage_Loaded;
            IsVisibleChanged += FavouritePage_IsVisibleChanged;
            ConsoleCommands.active_sub_page_tabitem.command_binding.Executed += OnSubPagePathExecuted;
            list_head_scheme_manager.instance.SchemeChanged += OnSchemeContentChanged;
            InitUI();
        }

        /// <summary>
        /// A claw entry's tab shows its widget container; the four tabs with a default layout open their
        /// docking page (kept for <see cref="GetDockingManager"/>), the limit-up review tab the favourites instance's
        /// limit-up analysis page, the strategy tab the block strategy page,
        /// and any other tab a docking page under its own name, empty until the user lays it out.
        /// </summary>
        private FrameworkElement CreateTabItemContent(string quoteName, SaveableDragTabItem dragTabItem)
        {
            if (!string.IsNullOrEmpty(ClawEntryPrefix) && quoteName.StartsWith(ClawEntryPrefix))
            {
                dragTabItem.ResetEnable = false;
                dragTabItem.IsLumiItem = true;
                var container = LumiWidgetContainerManager.GetInstance().GetContainer(quoteName.Substring(ClawEntryPrefix.Length));
                container.Tag = quoteName;
                return container;
            }
            if (quoteName == DragTabMap.LimitUpReviewItem)
            {
                return FavoriteManager.Current.CreatelimitUpAnalyseGridCtrl;
            }
            if (quoteName == DragTabMap.StrageItem)
            {
                _BlockStrageControl = new BlockStragePage();
                return _BlockStrageControl;
            }
            Func<LayoutPanel> defaultLayout = quoteName switch
            {
                DragTabMap.Favorite => CreateDefaultFavoriteDockingManager,
                DragTabMap.BlockSameColItem => CreateDefaultSameColDockingManager,
                DragTabMap.LimitUpAnalyseItem => CreateDefaultLimitUpDockingManager,
                DragTabMap.AuctionInitiative => CreateDefaultAuctionInitiativeDockingManager,
                _ => () => new LayoutPanel(),
            };
            var dockingManager = CreateCustomDockingPage(quoteName, defaultLayout);
            dockingManager.Loaded += DockingManager_Loaded;
            dockingManagers.Add(dockingManager);
            return dockingManager;
        }
    }
}
