/*
 * Supplies the right-click menu of a security table by adjusting, one by one, the items that the
 * base class builds from the embedded configuration named by GetConfigPath. AppendSpecialMenu
 * turns the ShowSecurityGridMark entry into a submenu hosting a CheckSettingControl.
 * AppendMenuOperation fills the block submenu and shows either the add or the delete favourite
 * entry, depending on the current selection. Both read the selection from TableFunctionParameter,
 * so that property must be set before the menu is built.
 */
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Sdk;
using Weldalio.Table;
using Weldalio.UI.Attach;
using PrefabComponent.Business;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Controls;

namespace Weldalio.Widgets.WeldalioTable
{
    /// <summary>
    /// 表格右击菜单功能类
    /// </summary>
    public class CommonMenus : MenuBussinessBase
    {
        /// <summary>
        /// Shared by all instances; each build of the ShowSecurityGridMark submenu replaces it, so
        /// it holds the most recently built control.
        /// </summary>
        static CheckSettingControl _checkSettingControl;
        public CommonMenus() : base(typeof(CommonMenus))
        {

        }

        /// <summary>
        /// Lets a derived class pass its own type to the base.
        /// </summary>
        public CommonMenus(Type type) : base(type)
        {

        }

        /// <summary>
		/// 联动自身功能区附加的菜单项
		/// </summary>
		public override void AppendMenuOperation(string MenuName, MenuItem menuItem)
        {
            // The names compared here are the Name attributes of the configuration entries, which
            // the base also stores in the item's Tag.
            if (MenuName == "AddToMyBlocks")
            {
                // Passes the method rather than a list, so the selection is read whenever the
                // callee invokes it.
                InitStockBlockItems(menuItem, GetSelectedSecurities);
            }
            else if (MenuName == "AddToMyFavourite")
            {
                // Add is shown when at least one selected security is not yet a favourite; delete
                // only when all are. With no selection, Any is false, so add is hidden and delete
                // is shown.
                var show = IsHasNewSecurity();
                menuItem.Visibility = show ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
            }
            else if (MenuName == "DeleteMyFavourite")
            {
                var show = IsHasNewSecurity();
                menuItem.Visibility = !show ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
            }
        }
        /// <summary>
        /// 填充股票列表操作菜单项
        /// </summary>
        public void InitStockBlockItems(MenuItem menuItem, Func<List<Security>> func)
        {
            TableStaticFunction.InitStockBlockItems(menuItem, func);
        }
        private bool IsHasNewSecurity()
        {
            return this.TableFunctionParameter.SelectedSecurities.Any(security => !SelfStock.Contains(security));
        }

		/// <summary>
		/// 其他类型的菜单创建
		/// </summary>
		public override bool AppendSpecialMenu(string MenuName, MenuItem menuItem)
        {
            if (MenuName == "ShowSecurityGridMark")
            {
                var subMenuItem = new MenuItem { BorderThickness = new System.Windows.Thickness(0), Padding = new System.Windows.Thickness(0) };
				// The control gets the selection through a callback rather than a copied list.
				_checkSettingControl = new CheckSettingControl(CheckSettingFuncType.MarkStockMark)
                {
                    GetSecuritiesHandler = GetSelectedSecurities,

                    OnClickStickyNoteItem = WeldalioMarkHelper.HandleClickStickyNoteItem,
                };
                subMenuItem.Header = _checkSettingControl;
                // The template grid is only reachable once the item's template is applied, hence
                // the Loaded handler.
                subMenuItem.Loaded += SubItemLoaded;
                subMenuItem.SetValue(WeldalioInfoElement.VisibilityProperty, System.Windows.Visibility.Collapsed);
                menuItem.Items.Add(subMenuItem);
                // Returning true tells the base not to attach the generic click dispatch to this
                // item.
                return true;
            }
            return false;
        }

        public static void SubItemLoaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // GetTemplateChild is protected, so it is called through reflection to fetch the
            // template part named templateGrid; if it is missing or not a Grid the result is null
            // and nothing is cleared.
            var grid = typeof(MenuItem).GetMethod("GetTemplateChild", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(sender, new object[] { "templateGrid" }) as Grid;
            // With its column definitions cleared, every child of the grid falls into a single
            // column.
            grid?.ColumnDefinitions.Clear();
        }
        /// <summary>
		/// 获取选中股票
		/// </summary>
		public List<Security> GetSelectedSecurities()
        {
            // Returns a new list, so later changes to the selection do not alter it.
            return TableFunctionParameter.SelectedSecurities.ToList();
        }
        public override string GetConfigPath()
        {
            // Differs from the base's default resource, so this menu has its own item list.
            return "Weldalio.Widgets.WeldalioTable.Bussiness.Common.CommonMenuConfig.xml";
        }
    }
}
