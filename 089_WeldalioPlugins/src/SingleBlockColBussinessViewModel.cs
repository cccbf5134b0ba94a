/*
 * Drives one grid cell that lists the securities of a chosen block in a quote table, with a
 * block-picker menu, a background colour palette and a caption showing the stock count and average
 * rise. Init must run first: InitData stores the cell config and builds the head manager that
 * InitGrid reads, and InitColorPalette reads the config's brush key. Start later resolves the
 * saved block and applies it once through SetBlock. SetBlock detaches the old block's refresh
 * callbacks, swaps the menu factory when needed, points the table at the new block and, for
 * self-defined blocks, registers count and percentage refresh callbacks. Block and background
 * changes are written back into the stored CellConfig and reported through CellStyleConfigChanged.
 */
namespace Weldalio.Plugins
{
	using Weldalio.DataModel.Business;
	using Weldalio.Core;
	using Weldalio.Sdk;
	using Weldalio.Table;
	using PrefabComponent.Business;
	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Linq;
	using System.Windows;

	public partial class SingleBlockColBussinessViewModel: SingleBlockColViewModel
	{
		/// <summary>
		/// Menu factory handed to the table's quote service; SetBlock recreates it only when none
		/// exists yet or IsMenuTypeChanged reports a different menu kind.
		/// </summary>
		private IMenuFactory _menuFactory;
		private QuotationTableViewModel _tableViewModel;
		/// <summary>
		/// Built in InitData; InitGrid reads its TableIdentity, so InitData has to run before
		/// InitGrid.
		/// </summary>
		private BlockSameGridHeadManager _gridHeadManager;
		/// <summary>
		/// Invoked with the cell config whenever the block id, block name or background key stored
		/// in it changes.
		/// </summary>
		public Action<CellConfig> CellStyleConfigChanged;
		private GridStyleType _currentSelectModelType;
		private FontSizeModelType _currentSelectFontSizeType;
		/// <summary>
		/// Built in InitData as "{SchemeConfigKey}_{Index}"; for example, key "Scheme" and index 3
		/// give "Scheme_3", so each cell gets its own grid identity.
		/// </summary>
		private string _currentGridHeaderName;
		/// <summary>
		/// Set by the first InitEvent so that later Start calls do not re-apply the saved block.
		/// </summary>
		private bool _isInit;
		/// <summary>
		/// Keys into UI.Theme.Strings for the menu headers; BlockListChanged also finds menu
		/// entries by comparing their headers with these translated strings.
		/// </summary>
		private const string SelfStockKey = "SingleBlockColWidget.SelfStock";
		private const string HoldStockKey = "SingleBlockColWidget.HoldStock";
		private const string SelfBlockKey = "SingleBlockColWidget.SelfBlock";
		private const string StrategyBlockKey = "SingleBlockColWidget.StrategyBlock";
		private const string AStockMarketKey = "SingleBlockColWidget.AStockMarket";
		private const string BlockRankKey = "SingleBlockColWidget.BlockRank";
		private const string CancelSelectedKey = "SingleBlockColWidget.CancelSelected";

		/// <summary> 板块标的 </summary>
		private static readonly HashSet<Core.Block> HSBlockConvertToBoardTypes = new HashSet<Core.Block>
		{   
			Blocks.jalsavan_hszs_bk, Blocks.hy_index_bk, Blocks.gn_index_bk, Blocks.dp_fx_bk, Blocks.dy_index_bk     
		};
		/// <summary> A股标的 </summary>
		private static readonly HashSet<Core.Block> HSStockConvertToBoardTypes = new HashSet<Core.Block>
		{   
			Blocks.sh_sz_bj, Blocks.sh_sz_a, Blocks.sh_a, Blocks.sz_a       
			, Blocks.BeiJingA, Blocks.cyb, Blocks.KCB, Blocks.sh_t          
			             , Blocks.sz_t                                                     
		};
		/// <summary>
		/// GetBlockSameBrush treats any key in this list as a palette colour and builds a brush key
		/// from its last dotted segment.
		/// </summary>
		private static readonly List<string> ColorLabels = new List<string>
		{   
			 "DrawingImage.Red"                                                                   
			        , "DrawingImage.Green", "DrawingImage.Blue"                                   
			       , "DrawingImage.DarkBlue", "DrawingImage.Cyan"                                 
			    , "DrawingImage.Yellow", "DrawingImage.Gold"                                      
			  , "DrawingImage.Orange", "DrawingImage.Pink"                                        
			   , "DrawingImage.Purple", "DrawingImage.Gray"                                       

		};

		/// <summary> 组件数据行情展示控件 </summary>
		public QuotationTableViewModel TableViewModel
		{
			get
			{
				// Created lazily, so the first read of TableViewModel also applies the system
				// scroll and trend-window settings.
				if (_tableViewModel == null)
				{
					_tableViewModel = new QuotationTableViewModel();
					_tableViewModel.InteractionProperties.ScrollWholePage = Sdk.Config.SystemConfig.Instance.BaseSet.ListScrollType == Sdk.ListScrollType.WholePageScroll;
					_tableViewModel.InteractionProperties.ScrollLoop = Sdk.Config.SystemConfig.Instance.BaseSet.LoopPage;
					_tableViewModel.InteractionProperties.IsShowTrendWindow = Sdk.Config.SystemConfig.Instance.BaseSet.IsShowTrendWindow;
				}
				return _tableViewModel;
			}
			set
			{
				// Skips the change notification when the same instance is assigned again.
				if (Equals(_tableViewModel, value)) return;
				SetProperty(ref _tableViewModel, value);
			}
		}

		/// <summary> 是否是自定义板块  自选 持股 </summary>
		private static bool IsSelfDefineBlocks(Core.Block block) => block == Blocks.my_favourite || block.IsSelfBlockOrStrategyBlock();

		/// <summary> 表格菜单类型是否发生变化 </summary>
		private bool IsMenuTypeChanged(Core.Block newBlock)
		{
			// Only the favourites flag and the self-block flag decide the menu kind; switching
			// between two self blocks returns false, so the existing menu factory is reused.
			var oldBlock = Block;
			if (oldBlock == null || oldBlock.IsBad) { return true; }
			var newBlockIsMyFavourite = newBlock == Blocks.my_favourite;
			var oldBlockIsMyFavourite = oldBlock == Blocks.my_favourite;
			if (newBlockIsMyFavourite != oldBlockIsMyFavourite) { return true; }
			var newBlockIsSelfBlock = newBlock.IsSelfBlock();
			var oldBlockIsSelfBlock = oldBlock.IsSelfBlock();
			if (newBlockIsSelfBlock != oldBlockIsSelfBlock) { return true; }
			return false;
		}
		/// <summary>
		/// The starting values -99999 and -1 differ from the NaN and 0 that SetBlock assigns, so
		/// the first assignment always passes the equality checks and updates the caption.
		/// </summary>
		private double _percent = -99999; private int _count = -1; private Core.Block _block = Blocks.bad;
		public SingleBlockColBussinessViewModel()
		{
			// The subscription lasts for the life of the object; LanguageChanged rebuilds the menu
			// and retranslates the texts.
			UI.Theme.Languages.LanguageChanged += LanguageChanged;     //增加多语言刷新事件   
		}
		public void Init(CellConfig config, GridStyleType type, FontSizeModelType fontSize)
		{
			// Order matters: InitData stores the config and head manager that InitColorPalette and
			// InitGrid read.
			InitData(config);
			InitColorPalette();
			InitMenu();
			InitGrid(type, fontSize);
			//绑定组合组件的两个button功能
			AutoRefreshCheckedChangedEvent = OnAutoRefreshCheckedChanged;
			ManualRefreshClickedEvent = OnManualRefreshClicked;
			BeforeMenuOpenedEvent = OnBeforeMenuOpened;
		}
		//取最新板块
		private static Core.Block GetLastestBlock(Core.Block block)
		{
			// Strategy and self blocks are looked up by id in the current lists to pick up a
			// renamed name. If the id is gone or the list is null, the result is Blocks.bad, which
			// SetBlock treats as clearing the selection. Any other block is returned unchanged.
			if (block.IsStrategyBlock())
			{
				var item = Sdk.BlockStockManager.current.GetStragyBlockList()?.FirstOrDefault(it => it.id == block.id);
				if (item != null)
				{
					return new Core.Block(item.id, item.name);
				}
				return Blocks.bad;
			}
			if (block.IsSelfBlock())
			{
				var item = Sdk.BlockStockManager.current.GetBlockList()?.FirstOrDefault(it => it.id == block.id);
				if (item != null)
				{
					return new Core.Block(item.id, item.name);
				}
				return Blocks.bad;
			}
			return block;
		}
		private void InitEvent()
		{
			if (_isInit) return;
			_isInit = true;
			var config = CellConfig;
			// Turns the saved id and name into the current block before applying it.
			var block = GetLastestBlock(new Core.Block(config.BlockId, config.BlockName)); SetBlock(block);
			// The restored key equals the config's BrushKey, so the setter updates the title
			// colour without saving the config again.
			BackgroundBrushKey = config.BrushKey;
		}
		private void OnAutoRefreshCheckedChanged(object sender, BussinessEventArgs e)
		{
			// Only strategy blocks react. The checked state is stored inverted as a lock, so
			// checked means unlocked and auto refresh is allowed.
			if (e.Data is bool isChecked)
			{
				if (Block.IsStrategyBlock())
				{
					SingleBlockColModel.IsChecked = isChecked;
					Sdk.BlockStockManager.current.SetBlockLock(Block.id, !isChecked);
				}
			}
		}
		private async void OnManualRefreshClicked(object sender, EventArgs e)
		{
			// The refresh result is delivered through SetSecurities, which drops it if the block
			// has changed in the meantime.
			if (Block.IsStrategyBlock()) { await BlockSameVM.CurIntance.ManualRefresh(Block.id, SetSecurities); }
		}
		public void InitGrid(GridStyleType type, FontSizeModelType fontSize)
		{   //设置Grid样式 
			TableViewModel.ConfigurationProperties.HeadSchemeService = _gridHeadManager;
			TableViewModel.ConfigurationProperties.HeaderSchemeIdentity = _gridHeadManager.TableIdentity;
			_currentSelectModelType = type;
			_currentSelectFontSizeType = fontSize;
			// The numeric value of the font-size enum is used directly as the table font size.
			TableViewModel.StyleProperties.IsCompact = type == GridStyleType.Compact;
			TableViewModel.StyleProperties.FontSize = (double)fontSize;
			TableViewModel.StyleProperties.BorderThickness = 0;
			TableViewModel.StyleProperties.RowRules = Weldalio.Table.RowRulesType.Border;
			TableViewModel.InteractionProperties.ScrollWholePage = Sdk.Config.SystemConfig.Instance.BaseSet.ListScrollType == Sdk.ListScrollType.WholePageScroll;
			TableViewModel.InteractionProperties.ScrollLoop = Sdk.Config.SystemConfig.Instance.BaseSet.LoopPage;
			TableViewModel.InteractionProperties.IsShowTrendWindow = Sdk.Config.SystemConfig.Instance.BaseSet.IsShowTrendWindow;
			TableViewModel.StyleProperties.IsHScrollBarShow = true;
			TableViewModel.ConfigurationProperties.EnableHeaderMenu = true;       //设置Grid内容 
			TableViewModel.ConfigurationProperties.SortOrder = Core.SortOrder.Descending;
			// The list starts empty; SetBlock and SetSecurities fill it for strategy blocks.
			TableViewModel.ConfigurationProperties.LocalSecurities = new List<Core.Security>();
			TableViewModel.ConfigurationProperties.IsEnableAddStock = true;
			TableViewModel.ConfigurationProperties.IsEnableRestore = false;
			// The total count the table reports drives the Count caption.
			TableViewModel.SecuritiesChanged += OnHandleSecuritesChanged;
		}
		//表格内容改变事件 
		private void OnHandleSecuritesChanged(System.Collections.Generic.ICollection<Core.Security> securities, int totalCount)
		{
			Count = totalCount;
		}

		/// <summary> 表示组件开始运行 </summary>
		public override void Start()
		{
			// Block setup is deferred to the first Start and guarded by _isInit inside InitEvent.
			InitEvent();
		}
		private CellConfig _cellConfig;
		//配置数据赋值 
		private void InitData(CellConfig config)
		{
			_cellConfig = config;
			_currentGridHeaderName = $"{_cellConfig.SchemeConfigKey}_{_cellConfig.Index.ToString()}";
			// The head manager's identity combines the board type with the per-cell header name,
			// so each cell keeps its own column scheme.
			var identity = TableGridIdentity.CreateGridIdentity(Sdk.GridBoardTypes.YHDDRank.ToString(), (int)Sdk.GridBoardTypes.YHDDRank, _currentGridHeaderName);
			var gridHeadManager = new BlockSameGridHeadManager { TableIdentity = identity };
			_gridHeadManager = gridHeadManager;
		}
		private void SaveCellConfig() => CellStyleConfigChanged?.Invoke(_cellConfig);

		/// <summary>是否是板块指数 </summary>
		public static bool IsHSBlockContain(Core.Block block)
		{
			return HSBlockConvertToBoardTypes.Contains(block);
		}
		//创建菜单子项   
		public static ObservableCollection<MenuItemData> GetMenuItemData(IEnumerable<Sdk.BlockStockSubItem> items)
		{
			// Each item's header is the block name and its Tag a new Block built from the same id
			// and name.
			return new ObservableCollection<MenuItemData>(items.Select(item => new MenuItemData { Header = item.name, Tag = new Core.Block(item.id, item.name) }));
		}
		//创建菜单子项   
		public static ObservableCollection<MenuItemData> GetMenuItemData(IEnumerable<Core.Block> items)
		{
			return new ObservableCollection<MenuItemData>(items.Select(item => new MenuItemData { Header = item.name, Tag = new Core.Block(item.id, item.name) }));
		}
		private void InitMenu()
		{
			// Group entries carry Blocks.bad as their tag and hold the real blocks in Children;
			// the cancel entry has no children and a bad tag, and a bad block reaching SetBlock
			// clears the selection.
			var items = new ObservableCollection<MenuItemData>{
				   new MenuItemData { Header = UI.Theme.Strings[SelfStockKey], Tag=Blocks.my_favourite },
				   new MenuItemData { Header = UI.Theme.Strings[HoldStockKey], Tag=Blocks.HoldStock },
				   new MenuItemData { Header = UI.Theme.Strings[SelfBlockKey],Tag = Blocks.bad,Children = GetMenuItemData(Sdk.BlockStockManager.current.GetBlockList()) },
				   new MenuItemData { Header = UI.Theme.Strings[StrategyBlockKey], Tag=Blocks.bad, Children = GetMenuItemData(Sdk.BlockStockManager.current.GetStragyBlockList()) },
				   new MenuItemData { Header = UI.Theme.Strings[AStockMarketKey], Tag=Blocks.bad, Children = GetMenuItemData(HSStockConvertToBoardTypes) },
				   new MenuItemData { Header = UI.Theme.Strings[BlockRankKey], Tag=Blocks.bad, Children = GetMenuItemData(HSBlockConvertToBoardTypes) },
				   new MenuItemData { Header = UI.Theme.Strings[CancelSelectedKey],Tag = Blocks.bad, Children = null }};
			OnBlockChangedEvent = OnBlockChanged;
			MenuList = items;
		}
		public void SetBlock(Core.Block block)
		{
			// Resets the cell to its unselected state. Callbacks are removed with the old Block.id
			// before _block is overwritten, and the backing field is written directly so the Block
			// setter raises no notification.
			void ClearBlockInfo()
			{
				SingleBlockColModel.BlockSelectKey = "请选择";
				BlockSameVM.CurIntance.RemoveBlockAutoRefresh(Block.id, SetSecurities);
				BlockSameVM.CurIntance.RemoveBlockPercentRefresh(Block.id, UpdateBlockPercentage);
				SingleBlockColModel.IsRefreshBtnVisible = Visibility.Collapsed;
				SingleBlockColModel.StatisticalInformationVisible = Visibility.Collapsed;
				TableViewModel.StyleProperties.SortHeaderStyle = SortHeaderStyle.Default;
				ReloadContentFunc?.Invoke(block);
				Count = 0;
				Percentage = double.NaN;
				TableViewModel.ConfigurationProperties.Block = Blocks.bad;
				_block = block;
				UpdateBlock(block);
			}
			// Null or bad input clears the cell rather than being applied.
			if (block == null || block.IsBad)
			{
				ClearBlockInfo(); return;
			}
			else if (_block.id == block.id)
			{
				// Same id with a new name is only a rename: the name is stored and persisted, and
				// the refresh registrations stay as they are.
				if (_block.name != block.name)
				{
					_block = block;
					UpdateBlock(block);
					SingleBlockColModel.BlockSelectKey = block.name;
				}
				return;
			}
			// Detached while Block still holds the old block, so the old id's callbacks are the
			// ones removed.
			BlockSameVM.CurIntance.RemoveBlockPercentRefresh(Block.id, UpdateBlockPercentage);
			BlockSameVM.CurIntance.RemoveBlockAutoRefresh(Block.id, SetSecurities);
			ReloadContentFunc?.Invoke(block);
			if (_menuFactory == null || IsMenuTypeChanged(block))
			{
				_menuFactory = new Weldalio.Table.BlockSameMenus(block);
				TableViewModel.ConfigurationProperties.QuoteService?.SetMenuBussiness(_menuFactory);
			}
			// The Block setter raises the change notification and persists the id and name through
			// UpdateBlock.
			Block = block;
			SingleBlockColModel.BlockSelectKey = block.name;
			SingleBlockColModel.IsRefreshBtnVisible = Visibility.Collapsed;
			// Favourites, self blocks and strategy blocks have user-held contents, so their count
			// and average rise are computed here instead of by the table.
			if (IsSelfDefineBlocks(block))
			{
				// Strategy results keep their own order, while favourites and self blocks allow
				// header sorting.
				TableViewModel.StyleProperties.SortHeaderStyle = block.IsStrategyBlock() ? SortHeaderStyle.Default : SortHeaderStyle.Sortable;
				// A missing user-defined block yields an empty list, so Count becomes 0.
				var securities = Sdk.WeldalioContextHelper.WeldalioContext.AppBusiness.BlockManager.GetUserDefinedBlock(block)?.GetSecurities() ?? new List<Core.Security>();
				Count = securities.Count;
				Percentage = double.NaN;
				if (block.IsStrategyBlock())
				{
					// A strategy block is shown as a local security list under the
					// local_securities id, fed with the block's current securities.
					TableViewModel.ConfigurationProperties.Block = new Core.Block(Blocks.local_securities.id, "智能选股");
					TableViewModel.ConfigurationProperties.LocalSecurities = securities;
					// The check box mirrors the stored lock, and auto refresh is registered only
					// when the block is unlocked.
					SingleBlockColModel.IsChecked = !Sdk.BlockStockManager.current.GetBlockLock(Block.id);
					if (SingleBlockColModel.IsChecked)
					{
						BlockSameVM.CurIntance.AddBlockAutoRefresh(block.id, SetSecurities);
					}
					SingleBlockColModel.IsRefreshBtnVisible = Visibility.Visible;
					// Not awaited, so SetBlock returns at once; the result arrives later through
					// SetSecurities.
					BlockSameVM.CurIntance.ManualRefresh(block.id, SetSecurities);
				}
				else
				{
					TableViewModel.ConfigurationProperties.Block = block;
				}
				// Fetches the average rise once now, then registers for later updates.
				BlockSameVM.ManualRefreshPercentage(block.id, UpdateBlockPercentage);
				BlockSameVM.CurIntance.AddBlockPercentRefresh(block.id, UpdateBlockPercentage);
				SingleBlockColModel.StatisticalInformationVisible = Visibility.Visible;
			}
			else
			{
				// Market and index blocks are loaded by the table itself, so the statistics line
				// is hidden.
				TableViewModel.StyleProperties.SortHeaderStyle = SortHeaderStyle.Default;
				TableViewModel.ConfigurationProperties.Block = block;
				SingleBlockColModel.StatisticalInformationVisible = Visibility.Collapsed;
			}
		}
		private void SecurityChanged()
		{
			var securities = Sdk.WeldalioContextHelper.WeldalioContext.AppBusiness.BlockManager.GetUserDefinedBlock(Block)?.GetSecurities() ?? new List<Core.Security>();
			Count = securities.Count;
		}

		/// <summary> 更新自定义板块涨幅 </summary>
		private void UpdateBlockPercentage(int blockId, double percentage)
		{
			// Ignores updates for a block that is no longer shown and marshals the assignment to
			// the UI thread.
			if (Block.id != blockId) { return; }
			Application.Current.Dispatcher.BeginInvoke(new Action(() => { Percentage = percentage; }), Array.Empty<object>());
		}
		private Func<Core.Block, Sdk.GridBoardTypes> _reloadContentFunc;
		/// <summary> 组件数据行情展示表格 </summary>
		public Func<Core.Block, Sdk.GridBoardTypes> ReloadContentFunc { get => _reloadContentFunc; set { if (Equals(_reloadContentFunc, value)) return; _reloadContentFunc = value; OnPropertyChanged(nameof(ReloadContentFunc)); } }

		//刷新股票数   
		public void SetSecurities(List<Core.Security> securities, int id, Widgets.WencaiResultDataModel dataModel)
		{
			// The id check runs on the UI thread, so results that arrive after a block switch are
			// dropped.
			Application.Current.Dispatcher.BeginInvoke(new Action(() =>
			{
				if (Block.id == id)
				{
					Count = securities.Count;
					TableViewModel.ConfigurationProperties.LocalSecurities = securities;
					// If the smart-pick view has a checked strategy for the same block id, the new
					// securities and result model are pushed to it as well.
					var currentStrategy = Widgets.SmartStockPickVM.CurIntance.SmartStockStrategyList.FirstOrDefault(p => p.BlockId == id && p.IsChecked);
					if (currentStrategy != null)
					{
						Widgets.SmartStockPickVM.CurIntance.UpdateSecurities(currentStrategy.BlockId, securities);
						Widgets.SmartStockPickVM.CurIntance._curSecurities = securities;
						Widgets.SmartStockPickVM.CurIntance.UpdateSecurities(dataModel);
					}
				}
			}), Array.Empty<object>());
		}
		public void OnBlockChanged(object sender, EventArgs e)
		{   //板块选择 
			// Arguments that do not carry a Block are ignored.
			if (e is BussinessEventArgs p && p.Data is Core.Block block) { SetBlock(block); }
		}
		//右键菜单更新自选板块、策略板块
		private void BlockListChanged()
		{
			// Group entries are found by their translated header; after a language change InitMenu
			// rebuilds them, so the headers match the current strings.
			var selfBlock = MenuList.FirstOrDefault(item => item.Header == UI.Theme.Strings[SelfBlockKey]);
			var strategyBlock = MenuList.FirstOrDefault(item => item.Header == UI.Theme.Strings[StrategyBlockKey]);
			if (selfBlock != null)
			{
				// Children are rebuilt from the current lists each time the menu opens, so newly
				// added or removed blocks show up.
				selfBlock.Children = GetMenuItemData(Sdk.BlockStockManager.current.GetBlockList());
			}
			if (strategyBlock != null)
			{
				strategyBlock.Children = GetMenuItemData(Sdk.BlockStockManager.current.GetStragyBlockList());
			}
		}
		//菜单弹出前更新   
		private void OnBeforeMenuOpened(object sender, EventArgs e)
		{
			BlockListChanged();
			Sdk.WeldalioBratenor.Current.SendActionNew(24990, Sdk.WeldalioBratenor.NoneKey, Sdk.WeldalioBratenor.NoneMouse, new string[2] { "板块同列", "组合" });
		}
		private void InitColorPalette()
		{   //设置背景颜色值 
			// Preselects the saved background key in the palette.
			SetSelectKey(_cellConfig.BrushKey);
			SetTitle(UI.Theme.Strings["SingleBlockColWidget.GridBackgroundTitle"]);
			SetPopupCancelBtnKey("DrawingImage.InvalidColorMarker");
			SetPopupItems(ColorLabels);
			SetSizeAndInterval(20, 20, 8);
			SetSelectChangedFunc(ColorPopupSelectedChanged);
		}
		private void ColorPopupSelectedChanged(string key)
		{
			Sdk.WeldalioBratenor.Current.SendActionInPage(25159, Sdk.BratenorInputDevice.未知, Sdk.BratenorUserInput.未知, Sdk.BratenorBurying.未知, new string[1] { "调色盘" });

			// Choosing the key that is already saved clears it, so a second click on the same
			// colour removes the background colour.
			if (key == _cellConfig.BrushKey) { key = string.Empty; }
			BackgroundBrushKey = key;
		}
		private string _backgroundBrushKey;
		/// <summary> 设置背景色 如果修改了背景色就保存 </summary>
		public string BackgroundBrushKey
		{
			get { return _backgroundBrushKey; }
			set
			{
				// Updates the title brush on every change but saves the config only when the value
				// differs from its stored BrushKey.
				if (_backgroundBrushKey != value)
				{
					SetProperty(ref _backgroundBrushKey, value);
					SingleBlockColModel.TitleBackgroundKey = GetBlockSameBrush(ColorRegionType.Title, value);    //设置标题显示颜色 
					if (value != _cellConfig.BrushKey)
					{
						_cellConfig.BrushKey = value;
						SaveCellConfig();
					}
				}
			}
		}
		/// <summary>
		/// For a palette key the brush key is "Brush." plus the colour's last segment plus the
		/// numeric value of colorLevel; for example, "DrawingImage.Red" gives "Brush.Red" followed
		/// by that number. Any other key falls back to the F1 to F3 theme brushes by region.
		/// </summary>
		public static string GetBlockSameBrush(ColorRegionType colorLevel, string selectedBrushKey)
		{
			if (ColorLabels.Contains(selectedBrushKey))
			{
				string[] tags = selectedBrushKey.Split('.');
				return "Brush." + tags.LastOrDefault() + $"{(int)colorLevel}";
			}
			return colorLevel switch
			{
				ColorRegionType.Title => UI.BrushKeys.F3,
				ColorRegionType.GridHeader => UI.BrushKeys.F2,
				ColorRegionType.GridBack => UI.BrushKeys.F1,
				_ => UI.BrushKeys.F1,
			};
		}
		/// <summary> 涨幅显示值 </summary>
		public double Percentage
		{
			get { return _percent; }
			set
			{
				// NaN never equals itself, so assigning NaN always passes this check and
				// re-renders the "--" text.
				if (_percent == value)
				{
					return;
				}
				_percent = value;
				OnPropertyChanged(nameof(Percentage));
				UpdatePercentage(_percent);
			}
		}
		/// <summary> 板块股票个数 </summary>
		public int Count
		{
			get { return _count; }
			set
			{
				if (_count == value)
				{
					return;
				}
				_count = value;
				OnPropertyChanged(nameof(Count));
				UpdateCount(_count);
			}
		}
		/// <summary> The average rise after the count's text, in the rise colour above zero, the fall colour below. </summary>
		private void UpdatePercentage(double percent)
		{
			// For example, 1.234 becomes "1.23%" and NaN becomes "--". Zero and NaN both get the
			// unchanged colour, because both comparisons are false.
			SingleBlockColModel.BlockPercentageText = double.IsNaN(percent) ? "--" : percent.ToString("F2") + "%";
			SingleBlockColModel.PercentageColor = percent > 0 ? UI.BrushKeys.DataRise : percent < 0 ? UI.BrushKeys.DataFall : UI.BrushKeys.DataUnchanged;
		}
		private void UpdateCount(int countText)
		{
			// The count is placed into the caption text; the average rise is shown separately by
			// UpdatePercentage.
			SingleBlockColModel.StockCountText = string.Format("共有{0}只股票，均涨幅：", countText);
		}
		/// <summary> 整体格子的配置 </summary>
		public CellConfig CellConfig { get { return _cellConfig; } }
		/// <summary> 当前板块 </summary>
		public Core.Block Block
		{
			get { return _block; }
			set
			{
				// Notifies and persists through UpdateBlock only when the block actually changes.
				if (_block != value)
				{
					_block = value;
					OnPropertyChanged(nameof(Block));
					UpdateBlock(value);
				}
			}
		}
		/// <summary> 更新当前板块并保存配置 </summary>
		private void UpdateBlock(Core.Block value)
		{
			// Ordinary market blocks with no sort field get rise percentage as their default sort;
			// favourites, self blocks and strategy blocks keep the field unchanged.
			if (value != null && !value.IsSelfBlockOrStrategyBlock() && !value.Equals(Blocks.my_favourite) && QuoteFields.zero.Equals(TableViewModel.ConfigurationProperties.SortField))
			{
				TableViewModel.ConfigurationProperties.SortField = (Core.Field)QuoteFields.rise_percentage;
			}

			// Saves only when the id or the name differs from the stored config, which avoids a
			// save when a restored block is re-applied.
			if (_cellConfig.BlockId != value.id || _cellConfig.BlockName != value.name)
			{
				_cellConfig.BlockId = value.id;
				_cellConfig.BlockName = value.name;
				SaveCellConfig();
			}
		}
		/// <summary> 刷新平台语言显示 </summary>
		public void LanguageChanged(string lang_id)
		{
			// Rebuilds the menu so its headers, and the header lookups in BlockListChanged, use
			// the new language.
			InitMenu();
			SetTitle(UI.Theme.Strings["SingleBlockColWidget.GridBackgroundTitle"]);
			SingleBlockColModel.BlockSelectKey = UI.Theme.Languages.GetCurrentLanguageText(SingleBlockColModel.BlockSelectKey);
		}
		/// <summary> 表格字体大小 </summary>
		public FontSizeModelType CurrentSelectFontSizeType
		{
			get { return _currentSelectFontSizeType; }
			set
			{
				if (_currentSelectFontSizeType != value)
				{
					SetProperty(ref _currentSelectFontSizeType, value);
				}
			}
		}
		/// <summary> 表格样式 </summary>
		public GridStyleType CurrentSelectModelType
		{
			get { return _currentSelectModelType; }
			set
			{
				if (_currentSelectModelType != value)
				{
					SetProperty(ref _currentSelectModelType, value);
				}
			}
		}
	}
}
