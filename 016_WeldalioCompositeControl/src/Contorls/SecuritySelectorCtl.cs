/*
 * A WPF picker in which the user chooses a market and variety from a tree on the left and then a
 * contract from a grid on the right. The chosen contract's details show in a text panel below. The
 * constructor picks the grid's column set from the selector type, builds the layout, then calls
 * UpdateSourceData. That call fills the tree and groups quote contracts by variety name. Choosing
 * a tree item rebuilds the DataTable rows behind the grid. Choosing a row sets SelectedContract
 * and SelectedSecurity by row position, so each row list must stay in the same order as its source
 * list.
 */
using Flight.Base;
using Flight.Sdk;
using Weldalio.Api.Quotes;
using Weldalio.Core;
using Weldalio.CompositeControl.OptionControl;
using Weldalio.Core.Protocols;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using Jalsavan.Sdk;
using Weldalio.Sdk;
using BrushKeys = Weldalio.UI.BrushKeys;

namespace Weldalio.CompositeControl.Contorls
{
    /// <summary>
    /// Implements IDisposable only to dispose the DataTable that backs the contract grid.
    /// </summary>
    public class SecuritySelectorCtl : System.Windows.Controls.UserControl, System.IDisposable
    {
		/// <summary>
		/// Starts as an empty item set in the constructor and is only replaced by a non-null
		/// contract, so reading it before any row is chosen gives that empty item rather than null.
		/// </summary>
		public KindSelectionContractListItem SelectedContract { get { return _selectedContract; } }

		/// <summary>
		/// Set from a grid row: for an extra market it is the security at the row's index,
		/// otherwise it is built from the contract symbol's market codes.
		/// </summary>
		public Weldalio.Core.Security SelectedSecurity { get; set; }

		/// <summary>
		/// 构造函数
		/// </summary>
		public SecuritySelectorCtl(SecuritySelectorType type, ProductClass productClass = ProductClass.FUTURES, bool isMultiProductClass = false)
		{
			// Every control is created here before the layout is built, because InitGridMainLayout
			// and UpdateSourceData reach these fields directly.
			_kindName = string.Empty;
			_collectionMarket = new System.Collections.ObjectModel.ObservableCollection<MarketWithSubKindItem>();
			_kindContract = new System.Collections.Generic.Dictionary<string, System.Collections.ObjectModel.ObservableCollection<KindSelectionContractListItem>>();
			_selectedContract = new KindSelectionContractListItem();

			_gridMain = new System.Windows.Controls.Grid() // 1*2 1*3
			{
				HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
				VerticalAlignment = System.Windows.VerticalAlignment.Center,
				Margin = new System.Windows.Thickness(16)
			};

			_panelLeft = new System.Windows.Controls.DockPanel()
			{
				Width = 134,
				Height = 270,
			};
			_txtMarket = new System.Windows.Controls.TextBlock
			{
				VerticalAlignment = System.Windows.VerticalAlignment.Center,
				FontWeight = System.Windows.FontWeights.Bold,
			};
			_borderMarket = new System.Windows.Controls.Border()
			{
				HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch,
				Height = 30,
				Margin = new System.Windows.Thickness(0, 0, 3, 0),
			};

			_treeMarket = new System.Windows.Controls.TreeView()
			{
				HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch,
			};
			_borderTreeMarket = new System.Windows.Controls.Border()
			{
				HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch,
				BorderThickness = new System.Windows.Thickness(1),
				Margin = new System.Windows.Thickness(0, 0, 3, 0),
			};

			_panelRight = new System.Windows.Controls.DockPanel()
			{
				Width = 380,
				Height = 270,
			};
			_borderContract = new System.Windows.Controls.Border()
			{
				HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch,
				Height = 30,
			};
			_borderGridContract = new System.Windows.Controls.Border()
			{
				HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch,
				BorderThickness = new System.Windows.Thickness(1),
			};
			_txtContract = new System.Windows.Controls.TextBlock
			{
				VerticalAlignment = System.Windows.VerticalAlignment.Center,
				FontWeight = System.Windows.FontWeights.Bold,
			};
			// The grid binds to _tableContract's DefaultView and builds its columns from the
			// table's columns.
			_gridContract = new System.Windows.Controls.DataGrid() { Name = "gridContract" };
			_tableContract = new DataTable();

			_panleMiddle = new System.Windows.Controls.DockPanel()
			{
				Height = 96,
				Width = 520,
				Margin = new System.Windows.Thickness(0, 5, 0, 10),
			};
			_borderInfoTitle = new System.Windows.Controls.Border()
			{
				HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch,
				Height = 30,
				BorderThickness = new System.Windows.Thickness(1.5, 1.5, 1.5, 0),
			};
			_txtContractInfoTitle = new System.Windows.Controls.TextBlock
			{
				VerticalAlignment = System.Windows.VerticalAlignment.Center,
				FontWeight = System.Windows.FontWeights.Bold,
			};
			_borderInfo = new System.Windows.Controls.Border()
			{
				HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch,
			};
			_txtContractInfo = new System.Windows.Controls.TextBlock
			{
				VerticalAlignment = System.Windows.VerticalAlignment.Center,
			};

			_panleBottom = new DockPanel();
			// Holds the securities of the selected extra market, one per grid row and in row
			// order.
			_extraSecurityList = new List<Security>();

			_selectorType = type;
			_productClass = productClass;
			// Must be assigned before SetDataGridColumns, which reads this flag to choose the
			// Positioning column set.
			_isMultiProductClass = isMultiProductClass;
			// Sets _columnConfigs before InitDataTable runs inside InitGridMainLayout, since the
			// table's columns are created from these configs.
			SetDataGridColumns(type, productClass);

			this.InitGridMainLayout();
			this.Content = _gridMain;

			// Fills the tree and contract groups for the chosen product class, with no extra
			// markets.
			UpdateSourceData(_productClass);
		}

		#region Privates

		/// <summary>
		/// These names serve as DataTable column names, as grid header text and as keys for finding
		/// a column to resize or hide, so all three must match exactly.
		/// </summary>
		const string COLUMN_DEFAULT_LOTS = "默认下单手数";
		const string COLUMN_SYMBOL = "交易代码";
		const string COLUMN_MAINCONTRACT = "主力合约";
		const string COLUMN_NAME = "名称";

		string _kindName;
		/// <summary>
		/// Bumped on every tree selection change so a handler resuming after an await can tell that
		/// a newer selection has started.
		/// </summary>
		int _marketSelectionVersion;
		System.Collections.ObjectModel.ObservableCollection<MarketWithSubKindItem> _collectionMarket;
		/// <summary>
		/// Maps a variety name to its contracts sorted by symbol; the key matches the header text
		/// of the variety nodes in the tree.
		/// </summary>
		System.Collections.Generic.Dictionary<string, System.Collections.ObjectModel.ObservableCollection<KindSelectionContractListItem>> _kindContract;
		KindSelectionContractListItem _selectedContract;
		/// <summary>
		/// Column layout for the current selector type; its order fixes which index each row cell
		/// is written to.
		/// </summary>
		ColumnConfig[] _columnConfigs;
		SecuritySelectorType _selectorType;
		Flight.Base.ProductClass _productClass;
		bool _isMultiProductClass;

		System.Windows.Controls.Grid _gridMain;
		System.Windows.Controls.DockPanel _panelLeft;
		System.Windows.Controls.TextBlock _txtMarket;
		System.Windows.Controls.Border _borderMarket;
		System.Windows.Controls.TreeView _treeMarket;
		System.Windows.Controls.Border _borderTreeMarket;

		System.Windows.Controls.DockPanel _panelRight;
		System.Windows.Controls.Border _borderContract;
		System.Windows.Controls.Border _borderGridContract;
		System.Windows.Controls.TextBlock _txtContract;
		System.Windows.Controls.DataGrid _gridContract;
		System.Data.DataTable _tableContract;

		System.Windows.Controls.DockPanel _panleMiddle;
		System.Windows.Controls.Border _borderInfoTitle;
		System.Windows.Controls.TextBlock _txtContractInfoTitle;
		System.Windows.Controls.Border _borderInfo;
		System.Windows.Controls.TextBlock _txtContractInfo;

		System.Windows.Controls.DockPanel _panleBottom;


		/// <summary>
		/// Rebuilds the grid rows for the selected variety and then selects the first row, which in
		/// turn fills the info panel through ContractGridSelectionChanged.
		/// </summary>
		async void MarketSelectionChangedHandler(object ob, System.EventArgs e)
		{
			try
			{
				// Example: choosing variety A sets version 1 and awaits; choosing B sets version
				// 2; when A's await resumes, 1 != 2 and A's loop stops without adding more rows.
				var version = ++_marketSelectionVersion;
				if (_treeMarket.SelectedItem != null)
				{
					// A null selection keeps the previous _kindName, so the grid is rebuilt for
					// the last chosen variety.
					_kindName = (_treeMarket.SelectedItem as TreeViewItem)?.Header.ToString();
				}

				if (_kindName == null)
				{
					return;
				}


				// Rows are cleared before refilling so the grid only shows the newly chosen
				// variety.
				if (_tableContract.Rows != null && _tableContract.Rows.Count > 0)
				{
					_tableContract.Rows.Clear();
				}
				RefreshContractGridColumns();

				// Exchange nodes and extra-market nodes have no entry here, so choosing them
				// leaves the grid empty at this step.
				if (_kindContract.ContainsKey(_kindName))
				{
					// Contracts are removed only after the loop, because removing from the
					// collection while iterating over it would throw.
					List<KindSelectionContractListItem> removeList = new List<KindSelectionContractListItem>();
					foreach (var kind in _kindContract[_kindName])
					{
						// Works out lots, main-contract flag, units, name and exchange on the item
						// itself, so the info panel can read them later.
						this.FillKindData(kind);
						string color = BrushKeys.C1;
                        if (_selectorType == SecuritySelectorType.Positioning)
                        {
                            // Cells are written by index: in Positioning mode 0 is symbol, 1 is
                            // default lots and 2 is main contract, following the _columnConfigs
                            // order.
                            var row = _tableContract.Rows.Add(new object[] { });
							row[0] = new RowValue(kind.Symbol.ToString(), color);
							row[1] = new RowValue(kind.DefaultLots.ToString(), color);
							row[2] = new RowValue(kind.IsMainContract.ToString(), color);
						}
                        else if (_selectorType == SecuritySelectorType.TargetSecurity)
						{
							// Checks, per contract, whether it has options, awaiting each one in
							// turn, so a large variety fills the grid row by row.
							var optionKind = await OptionCommon.ContainedOptionSecutrityAsync(QuerySupport.ConvertSymbolToSecurity(kind.Symbol));
							if (version != _marketSelectionVersion)
							{
								return;
							}
							if (optionKind)
							{
								var row = _tableContract.Rows.Add(new object[] { });
								row[0] = new RowValue(kind.Symbol.ToString(), color);
								row[1] = new RowValue(kind.ContractName.ToString(), color);
							}
							else
							{
								// Contracts without options get no row and are dropped from the
								// group, so row index and list index still line up for
								// ContractGridSelectionChanged.
								removeList.Add(kind);
							}
						}
                        else if (_selectorType == SecuritySelectorType.RePositionSecurity)
                        {
							var row = _tableContract.Rows.Add(new object[] { });
							row[0] = new RowValue(kind.Symbol.ToString(), color);
							row[1] = new RowValue(kind.ContractName.ToString(), color);
						}
					}
					// Removal changes the cached group for later selections too; those contracts
					// stay gone until UpdateSourceData rebuilds _kindContract.
					foreach (var kind in removeList)
					{
						_kindContract[_kindName].Remove(kind);
					}
				}

				//默认加载第一行
				if(_gridContract.Items.Count > 0)
				{
					_gridContract.SelectedIndex = 0;
				}
			}
			catch(System.Exception ex)
			{
				// Any exception, including from the awaited option check, is logged here, because
				// an async void handler has no caller to receive it.
				Weldalio.Util.APMLogger.AddQuoteExceptionAndLocal(ex, $"SecuritySelectorCtl.MarketSelectionChangedHandler", "");
			}
		}
		/// <summary>
		/// Fills display fields of a contract item from its variety info; a contract whose variety
		/// code is unknown is left unchanged.
		/// </summary>
		private void FillKindData(KindSelectionContractListItem kind)
		{
			var contractInfo = kind.ContractInfo;
			Flight.Base.VarietyInfo varietyInfo;
			if (!VarietyManager.VarietyInfos.TryGetValue(contractInfo.VarietyCode, out varietyInfo))
			{
				return;
			}

			// 手数计算规则
			string type = varietyInfo.Type;
			// For OTHERS contracts the lots setting is keyed by exchange name followed by "OTHERS"
			// instead of the variety type.
			if (contractInfo.ProductClass == ProductClass.OTHERS)
			{ //行权：交易所:OTHERS    例如：SHFE_OTHERS
				type = $"{contractInfo.Exchange.ToString()}{ProductClass.OTHERS.ToString()}";
			}

			string strNum = string.Empty;
			if (contractInfo.ProductClass == ProductClass.EQUITY_OPTION)
			{
				// Equity options read lots from the stock option settings; every other class reads
				// from SettingManager by type and product class.
				strNum = StockOptionSettingManager.GetLotsByVariety(type);
			}
			else
			{
				strNum = SettingManager.Instance.GetLotsByVariety(type, contractInfo.ProductClass);
			}

			// A missing or non-numeric setting falls back to one lot; for example "" or "abc"
			// gives DefaultLots "1".
			if (!int.TryParse(strNum, out int lots))
			{
				lots = 1;
			}
			kind.DefaultLots = lots.ToString();


			// Holds the text shown in the main-contract column: " 主力" for a main contract, empty
			// otherwise.
			kind.IsMainContract = QuerySupport.IsMainContract(contractInfo) ? " 主力" : "";
			kind.UnitName = varietyInfo.UnitName;
			kind.TradeUnit = VarietyManager.GetTradeUnit(new Code_F(contractInfo.Symbol)).ToString();
			kind.PriceUnit = varietyInfo.PriceUnit;
			kind.ContractName = contractInfo.ContractName;
			kind.Exchange = contractInfo.Exchange.GetEnumDescription();
		}
		/// <summary>
		/// Maps the selected grid row back to its source item by row position and publishes it as
		/// the selection.
		/// </summary>
		private void ContractGridSelectionChanged(object ob, System.EventArgs e)
        {
			// Uses the row's position in the DataTable, not in the view, so sorting the grid by a
			// column still maps to the correct item.
			var selectIndex = _gridContract.SelectedItem is DataRowView drv ? _tableContract.Rows.IndexOf(drv.Row) : -1;

			// 拓展市场
			if(_treeMarket.SelectedItem != null)
            {
				// Only extra-market nodes carry a Market in Tag; their rows index into
				// _extraSecurityList rather than _kindContract.
				if((_treeMarket.SelectedItem as TreeViewItem)?.Tag is Market)
                {
					// Guards against no selection (-1) and against a row index past the end of the
					// list.
					if(selectIndex < 0 || selectIndex > _extraSecurityList.Count - 1)
                    {
						return;
                    }

					SelectedSecurity = _extraSecurityList[selectIndex];
					return;
                }
            }

			// Re-reads the variety name from the tree so the lookup below uses the node now
			// selected.
			if (_treeMarket.SelectedItem != null)
			{
				_kindName = (_treeMarket.SelectedItem as TreeViewItem)?.Header.ToString();
			}

			if (_kindName == null)
			{
				return;
			}

			if (!_kindContract.ContainsKey(_kindName))
			{
				return;
			}

			var kind_contracts = _kindContract[_kindName];
			// An out-of-range index leaves the info text and SelectedContract as they were.
			if (selectIndex < 0 || selectIndex > kind_contracts.Count - 1)
			{
				return;
			}
			var kind = kind_contracts[selectIndex];
            if (kind == null)
			{
                return;
			}

			string info = string.Empty;
			// CFFEX contracts show the trade unit as a point value in yuan; others show it per lot
			// with the unit name, for example trade unit 10 and unit 吨 give "每手10吨".
			if (kind.Exchange == Exchange_F.CFFEX.GetEnumDescription())
			{
				info = string.Format("点值{0}元", VarietyManager.GetTradeUnit(new Code_F(kind.Symbol)));
			}
			else
			{
				info = string.Format("每手{0}{1}", VarietyManager.GetTradeUnit(new Code_F(kind.Symbol)), kind.UnitName);
			}

			// The price unit line is left out when the variety has none.
			string strPriceUnit = string.IsNullOrEmpty(kind.PriceUnit) ? "" : "报价单位：" + kind.PriceUnit + "      ";
			string txt_candidate = $"  {kind.ContractName}      {info}      {kind.Exchange}\r\n  {strPriceUnit}";
			_txtContractInfo.Text = txt_candidate;
			// Stored only after the info text is built, so SelectedContract always matches the
			// text shown.
			_selectedContract = kind;

			string marketCode, subMarketCode;
			// If the symbol cannot be mapped to market codes, SelectedSecurity keeps its earlier
			// value while SelectedContract has already changed.
			if (QuerySupport.GetJALSAVANMarketCode(new Code_F(kind.Symbol), out marketCode, out subMarketCode))
			{
				var security = new Security(marketCode, subMarketCode);
				SelectedSecurity = security;
			}
		}
		/// <summary>
		/// DataTable column names equal the config names, so each generated column looks up its
		/// config by property name for width, visibility and header alignment.
		/// </summary>
		private void GridContract_AutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
		{
			// Throws if a table column has no matching config, since FirstOrDefault then gives
			// null; the two are created from the same array.
			var columnConfig = _columnConfigs.FirstOrDefault(item => item.Name == e.PropertyName);
			var column = new DataGridTextColumn();
			var binding = new Binding(e.PropertyName);
			column.Binding = binding;
			// The header is a DataGridColumnHeader whose Content is the column name, which
			// ChangeColumnVisiable and ChangeColumnWidth compare against.
			var header = new DataGridColumnHeader();
			header.SetValue(DataGridColumnHeader.HorizontalContentAlignmentProperty, columnConfig.Horizontal);
			header.Height = 26;
			header.Content = e.PropertyName;
			column.Header = header;
			column.Width = columnConfig.Width;
			column.Visibility = columnConfig.Visibility;
			e.Column = column;
		}
		/// <summary>
		/// Makes clicking an exchange node toggle its expansion instead of leaving it selected.
		/// </summary>
		private void TreeViewItem_Selected(object sender, System.Windows.RoutedEventArgs e)
		{
			var tree = sender as System.Windows.Controls.TreeViewItem;
			// Selected bubbles up from child nodes; the OriginalSource check limits this to the
			// exchange node itself, so choosing a variety still selects it.
			if (tree != null && e.OriginalSource == tree)
			{
				tree.IsSelected = false;
				tree.IsExpanded = !tree.IsExpanded; //isSelected和isExpanded为两个不同的属性。设置item.IsSelected = true，但是item不会自动展开。所以添加如此代码
				e.Handled = true;
			}
		}
		/// <summary>
		/// Rebuilds the tree and contract groups for a product class, optionally adding extra
		/// markets, and clears the grid and info text.
		/// </summary>
		public void UpdateSourceData(Flight.Base.ProductClass productClass, Dictionary<Market, string> extraMarkets = null)
		{
			var varietyInfos = VarietyManager.VarietyInfos;
			_collectionMarket.Clear();
			// With no variety data it returns early, leaving the tree, contract groups and grid as
			// they were.
			if (varietyInfos == null || varietyInfos.Count == 0)
			{
				return;
			}
			// One entry per distinct market among this class's varieties, compared by enum
			// description; the text becomes the exchange node header.
			var exchanges = varietyInfos.Values.Where(a => a.ProductClass == productClass).Select(a => a.Market).Distinct().Select(a => a.GetEnumDescription()).ToList();
			foreach (var exchange in exchanges)
			{
				List<string> tmp = new List<string>();
				foreach (var variety in varietyInfos)
				{
					// Varieties are matched by description text, so two markets sharing one
					// description would be merged under one node.
					if (variety.Value.ProductClass == productClass && exchange == variety.Value.Market.GetEnumDescription())
					{
						var kindName = variety.Value.Name;
						tmp.Add(kindName);
					}
				}

				var item = new MarketWithSubKindItem();
				item.Market = exchange;
				item.Kind = tmp;
				_collectionMarket.Add(item);
			}

			// Old nodes are removed, including any earlier extra-market nodes; LoadExtraMarkets
			// adds them again below if passed.
			if (_treeMarket.Items.Count != 0)
			{
				_treeMarket.Items.Clear();
			}
			foreach (var item in _collectionMarket)
			{
				var tree = new System.Windows.Controls.TreeViewItem();
				tree.Margin = new System.Windows.Thickness(0, 0, 0, 1);
				tree.Padding = new System.Windows.Thickness(10, 2, 0, 2);
				tree.Header = item.Market;
				tree.Selected += TreeViewItem_Selected;
				foreach (var kind in item.Kind)
				{
					// In TargetSecurity mode only varieties whose name equals an option kind's
					// display_name get a node.
					if (_selectorType == SecuritySelectorType.TargetSecurity &&
					!Weldalio.CompositeControl.OptionControl.OptionCommon.AllOptionKinds.Where(optionKind => optionKind.display_name == kind).Any())
					{
						continue;
					}
					var child = new System.Windows.Controls.TreeViewItem();
					child.Padding = new System.Windows.Thickness(10, 0, 10, 0);
					child.Header = kind;
					tree.Items.Add(child);
				}

				_treeMarket.Items.Add(tree);
			}

			// Sorting by symbol fixes the order of each group, and so the order of grid rows for
			// each variety.
			var contracts = QuerySupport.ContractInfosFromQuotes?.FindAll(x => x.ProductClass == productClass).OrderBy(x => x.Symbol);
			// If quotes hold no contract list, it returns here, before the groups are rebuilt and
			// before extra markets are added.
			if (contracts == null)
			{
				return;
			}
			// Groups are rebuilt from scratch, so any contracts dropped by an earlier
			// TargetSecurity check come back.
			_kindContract.Clear();
			foreach (var contract in contracts)
			{
				KindSelectionContractListItem candidate = new KindSelectionContractListItem();
				candidate.Symbol = contract.Symbol;
				candidate.ContractInfo = contract;
				Flight.Base.VarietyInfo varietyInfo;
				if (!VarietyManager.VarietyInfos.TryGetValue(contract.VarietyCode, out varietyInfo))
				{
					// An unknown variety code skips only this contract.
					continue;
				}
				candidate.Type = varietyInfo.Name;

				// Groups are keyed by variety Name, the same text used as the variety node header,
				// so a tree selection finds its contracts.
				if (_kindContract.ContainsKey(candidate.Type))
				{
					_kindContract[candidate.Type].Add(candidate);
				}
				else
				{
					_kindContract.Add(candidate.Type, new ObservableCollection<KindSelectionContractListItem>() { candidate });
				}
			}

			// 加载拓展市场
			if(extraMarkets != null && extraMarkets.Any())
            {
				// Extra-market nodes go after all exchange nodes.
				LoadExtraMarkets(extraMarkets);
			}

			// The grid is emptied and, in multi product class mode, its columns reset, so rows
			// from the earlier class do not linger.
			if (_tableContract.Rows != null && _tableContract.Rows.Count > 0)
			{
				_tableContract.Rows.Clear();
			}
			_txtContractInfo.Text = "";
			RefreshContractGridColumns();
		}

		/// <summary>
		/// Adds one top-level tree node per extra market, with the market kept in Tag for
		/// OnExtraMarketSelected and ContractGridSelectionChanged.
		/// </summary>
		private void LoadExtraMarkets(Dictionary<Market, string> extraMarkets)
        {
			if (extraMarkets == null || !extraMarkets.Any())
			{
				return;
			}

			foreach(var market in extraMarkets)
            {
				var tree = new TreeViewItem();
				tree.Margin = new System.Windows.Thickness(0, 0, 0, 1);
				tree.Padding = new System.Windows.Thickness(10, 2, 0, 2);
				// The dictionary value is an application resource key; the resource's text becomes
				// the header, and a missing key throws here.
				tree.Header = System.Windows.Application.Current.Resources[market.Value].ToString();
				// These nodes get OnExtraMarketSelected instead of TreeViewItem_Selected and have
				// no children to expand.
				tree.Selected += OnExtraMarketSelected;
				tree.Tag = market.Key;

				_treeMarket.Items.Add(tree);
            }
        }

		/// <summary>
		/// Filled by OnExtraMarketSelected in the same loop that adds grid rows, so row N maps to
		/// item N.
		/// </summary>
		List<Security> _extraSecurityList;
		/// <summary>
		/// 拓展市场选择
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private async void OnExtraMarketSelected(object sender, RoutedEventArgs e)
        {
            // Loads the chosen extra market's securities and their names into the grid, switching
            // the grid to symbol and name columns.
            var baxTreeViewItem = sender as TreeViewItem;
			var theMarket = baxTreeViewItem.Tag as Market;

			// Cleared at once so a row picked while the requests are pending finds no stale
			// security.
			_extraSecurityList.Clear();

			// Asks for the market's whole security list sorted ascending by unusual_type.
			var dataRespV2 = await DataCenterWrap.RequestMarketSecurityListV2(theMarket, 0, 0, QuoteFields.unusual_type, SortOrder.Ascending);
			// A timed-out reply ends the handler here.
			if (dataRespV2.IsTimeOutResponse)
            {
				return;
            }
			MarketListReplyData reply = new MarketListReplyData(dataRespV2);

			// An empty or null list leaves the grid untouched and only clears the info text.
			List<Security> extraSecurities = reply.securities;

			if (extraSecurities != null && extraSecurities.Any())
			{
				// A second request fetches the display name of each security.
				var realReqResult = await DataCenterWrap.RequestRealtimeV2(extraSecurities, new List<QuoteField>() { QuoteFields.security_name });
				RealtimeReplyData shanghaiData = new RealtimeReplyData(realReqResult, new List<QuoteField>() { QuoteFields.security_name });

				if (_tableContract.Rows != null && _tableContract.Rows.Count > 0)
				{
					_tableContract.Rows.Clear();
				}

				// 调整为行情类型
				List<string> visibleCols = new List<string>() { COLUMN_SYMBOL, COLUMN_NAME };
				// Only the symbol and name columns stay visible; all others are collapsed.
				ChangeColumnVisiable(visibleCols);
				ChangeColumnWidth(COLUMN_SYMBOL, 188);
				ChangeColumnWidth(COLUMN_NAME, 190);

				// The loop follows the reply's key order, and rows and _extraSecurityList are
				// filled together so both keep that order.
				foreach (var security in shanghaiData.data.Keys)
				{

					// Cell 0 takes the security code and cell 3 the name, matching the symbol and
					// name positions in _columnConfigs.
					var rowNew = _tableContract.Rows.Add(new object[] { });
					var color = BrushKeys.C1;
					var securityCurrent = shanghaiData.data[security][QuoteFields.full_code] as Security;
					rowNew[0] = new RowValue(securityCurrent.Code.ToString(), color);
					rowNew[3] = new RowValue(shanghaiData.data[security][QuoteFields.security_name].ToString(), color);

					_extraSecurityList.Add(securityCurrent);
				}
				// Selecting the first row makes ContractGridSelectionChanged set SelectedSecurity
				// right away.
				if (_gridContract.Items.Count > 0)
				{
					_gridContract.SelectedIndex = 0;
				}
			}

			// Extra-market rows have no contract details, so the info panel is cleared.
			_txtContractInfo.Text = "";
		}

		/// <summary>
		/// 动态切换子产品类型，显示列调整
		/// </summary>
		private void RefreshContractGridColumns()
        {
			// Only multi product class selectors swap columns between contract and extra-market
			// layouts; other modes keep their fixed columns.
			if (!_isMultiProductClass)
				return;

			// Restores the contract layout after an extra market switched to symbol and name:
			// symbol at 188 and main contract at 190, everything else hidden.
			List<string> elevateCols = new List<string>() { COLUMN_SYMBOL, COLUMN_MAINCONTRACT };
			ChangeColumnWidth(COLUMN_SYMBOL, 188);
			ChangeColumnWidth(COLUMN_MAINCONTRACT, 190);

			ChangeColumnVisiable(elevateCols);
		}
		/// <summary>
		/// Shows each column whose name is in visCols and collapses every other one; for example
		/// {交易代码, 主力合约} over symbol, lots and main contract hides the lots column.
		/// </summary>
		public void ChangeColumnVisiable(List<string> visCols)
		{
			// The config list is the source of names, so a name in visCols with no config is
			// ignored.
			foreach (var colName in _columnConfigs.Select(r => r.Name).ToList())
			{
				if (visCols.Contains(colName))
				{
					ChangeColumnVisiable(_gridContract, _columnConfigs, System.Windows.Visibility.Visible, colName);
					continue;
				}

				ChangeColumnVisiable(_gridContract, _columnConfigs, System.Windows.Visibility.Collapsed, colName);
			}
		}
		/// <summary>
		/// Updates both the configs, read when columns are generated, and any columns already in
		/// the grid, so the setting holds either way.
		/// </summary>
		private void ChangeColumnVisiable(System.Windows.Controls.DataGrid dataGrid, ColumnConfig[] columnConfigs, System.Windows.Visibility visibility, params string[] names)
		{
			// A null grid or config array makes this a no-op.
			if (dataGrid == null || columnConfigs == null)
			{
				return;
			}
			foreach (var config in columnConfigs)
			{
				if (names.Contains(config.Name))
				{
					config.Visibility = visibility;
				}
			}
			foreach (var column in dataGrid.Columns)
			{
				var header = column.Header as DataGridColumnHeader;
				// Trailing ↓ or ↑ characters are trimmed so a header showing a sort mark still
				// matches its name.
				if (names.Contains(header.Content.ToString().TrimEnd('↓', '↑')))
				{
					column.Visibility = visibility;
				}
			}
		}
		/// <summary>
		/// Sets the width in the config and on the first grid column whose header matches; before
		/// columns exist, only the config changes, and it is applied when they are generated.
		/// </summary>
		private void ChangeColumnWidth(string name, int width)
		{
			foreach (var config in _columnConfigs)
			{
				if (config.Name == name)
				{
					config.Width = width;
				}
			}

			// Unlike the visibility helper, the header is compared without trimming sort marks.
			foreach (var column in _gridContract.Columns)
			{
				if ((column.Header as DataGridColumnHeader).Content.ToString() == name)
				{
					column.Width = width;
					return;
				}
			}
		}
		#endregion

		#region UI

		/// <summary>
		/// Chooses panel widths and the column set for the selector type; in each set the left and
		/// right panels add up to 514.
		/// </summary>
		private void SetDataGridColumns(SecuritySelectorType type, ProductClass pClass)
        {
			if (type == SecuritySelectorType.Positioning)
            {
                // OTHERS widens the left panel to 194 and narrows the right to 320, with three
                // columns adding up to 320.
                if (pClass == ProductClass.OTHERS)
                {

                    _panelLeft.Width = 194;
					_panelRight.Width = 320;

                    _columnConfigs = new ColumnConfig[]
                    {
                    new ColumnConfig(){Name = COLUMN_SYMBOL, Width = 150,ColumnType = ColumnType.Text, Horizontal = System.Windows.HorizontalAlignment.Center},
                    new ColumnConfig(){Name = COLUMN_DEFAULT_LOTS, Width = 100,ColumnType = ColumnType.Text, Horizontal = System.Windows.HorizontalAlignment.Center},
                    new ColumnConfig(){Name = COLUMN_MAINCONTRACT, Width = 70,ColumnType = ColumnType.Text, Horizontal = System.Windows.HorizontalAlignment.Center}
                    };
                }
                else
                {
                    // Multi product class mode keeps the lots column but collapses it, leaving
                    // symbol and main contract to share the width.
                    if (_isMultiProductClass)
                    {
						// 隐藏默认手数
                        _panelLeft.Width = 134;
                        _panelRight.Width = 380;

                        _columnConfigs = new ColumnConfig[]
                        {
                            new ColumnConfig(){Name = COLUMN_SYMBOL, Width = 188,ColumnType = ColumnType.Text, Horizontal = System.Windows.HorizontalAlignment.Center},
                            new ColumnConfig(){Name = COLUMN_DEFAULT_LOTS, Width = 126, ColumnType = ColumnType.Text, Horizontal = System.Windows.HorizontalAlignment.Center, Visibility = Visibility.Collapsed},
                            new ColumnConfig(){Name = COLUMN_MAINCONTRACT, Width = 190,ColumnType = ColumnType.Text, Horizontal = System.Windows.HorizontalAlignment.Center}
                        };
                    }
                    else
                    {
						//  '默认下单手数'列尺寸缩窄
                        _panelLeft.Width = 134;
                        _panelRight.Width = 380;

                        _columnConfigs = new ColumnConfig[]
                        {
                            new ColumnConfig(){Name = COLUMN_SYMBOL, Width = 126,ColumnType = ColumnType.Text, Horizontal = System.Windows.HorizontalAlignment.Center},
                            new ColumnConfig(){Name = COLUMN_DEFAULT_LOTS, Width = 126, ColumnType = ColumnType.Text, Horizontal = System.Windows.HorizontalAlignment.Center},
                            new ColumnConfig(){Name = COLUMN_MAINCONTRACT, Width = 126, ColumnType = ColumnType.Text, Horizontal = System.Windows.HorizontalAlignment.Center},
                            new ColumnConfig(){Name = COLUMN_NAME, Width = 190, ColumnType = ColumnType.Text, Horizontal = System.Windows.HorizontalAlignment.Center, Visibility = Visibility.Collapsed}
                        };
                    }
                }
            }
            else if (type == SecuritySelectorType.TargetSecurity)
            {
				// TargetSecurity and RePositionSecurity use two columns, symbol and a name column,
				// written to cells 0 and 1.
				_panelLeft.Width = 134;
				_panelRight.Width = 380;

				_columnConfigs = new ColumnConfig[]
				{
                    new ColumnConfig(){Name = COLUMN_SYMBOL, Width = 126,ColumnType = ColumnType.Text, Horizontal = System.Windows.HorizontalAlignment.Center},
                    new ColumnConfig(){Name = COLUMN_NAME, Width = 252, ColumnType = ColumnType.Text, Horizontal = System.Windows.HorizontalAlignment.Center}
                };
            }
            else if (type == SecuritySelectorType.RePositionSecurity)
            {
				_panelLeft.Width = 134;
				_panelRight.Width = 380;

				_columnConfigs = new ColumnConfig[]
				{
					new ColumnConfig(){Name = COLUMN_SYMBOL, Width = 126,ColumnType = ColumnType.Text, Horizontal = System.Windows.HorizontalAlignment.Center},
					new ColumnConfig(){Name = "合约名称", Width = 252, ColumnType = ColumnType.Text, Horizontal = System.Windows.HorizontalAlignment.Center}
				};
			}
        }
		/// <summary>
		/// Builds the table and grid, then places the tree panel, contract panel, info panel and
		/// empty bottom panel into a grid of two auto columns and three auto rows.
		/// </summary>
		private void InitGridMainLayout()
		{
			this.SetFontSizeKey(Weldalio.UI.FontKeys.Normal);
			InitDataTable();

			// Registered under the DataGridRow type, so it applies as the implicit style for every
			// row in this control.
			System.Windows.Style style = System.Windows.Application.Current.Resources["DataGridRowStyleForVariety"] as System.Windows.Style;
			_gridMain.Resources.Add(typeof(System.Windows.Controls.DataGridRow), style);

			// Both columns and all three rows size to their content, so the fixed panel widths and
			// heights set the control's size.
			_gridMain.AddColumns(new System.Windows.GridLength(1, System.Windows.GridUnitType.Auto), new System.Windows.GridLength(1, System.Windows.GridUnitType.Auto));
			_gridMain.AddRows(new System.Windows.GridLength(1, System.Windows.GridUnitType.Auto), new System.Windows.GridLength(1, System.Windows.GridUnitType.Auto), new System.Windows.GridLength(1, System.Windows.GridUnitType.Auto));

			// 左侧布局
			_txtMarket.Text = " 市场/品种";
			_txtMarket.SetForegroundKey(BrushKeys.DataUnchanged);
			_borderMarket.Child = _txtMarket;
			_panelLeft.AddChildFLight(_borderMarket);

			_borderTreeMarket.Child = _treeMarket;
			_treeMarket.SetBorderBrushKey(Weldalio.UI.BrushKeys.L1);
			_treeMarket.SetBackgroundKey(Weldalio.UI.BrushKeys.F1);
			// Tree selection changes drive grid refills through MarketSelectionChangedHandler.
			_treeMarket.SelectedItemChanged += MarketSelectionChangedHandler;
			_panelLeft.AddChildFLight(_borderTreeMarket);

			// 右侧布局
			_txtContract.Text = " 合约";
			_txtContract.SetForegroundKey(BrushKeys.DataUnchanged);
			_borderContract.Child = _txtContract;
			_panelRight.AddChildFLight(_borderContract);

			_borderGridContract.SetBorderBrushKey(Weldalio.UI.BrushKeys.L1);
			_borderGridContract.Child = _gridContract;
			_gridContract.SelectionChanged += ContractGridSelectionChanged;
			_panelRight.AddChildFLight(_borderGridContract);

			// 开始中间布局
			_txtContractInfoTitle.Text = " 合约简介";
			_txtContractInfoTitle.SetForegroundKey(BrushKeys.DataUnchanged);
			_borderInfoTitle.Child = _txtContractInfoTitle;

			_txtContractInfo.SetForegroundKey(BrushKeys.DataUnchanged);
			_borderInfo.Child = _txtContractInfo;
			_borderInfo.SetBorderBrushKey(Weldalio.UI.BrushKeys.L1);

			_panleMiddle.AddChildFLight(_borderInfoTitle);
			_panleMiddle.AddChildFLight(_borderInfo);

			// The left and right panels share the top row; the info and bottom panels each span
			// both columns below.
			_gridMain.AddChildFLight(_panelLeft, 0, 0, 1, 1);
			_gridMain.AddChildFLight(_panelRight, 1, 0, 1, 1);
			_gridMain.AddChildFLight(_panleMiddle, 0, 1, 2, 1);
			_gridMain.AddChildFLight(_panleBottom, 0, 2, 2, 1);
		}
		/// <summary>
		/// Sets up the read-only, single-selection contract grid and creates one table column per
		/// config, holding RowValue cells.
		/// </summary>
		private void InitDataTable()
		{
			_gridContract.RowHeight = 26;
			_gridContract.ColumnWidth = 126;
			_gridContract.IsReadOnly = true;
			_gridContract.ClipboardCopyMode = DataGridClipboardCopyMode.None;
			_gridContract.AutoGenerateColumns = true;
			_gridContract.SelectionMode = DataGridSelectionMode.Single;
			_gridContract.VerticalScrollBarVisibility = System.Windows.Controls.ScrollBarVisibility.Auto;
			_gridContract.HorizontalScrollBarVisibility = System.Windows.Controls.ScrollBarVisibility.Auto;
			_gridContract.CanUserSortColumns = true;
			// Binding to the DefaultView lets grid sorting change the view order while the table
			// rows keep their order, which the index lookup in ContractGridSelectionChanged relies
			// on.
			_gridContract.ItemsSource = _tableContract.DefaultView;
			// Requires _columnConfigs to be set first; a null array would throw here.
			foreach (var config in _columnConfigs)
			{
				_tableContract.Columns.Add(new System.Data.DataColumn(config.Name, typeof(RowValue)));
			}

			_gridContract.SelectionChanged += ContractGridSelectionChanged;
			_gridContract.AutoGeneratingColumn += GridContract_AutoGeneratingColumn;
		}
		#endregion

		#region virtual
		/// <summary>
		/// Disposes the backing DataTable whatever disposing is.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			_tableContract.Dispose();
		}
		public void Dispose()
		{
			// 不要更改此代码。请将清理代码放入“Dispose(bool disposing)”中。
			this.Dispose(disposing: true);
			// Suppresses finalization for this instance once the table has been disposed.
			System.GC.SuppressFinalize(this);
		}

        #endregion
    }
}
