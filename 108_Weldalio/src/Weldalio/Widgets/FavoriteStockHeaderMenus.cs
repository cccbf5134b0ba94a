/*
 * Builds the right-click menu for a quote table's column header, choosing its items by the column
 * the click targeted. The divider-tool column gets add-stock, number-mark sort, color-mark sort
 * and modify-header items. Every other column gets the favorite schemas, when header switching is
 * enabled, plus modify-header. Each sort item logs a user action and then reloads the table
 * through the menu's function handler, sorted descending by the chosen mark field. Item captions
 * are resource references, so they follow changes to the loaded resource dictionaries.
 */
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.Table;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.Widgets
{
    /// <summary>
    /// 自选股
    /// </summary>
    public class FavoriteStockHeaderMenus : HeaderSwitchMenus, IMenuFactory
    {
        /// <summary>
        /// The flag goes to the base class, and the two base switches are turned on so the
        /// add-stock and restore features are available to this menu.
        /// </summary>
        public FavoriteStockHeaderMenus(bool enableSwitchHeader) : base(enableSwitchHeader)
        {
            IsEnableAddStock = true;
            IsEnableRestore = true;
        }

        public override ContextMenu CreateContextMenu()
        {
            ContextMenu headerMenu = new ContextMenu();
            // If TableFunctionParameter or its column info is null, the null-conditional chain
            // yields null, the comparison is false, and the else branch builds the menu.
            if (TableFunctionParameter?.TargetColumnInfo?.ID == QuoteFields.zero.FieldID)//分割线工具
            {
                AddAddStockMenu(headerMenu);
                AddNumberMarkSortMenu(headerMenu);
                AddColorMarkSortMenu(headerMenu);
                headerMenu.Items.Add(new Separator());
                AddModifyHeaderMenu(headerMenu);
            }
            else
            {
                // With switching disabled, other columns get only the modify-header item.
                if (EnableSwitchHeader)
                    AddFavoriteSchemas(headerMenu);
                AddModifyHeaderMenu(headerMenu);
            }

            return headerMenu;
        }
        
        private void AddNumberMarkSortMenu(ContextMenu headerMenu)
        {
            var item = GetMenuItem("SecurityGrid.NumberLabelOrdering");
            item.Click += OnNumberMarkSort;
            headerMenu.Items.Add(item);
        }

        private void AddColorMarkSortMenu(ContextMenu headerMenu)
        {
            var item = GetMenuItem("SecurityGrid.ColorLabelOrdering");
            item.Click += OnColorMarkSort;
            headerMenu.Items.Add(item);
        }

        private async void OnNumberMarkSort(object sender, RoutedEventArgs e)
        {
            WeldalioBratenor.Current.SendActionNew(28940, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, "自选股", "齿轮设置", "数字标记排序");
            // The returned task is awaited, so errors from the reload are observed and surface
            // through the dispatcher.
            await RefreshByMarkSortAsync(QuoteFields.NumberMarkSort);
        }

        private async void OnColorMarkSort(object sender, RoutedEventArgs e)
        {
            WeldalioBratenor.Current.SendActionNew(28940, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, "自选股", "齿轮设置", "颜色标记排序");
            await RefreshByMarkSortAsync(QuoteFields.ColorMarkSort);
        }

        /// <summary>
        /// Sort field and order must be set on the quote service before the request starts, because
        /// the request is what applies them. ClearDataPool makes the reload start from an empty
        /// pool instead of merging with rows already held. With no handler the click does nothing.
        /// </summary>
        private async Task RefreshByMarkSortAsync(Core.Field sortField)
        {
            var functionHandler = TableFunctionParameter?.MenuFunctionHandler;
            if(functionHandler == null)
                return;
            functionHandler.QuoteService.SortField = sortField;
            functionHandler.QuoteService.SortOrder = SortOrder.Descending;
            await functionHandler.StartRequestAsync(new TableRequestInfos() { RequestSecurities = true, RequestData = true, ClearDataPool = true });
        }
        
        /// <summary>
        /// SetResourceReference binds the caption as a dynamic resource lookup by key, so it
        /// updates when the resource behind that key is replaced.
        /// </summary>
        private MenuItem GetMenuItem(string key)
        {
            MenuItem item = new MenuItem();
            TextBlock tb = new TextBlock();
            tb.SetResourceReference(TextBlock.TextProperty, key);
            item.Header = tb;
            return item;
        }
    }
}
