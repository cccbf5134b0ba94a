/*
 * Builds a context-menu model that loads its layout either from the menu text the caller passes or
 * from the embedded configuration named by GetConfigPath. For the "ShowSecurityGridMark" entry it
 * adds a submenu that hosts a mark control supplied by CommonMenuService. Each time the parent
 * menu opens, the control is refreshed with the currently selected securities. Clicks on the
 * control are forwarded to the service, which decides whether the click goes on to the menu.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Reflection;
using System.Windows.Input;
using Weldalio.UI.Attach;
using Weldalio.DataModel.Business;
using Weldalio.Core;

namespace Weldalio.Table
{
	public class CommonMenus : MenuBussinessBase
	{
		public CommonMenus(string menuContent) : base(typeof(CommonMenus))
		{
			// When the text is null or empty, SetConfigContent is skipped and the base class keeps
			// its own configuration.
			if (string.IsNullOrEmpty(menuContent)) return;
            this.SetConfigContent(menuContent);
		}

		public CommonMenus(Type type) : base(type)
		{
		}
		/// <summary>
		/// Holds the control from the latest AppendSpecialMenu call. The open and click handlers
		/// both use it, so a later menu build replaces what earlier handlers see.
		/// </summary>
		private UserControl _markControl { get; set; }
		public override bool AppendSpecialMenu(string MenuName, MenuItem menuItem)
		{
			if (MenuName == "ShowSecurityGridMark")
			{
				// Without the service, false is returned, so this entry is treated like any
				// unrecognised menu name.
				if (TableInternalInstance.Instance.CommonMenuService == null) return false;
				MenuItem subMenu = new MenuItem
				{
					BorderThickness = new Thickness(0),
					Padding = new Thickness(0)
				};
				_markControl = TableInternalInstance.Instance.CommonMenuService.GetNewMarkControl();
				subMenu.Header = _markControl;
				subMenu.Loaded += SubItemLoaded;
				subMenu.PreviewMouseUp += OnClickSubItemMenu;
				subMenu.SetValue(WeldalioInfoElement.VisibilityProperty, Visibility.Collapsed);
				menuItem.SubmenuOpened += OnSubItemMenuOpened;
				menuItem.Items.Add(subMenu);

				return true;
			}

			return false;
		}

		public static void SubItemLoaded(object sender, RoutedEventArgs e)
		{
			// Uses reflection to call MenuItem's non-public GetTemplateChild for the template part
			// "templateGrid". Clearing its columns leaves a single column for the hosted control.
			// If the part is not found, the cast gives null and nothing is cleared.
			var grid = typeof(MenuItem).GetMethod("GetTemplateChild", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(sender, new object[] { "templateGrid" }) as System.Windows.Controls.Grid;
			grid?.ColumnDefinitions.Clear();
		}

		public void OnSubItemMenuOpened(object sender, RoutedEventArgs e)
		{
			if (_markControl != null)
			{
				TableInternalInstance.Instance.CommonMenuService.OnMarkMenuShow(_markControl, this.TableFunctionParameter.SelectedSecurities.ToList());
			}
		}

		public void OnClickSubItemMenu(object sender, MouseButtonEventArgs e)
		{
			if (e.MouseDevice.Target != null)
			{
				var el = e.MouseDevice.Target as FrameworkElement;
				if (TableInternalInstance.Instance.CommonMenuService.OnMarkMenuClick(_markControl, this.TableFunctionParameter.SelectedSecurities.ToList(), el, this.TableFunctionParameter.MenuFunctionHandler)) return;
			}

			e.Handled = true;
		}

        public override string GetConfigPath()
        {
            return "Weldalio.Table.Bussiness.Common.CommonMenuConfig.xml";
        }
    }
}
