/*
 * Builds a table model fixed to the favourites block, with no sort field and no sort order at the
 * start. It puts a clickable text header in the order panel. The constructor sets the starting
 * state and menus, and then subscribes to PropertyChanged. SetOrderPanelAndMenu creates the header
 * text and keeps the menu handler. Later changes to SortField switch the header between its
 * restore label and its index label. Later changes to Block show or hide the header. Clicking the
 * header clears the sort and asks the handler for fresh data.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Widgets.WeldalioTable;
using Weldalio.Widgets.WeldalioTable.InternalModule;

namespace Weldalio.Table
{
    public class BlockSameBussiness : TableBusinessBase
    {
        /// <summary>
        /// Created only in SetOrderPanelAndMenu. OnPropertyChanged, ResetRestoreHeadText and
        /// RestoreSort all write to it without a null check, so that method has to run before
        /// SortField or Block change after construction.
        /// </summary>
        private TextBlock _tbRestoreHeadText;
        /// <summary>
        /// 构建业务模型
        /// </summary>
        /// <param name="boardTypeName">板块唯一的标识名</param>
        /// <param name="boardTypeID">链接ID唯一的标识</param>
        public BlockSameBussiness(string boardTypeName, int boardTypeID, bool enableHeaderMenu = true, bool enableHeaderSwitch = false)
        {
            // These starting values are assigned before PropertyChanged is subscribed at the end
            // of the constructor, so they never reach OnPropertyChanged while the header text does
            // not exist yet.
            this.Block = Blocks.my_favourite;
            this.SortOrder = SortOrder.no;
            this.SortField = QuoteFields.zero;
            // The third part of the grid identity is whatever favourite type HeadSchemeService
            // reports.
            this.SetGridIdentity(boardTypeName, boardTypeID, TableInternalInstance.Instance.HeadSchemeService.GetFavoriteType());

            FavouriteMenus favouriteMenu = new FavouriteMenus();
            this.SetMenuBussiness(favouriteMenu);

            this.HeaderSupportsSetting = enableHeaderMenu;
            if(enableHeaderMenu)
            {
                this.HeaderSwitchMenus = new HeaderSwitchMenus(enableHeaderSwitch);
            }

            PropertyChanged += OnPropertyChanged;
        }
        public ICommonStrategyFunction StrategyFunction{get;set;}

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if(e.PropertyName == nameof(this.SortField))
            {
                ResetRestoreHeadText();
            }
            else if(e.PropertyName == nameof(this.Block))
            {
                // The header is shown only while the block is favourites. Hidden keeps its layout
                // space, so the panel does not shift when the block changes.
                if(Block == Blocks.my_favourite)
                {
                    _tbRestoreHeadText.Visibility = Visibility.Visible;
                }
                else
                {
                    _tbRestoreHeadText.Visibility = Visibility.Hidden;
                }

            }
        }

        private void ResetRestoreHeadText()
        {
            // Any active sort field gives the restore label and the zero field gives the index
            // label. For example, sorting by a column shows the restore label, and RestoreSort
            // turns it back.
            var headText = SortField != QuoteFields.zero ? "恢复" : "序号";
            _tbRestoreHeadText.Text = Theme.Languages.GetCurrentLanguageText(headText);
        }

        public IMenuFunctionHandler MenuFunctionHandler{get;set;}
        public override void SetOrderPanelAndMenu(IMenuFunctionHandler iMenuFunctionHandler)
        {
            this.MenuFunctionHandler = iMenuFunctionHandler;

            #region 序号面板配置
            this.OrderPanel = new DockPanel();

            _tbRestoreHeadText = new TextBlock
            {
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Right,
                Text = Theme.Languages.GetCurrentLanguageText("序号"),
                Margin = new Thickness(0,0,4,0)
            };
            _tbRestoreHeadText.SetFontSizeKey(FontKeys.Smaller);
            _tbRestoreHeadText.SetForegroundKey(BrushKeys.C2);

            _tbRestoreHeadText.Cursor = Cursors.Hand;
            // PreviewMouseDown fires for any mouse button, so any button press on the header
            // restores the default sort.
            _tbRestoreHeadText.PreviewMouseDown += RestoreHead_PreviewMouseDown;
            DockPanel.SetDock(_tbRestoreHeadText, Dock.Right);
            OrderPanel.Children.Add(_tbRestoreHeadText);
            #endregion
        }

        private void RestoreHead_PreviewMouseDown(object sender, MouseButtonEventArgs e) => RestoreSort();


        private void RestoreSort()
        {
            this.SortField = QuoteFields.zero;
            this.SortOrder = SortOrder.no;

            if (this.Block.Equals(Blocks.my_favourite))
            {
                // The shared default-sort flag is raised only for the favourites block. Other
                // blocks get their sort cleared but keep the flag as it was.
                TableInternalInstance.Instance.SelfStockService.IsDefaultSort = true;
            }
            _tbRestoreHeadText.Text = Theme.Languages.GetCurrentLanguageText("序号");
            // With no menu handler set, the sort is reset but no new data is requested.
            this.MenuFunctionHandler?.StartRequestAsync();
        }
    }
}
