/*
 * Builds a general table model whose starting sort field, sort order and menu configuration text
 * all come from the caller. Menus are built by CommonMenus from that text, and header switch menus
 * are added only when the header menu is enabled. SetZeroIndexText is a separate public method,
 * not an override, so the caller has to invoke it to get the order panel label.
 */
using Weldalio.Core;
using Weldalio.Widgets.WeldalioTable;
using Weldalio.UI;
using Weldalio.UI.Attach;
using Weldalio.UI.Controls;
using Weldalio.DataModel.Business;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Widgets.WeldalioTable.InternalModule;

namespace Weldalio.Table
{
    public class CommonTableBusiness : TableBusinessBase
    {
        /// <summary>
        /// 构建业务模型
        /// </summary>
        /// <param name="boardTypeName">板块唯一的标识名</param>
        /// <param name="boardTypeID">链接ID唯一的标识</param>
        public CommonTableBusiness(string boardTypeName, int boardTypeID,
            QuoteField sortField, SortOrder sortOrder, string menuContent,
            bool enableHeaderMenu = true, bool enableHeaderSwitch = false)
        {
            this.SortOrder = sortOrder;
            this.SortField = sortField;
            this.SetGridIdentity(boardTypeName, boardTypeID);

            CommonMenus commenMenu = new CommonMenus(menuContent);
            this.SetMenuBussiness(commenMenu);

            this.HeaderSupportsSetting = enableHeaderMenu;
            // When the header menu is disabled, HeaderSwitchMenus is not assigned here.
            if(enableHeaderMenu)
            {
                this.HeaderSwitchMenus = new HeaderSwitchMenus(enableHeaderSwitch);
            }
        }


        public void SetZeroIndexText(string text)
        {
            #region 序号面板配置
            // Each call replaces the order panel with a new one. LastChildFill false keeps the
            // single label at its natural width on the left instead of stretching it across the
            // panel.
            this.OrderPanel = new DockPanel
            {
                LastChildFill = false               
            };
            TextBlock tbRank = new TextBlock
            {
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Left,
                Text = Theme.Languages.GetCurrentLanguageText(text)
            };
            tbRank.SetFontSizeKey(FontKeys.Smaller);
            tbRank.SetForegroundKey(BrushKeys.C2);

            DockPanel.SetDock(tbRank, Dock.Left);
            OrderPanel.Children.Add(tbRank);
            #endregion

        }
    }
}
