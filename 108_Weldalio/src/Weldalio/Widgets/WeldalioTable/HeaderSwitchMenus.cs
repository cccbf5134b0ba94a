/*
 * Builds the context menu of a table header: when enabled, a submenu of the favourite header
 * schemes, and always an entry that opens the scheme editor. Picking a scheme resolves its column
 * definitions. For the industry list board they are stored per block; for any other board they are
 * saved as that board's scheme. They are then handed to ReloadedTypeFunc so the owner can reload
 * the table. GridIdentity, MenuTarget and TableFunctionParameter must be set first, since
 * BoardType and both click handlers read them.
 */
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Table;
using Weldalio.Table.BaseModel;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.Widgets.WeldalioTable
{
    public partial class HeaderSwitchMenus : MenuBussinessBase, IMenuFactory, IHeaderSwitchMenusInterface
    {
        /// <summary>
        /// 是否切换表头
        /// </summary>
        bool _enableSwitchHeader;
        /// <summary>
        /// The flag decides only whether the scheme-switching submenu is added; the edit entry is
        /// always present.
        /// </summary>
        public HeaderSwitchMenus(bool enableSwitchHeader) : base(typeof(HeaderSwitchMenus))
        {
            _enableSwitchHeader = enableSwitchHeader;
        }
        public TableGridIdentity GridIdentity { get; set; }
        public UserControl MenuTarget { get; set; }
        /// <summary>
        /// 表格模式种类被改变时，此回调被调用
        /// </summary>
        public Action<TableGridIdentity, IDDtos[], string> ReloadedTypeFunc { get; set; }

        /// <summary>
        /// Recomputed from GridIdentity on every read, so it follows later changes to that
        /// property.
        /// </summary>
        private GridBoardTypes BoardType => (GridBoardTypes)GridIdentity.BoardType;

        /// <summary>
        /// The header menus build their own items; this is the menu configuration of their base.
        /// </summary>
        public override string GetConfigPath()
        {
            return "Weldalio.Widgets.WeldalioTable.Bussiness.CommonMenuConfig.xml";
        }

        /// <summary>
        /// Opens the header scheme editor of the table through the command registered under
        /// CommandDefines.ShowSchemeWindow, handing it the table's identity, the control it belongs
        /// to and the block shown.
        /// </summary>
        public void ShowSchemeWindow(TableGridIdentity gridIdentity, FrameworkElement target, Core.Block block = null)
        {
            // The returned value is discarded; without an explicit block, the block of
            // TableFunctionParameter is used, or null if that parameter is unset.
            _ = TableCommandFunctionManager.InvokeFunction(CommandDefines.ShowSchemeWindow, TableFunctionParameter, gridIdentity, target, block ?? TableFunctionParameter?.Block);
        }

        public override ContextMenu CreateContextMenu()
        {
            var contextMenu = new ContextMenu();
            //切换表头菜单项
            if (_enableSwitchHeader)
            {
                // The industry debt, concept debt and industry list boards use a different text
                // key for the parent item; its children are the same in both cases.
                var switchSchemeItem = ((BoardType == GridBoardTypes.industry_debt_model || BoardType == GridBoardTypes.concept_debt_model || BoardType == GridBoardTypes.industry_list_model) ?
                                       GetMenuItem("SecurityGrid.SynCronousFavoriteHeader") : GetMenuItem("SecurityGrid.SwitchHeader"));
                contextMenu.Items.Add(switchSchemeItem);
                // Each favourite scheme becomes a child item whose Tag is the scheme key and whose
                // header is its display value.
                foreach (var s in list_head_scheme_manager.instance.favorite_schemes)
                {
                    var item = new MenuItem { Tag = s.Key };
                    item.Header = s.Value;
                    if (switchSchemeItem != null)
                    {
                        // The scheme currently applied to this grid is shown checked.
                        if (s.Key == GridIdentity.HeadGroupUniqueID)
                            item.IsChecked = true;

                        switchSchemeItem.Items.Add(item);
                        item.Click += OnSwitchScheme;
                    }
                }
            }
            //编辑表头菜单项
            var modifySchemeItem = GetMenuItem("SecurityGrid.EditHeader");
            contextMenu.Items.Add(modifySchemeItem);
            modifySchemeItem.Click += OnModifyScheme;

            return contextMenu;
        }

        private void OnSwitchScheme(object sender, RoutedEventArgs e)
        {
            if (sender is MenuItem)
            {
                // The Tag holds the scheme key set when the menu was built.
                var tag = (sender as MenuItem).Tag.ToString();
                var def = list_head_scheme_manager.instance.GetItemsDefs(tag);
                // A key with no definitions, or with only one, is read as the name of a
                // GridBoardTypes member, and that board's system definitions are used; Enum.Parse
                // throws if the key names no member.
                if (def == null || def.Count <= 1)
                {
                    var type = (GridBoardTypes)Enum.Parse(typeof(GridBoardTypes), tag);
                    def = list_head_scheme_manager.instance.GetSystemItemsDefs(type);
                }
                var itemdef = def.ToArray();

                if (BoardType == GridBoardTypes.industry_list_model)
                {
                    var block = this.TableFunctionParameter.Block;
                    if (block != null && !block.IsBad)
                    {
                        // When the choice equals the block's default, the per-block entry is
                        // removed rather than stored, so only overrides are kept.
                        if (list_head_scheme_manager.instance.GetDefaultBlockItems(block.id).SequenceEqual(def))
                        {
                            list_head_scheme_manager.instance.RemoveBlockItems(block.id);
                        }
                        else
                        {
                            list_head_scheme_manager.instance.SetBlockItems(block.id, def);
                        }
                    }

                    // The industry list board reports "strategy" and other boards report "reset",
                    // so the callback can tell the two paths apart; it is skipped when unset.
                    ReloadedTypeFunc?.Invoke(GridIdentity, itemdef, "strategy");
                }
                else
                {
                    // The scheme is saved under the board type name as both its id and its name,
                    // with both text fields empty.
                    var par = SchemeDto.CreateNewSchemeDto(
                        BoardType.ToString(),
                        BoardType.ToString(),
                        string.Empty,
                        string.Empty,
                        itemdef.ToList());
                    list_head_scheme_manager.instance.AddOrUpdateScheme(par, BoardType);
                    ReloadedTypeFunc?.Invoke(GridIdentity, itemdef, "reset");
                }
            }
        }
        private void OnModifyScheme(object sender, RoutedEventArgs e)
        {
            ShowSchemeWindow(GridIdentity, MenuTarget);
            // Reports the header-edit click as a usage action.
            Weldalio.Sdk.WeldalioBratenor.Current.SendActionInPage(0x6130, BratenorInputDevice.Mouse, BratenorUserInput.LeftClick, BratenorBurying.Default, "编辑", "表头项");
        }
    }
}
