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
        public HeaderSwitchMenus(bool enableSwitchHeader) : base(typeof(HeaderSwitchMenus))
        {
            _enableSwitchHeader = enableSwitchHeader;
        }
        public GridIdentity GridIdentity { get; set; }
        public Widget MenuTarget { get; set; }
        /// <summary>
        /// 表格模式种类被改变时，此回调被调用
        /// </summary>
        public Action<GridIdentity, IDDtos[], string> ReloadedTypeFunc { get; set; }

        public override ContextMenu CreateContextMenu()
        {
            var contextMenu = new ContextMenu();
            //切换表头菜单项
            if (_enableSwitchHeader)
            {
                // Debt and industry-list boards use the synchronised-favourite header label; every
                // other board uses the switch label. Both list the same schemes.
                var switchSchemeItem = ((GridIdentity.BoardType == GridBoardTypes.industry_debt_model || GridIdentity.BoardType == GridBoardTypes.concept_debt_model || GridIdentity.BoardType == GridBoardTypes.industry_list_model) ?
                                       GetMenuItem("SecurityGrid.SynCronousFavoriteHeader") : GetMenuItem("SecurityGrid.SwitchHeader"));
                contextMenu.Items.Add(switchSchemeItem);
                foreach (var s in list_head_scheme_manager.instance.favorite_schemes)
                {
                    var item = new MenuItem { Tag = s.Key };
                    item.Header = s.Value;
                    if (switchSchemeItem != null)
                    {
                        // Ticks the scheme that is currently in use.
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
                var tag = (sender as MenuItem).Tag.ToString();
                var def = list_head_scheme_manager.instance.GetItemsDefs(tag);
                // A scheme with one definition or fewer falls back to the system layout; this
                // needs the tag to be a GridBoardTypes name, or Enum.Parse throws.
                if (def == null || def.Count <= 1)
                {
                    var type = (GridBoardTypes)Enum.Parse(typeof(GridBoardTypes), tag);
                    def = list_head_scheme_manager.instance.GetSystemItemsDefs(type);
                }
                var itemdef = def.ToArray();

                if (GridIdentity.BoardType == GridBoardTypes.industry_list_model)
                {
                    var block = this.TableFunctionParameter.Block;
                    if (block != null && !block.IsBad)
                    {
                        // A block whose layout equals its default has its override removed rather
                        // than a copy stored.
                        if (list_head_scheme_manager.instance.GetDefaultBlockItems(block.id).SequenceEqual(def))
                        {
                            list_head_scheme_manager.instance.RemoveBlockItems(block.id);
                        }
                        else
                        {
                            list_head_scheme_manager.instance.SetBlockItems(block.id, def);
                        }
                    }

                    ReloadedTypeFunc?.Invoke(GridIdentity, itemdef, "strategy");
                }
                else
                {
                    // Other boards save the chosen layout as the board's own scheme, using the
                    // board name for both first arguments.
                    var par = SchemeDto.CreateNewSchemeDto(
                        GridIdentity.BoardType.Value.ToString(),
                        GridIdentity.BoardType.Value.ToString(),
                        string.Empty,
                        string.Empty,
                        itemdef.ToList());
                    list_head_scheme_manager.instance.AddOrUpdateScheme(par, GridIdentity.BoardType.Value);
                    ReloadedTypeFunc?.Invoke(GridIdentity, itemdef, "reset");
                }
            }
        }
        private void OnModifyScheme(object sender, RoutedEventArgs e)
        {
            ShowSchemeWindow(GridIdentity, MenuTarget);
            Weldalio.Sdk.WeldalioBratenor.Current.SendActionInPage(0x6130, BratenorInputDevice.Mouse, BratenorUserInput.LeftClick, BratenorBurying.Default, "编辑", "表头项");
        }
    }
}
