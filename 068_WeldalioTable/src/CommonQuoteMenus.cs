/*
 * Supplies the shared quote-table context menu. It loads a fixed menu configuration, and for the
 * entry named ShowSecurityGridMark it inserts a submenu holding a mark control obtained from the
 * common menu service. The mark control is kept in a field. The submenu-opened handler uses it to
 * refresh the control with the currently selected securities, and the mouse-up handler uses it to
 * pass clicks back to the service along with the table's menu function handler. AppendSpecialMenu
 * has to run before either handler fires, since both depend on that field.
 */
using Weldalio.Table.Core;
using Weldalio.UI;
using Weldalio.UI.Attach;
using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using Weldalio.Core;
using System.Windows;

namespace Weldalio.Table
{
    /// <summary>
    /// 常用菜单资源。
    /// </summary>
    public class CommonQuoteMenus : MenuBussinessBase
    {
        /// <summary>
        /// 构造函数。
        /// </summary>
        public CommonQuoteMenus(string menuContent) : base(typeof(CommonQuoteMenus))
        {
            // Null or empty content skips SetConfigContent, so the base class configuration is
            // left as it is.
            if (!string.IsNullOrEmpty(menuContent))
            {
                this.SetConfigContent(menuContent);
            }
        }

        /// <summary>
        /// 构造函数。
        /// </summary>
        public CommonQuoteMenus(Type type) : base(type)
        {
        }

        /// <summary>
        /// markcontrol。
        /// </summary>
        private UserControl _markControl { get; set; }

        /// <summary>
        /// 添加特殊菜单。
        /// </summary>
        /// <param name="MenuName">菜单名称。</param>
        /// <param name="menuItem">菜单。</param>
        /// <returns>是否添加成功。</returns>
        public override bool AppendSpecialMenu(string MenuName, MenuItem menuItem)
        {
            // Only the ShowSecurityGridMark entry is handled, and only while a common menu service
            // exists; every other name returns false and the item is left untouched.
            if (MenuName == "ShowSecurityGridMark" && TableServiceProvider.Instance.CommonMenuService != null)
            {
                MenuItem innerMenuItem = new MenuItem { BorderThickness = new Thickness(0), Padding = new Thickness(0) };//添加快捷栏按钮需要的控件
                _markControl = TableServiceProvider.Instance.CommonMenuService.GetNewMarkControl();  //添加快捷栏集合
                _markControl.Tag = this.TableFunctionParameter.ViewPanel;
                innerMenuItem.Header = _markControl;
                innerMenuItem.Loaded += new RoutedEventHandler(SubItemLoaded);
                innerMenuItem.PreviewMouseUp += OnClickSubItemMenu;
    
                innerMenuItem.SetValue(WeldalioInfoElement.VisibilityProperty, Visibility.Collapsed);
                // The refresh is hooked to the parent item's SubmenuOpened, so the mark control is
                // updated with the current selection each time the submenu opens, not once when
                // the menu is built.
                menuItem.SubmenuOpened += OnSubItemMenuOpened;
                menuItem.Items.Add(innerMenuItem);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Calls the protected MenuItem.GetTemplateChild through reflection to find the template
        /// part named templateGrid and clears its column definitions, so the header control is no
        /// longer split into the template's columns. If the template has no such Grid, nothing
        /// changes.
        /// </summary>
        public static void SubItemLoaded(object sender, RoutedEventArgs e)
        {
            Grid myGrid = typeof(MenuItem).GetMethod("GetTemplateChild", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(sender, new object[] { "templateGrid" }) as Grid;
            if (myGrid != null)
            {
                myGrid.ColumnDefinitions.Clear();
            }
        }
        /// <summary>
        /// 菜单打开事件。
        /// </summary>
        /// <param name="sender">目标。</param>
        /// <param name="e">参数。</param>
        public void OnSubItemMenuOpened(object sender, RoutedEventArgs e)
        {
            // _markControl stays null until AppendSpecialMenu has built the mark entry, so opening
            // the submenu before then refreshes nothing.
            if (_markControl != null)
            {
                var renquest = TableServiceProvider.Instance.CommonMenuService;
                renquest.OnMarkMenuShow(_markControl, this.TableFunctionParameter.SelectedSecurities.ToList());
            }
        }
        /// <summary>
        /// 子菜单点击。
        /// </summary>
        /// <param name="sender">目标。</param>
        /// <param name="e">参数。</param>
        public void OnClickSubItemMenu(object sender, MouseButtonEventArgs e)
        {
            // The element under the mouse is handed to the service. When the service reports the
            // click as handled, the event keeps routing. In every other case, including no target
            // at all, the event is marked handled so the mouse-up stops here.
            if (e.MouseDevice.Target != null)
            {
                var innerSender = e.MouseDevice.Target as FrameworkElement;
                if (TableServiceProvider.Instance.CommonMenuService.OnMarkMenuClick(_markControl, this.TableFunctionParameter.SelectedSecurities.ToList(), innerSender, this.TableFunctionParameter.MenuFunctionHandler))
                {
                    return;
                }
            }
            e.Handled = true;
        }
        /// <summary>
        /// 获取配置表路径。
        /// </summary>
        /// <returns>配置表路径。</returns>
        public override string GetConfigPath()
        {
            // BlockSameMenus overrides this to choose a different layout per block.
            return "Weldalio.Table.Modules.Quotation.Internal.UI.Configurations.ContextMenu.CommonMenuConfig.xml";
        }
    }
}
