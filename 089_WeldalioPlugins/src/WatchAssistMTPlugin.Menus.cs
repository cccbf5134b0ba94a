/*
 * Builds the watch-assist plugin's context menu and handles its filter, block-range and
 * display-style events, along with message forwarding, settings loading and JSON export of the
 * visible rows. Clicking a block-range submenu item sets UsePluginBlockSetting, switches the
 * filter to Block, saves settings, may open a modal block editor, and then requests data. The
 * editor writes the chosen blocks back as Base64-encoded JSON, which is the same format
 * ShowBlockSetWindow decodes when it opens. Reads of the shared data lists in
 * get_need_item_data_list and RequestMore happen under _sync, and RequestMore also runs its
 * requests under the _syncUp async lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Weldalio.Context;
using Weldalio.Context.Interface.MCP;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.Plugin.Interface;
using Weldalio.Plugin.Settings;
using Weldalio.Plugins.WatchAssist;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ISecuritySettable = Weldalio.Sdk.ModuleModel.ISecuritySettable;


namespace Weldalio.Plugins
{
	public partial class WatchAssistMTPlugin : MTPluginBase<WatchAssistMTOptions, WatchAssistMTGeneralSettings, WatchAssistMTSecureSettings>, ISecuritySettable, IMiniAppConfig, IWatchAssittoRank, IDisposable, IMcpGetDataInterface, IClawContext
	{
		/// <summary>
		/// Under _sync, each pushed item that EliminateDate does not reject goes to Screen once for
		/// every config entry whose Identity matches the current filter. Screen receives the result
		/// list, so only the items it adds are returned.
		/// </summary>
		private List<WatchAssistItemData> get_need_item_data_list(List<WatchAssistItemData> orginal_push_list)
		{
			lock (_sync)
			{
				List<WatchAssistItemData> list = new List<WatchAssistItemData>();
				foreach (WatchAssistItemData item in orginal_push_list)
				{
					if (!EliminateDate(item))
					{
						foreach (WatchAssistItems filterConfig in WatchAssistsUserConfig.Instance.WatchAssistsConfig.WatchAssistItemes)
						{
							// The enum value is compared by name, so a config's Identity must be
							// exactly a DisplayFilters member name such as "AllMarket".
							if (filterConfig.Identity == CurrentFilter.ToString())
							{
								Screen(list, item, filterConfig);
							}
						}
					}
				}
				// Sort is applied to the input list, not the returned one; the returned list keeps
				// the order in which Screen added items.
				Sort(orginal_push_list);
				return list;
			}
		}

		/// <summary>
		/// Each filter item is tagged with its DisplayFilters value and starts checked only if it
		/// matches CurrentFilter. Four of them share allMarketHelp as their click handler. The
		/// block item gets no click handler and instead hosts the two range subitems.
		/// </summary>
		public override void InitMTPluginContextMenu(ContextMenu contextMenu)
		{
			DockPanel fullMarketHeader = MakeUserMenu("WatchAssist.FullMarket");
			allMarketHelperMenu.Tag = DisplayFilters.AllMarket;
			allMarketHelperMenu.Header = fullMarketHeader;
			allMarketHelperMenu.IsChecked = CurrentFilter == DisplayFilters.AllMarket;
			allMarketHelperMenu.Click += allMarketHelp;
			DockPanel favouriteHeader = MakeUserMenu("WatchAssist.MyFavourite");
			favourteStockHelperMenu.Tag = DisplayFilters.FavourteStock;
			favourteStockHelperMenu.Header = favouriteHeader;
			favourteStockHelperMenu.IsChecked = CurrentFilter == DisplayFilters.FavourteStock;
			favourteStockHelperMenu.Click += allMarketHelp;
			DockPanel currentSecurityHeader = MakeUserMenu("WatchAssist.CurrentSecurity");
			currentStcokHelperMenu.Tag = DisplayFilters.CurrentStcok;
			currentStcokHelperMenu.Header = currentSecurityHeader;
			currentStcokHelperMenu.IsChecked = CurrentFilter == DisplayFilters.CurrentStcok;
			currentStcokHelperMenu.Click += allMarketHelp;
			DockPanel indexHeader = MakeUserMenu("WatchAssist.Index");
			indexHelperMenu.Tag = DisplayFilters.Index;
			indexHelperMenu.Header = indexHeader;
			indexHelperMenu.IsChecked = CurrentFilter == DisplayFilters.Index;
			indexHelperMenu.Click += allMarketHelp;
			DockPanel blockHeader = MakeUserMenu("WatchAssist.Block");
			blockHelperMenu.Tag = DisplayFilters.Block;
			blockHelperMenu.Header = blockHeader;
			blockHelperMenu.IsChecked = CurrentFilter == DisplayFilters.Block;
			MenuItem generalRangeItem = new MenuItem
			{
				Header = "通用设置范围",
				Tag = "WatchAssist.GeneralSettingsRange",
				IsChecked = true
			};
			// The key passed to set_header_text is the same string stored in Tag, which the click
			// and visibility handlers compare against.
			generalRangeItem.set_header_text("WatchAssist.GeneralSettingsRange");
			generalRangeItem.Click += WatchAssistMenuItem_Click;
			// The initial IsChecked is overwritten whenever the item becomes visible, so the check
			// mark follows UsePluginBlockSetting rather than this initializer.
			generalRangeItem.IsVisibleChanged += WatchAssistMenuItem_VisibleChanged;
			MenuItem independentRangeItem = new MenuItem
			{
				Header = "独立设置范围",
				Tag = "WatchAssist.IndependentSettingRange"
			};
			independentRangeItem.set_header_text("WatchAssist.IndependentSettingRange");
			independentRangeItem.Click += WatchAssistMenuItem_Click;
			independentRangeItem.IsVisibleChanged += WatchAssistMenuItem_VisibleChanged;
			blockHelperMenu.Items.Add(generalRangeItem);
			blockHelperMenu.Items.Add(independentRangeItem);
			Separator filterSeparator = new Separator();
			DockPanel miniAssistHeader = MakeUserMenu("WatchAssist.MiniAssist");
			miniHelperMenu.Header = miniAssistHeader;
			miniHelperMenu.Click += MinHelp;
			DockPanel showAmountHeader = MakeUserMenu("WatchAssist.ShowAmount");
			showAmoutOrHandMenu.Header = showAmountHeader;
			showAmoutOrHandMenu.Click += amoutOrHandHelp;
			showAmoutOrHandMenu.IsChecked = CurrentDisplyType == DisplyTypes.Money;
			Separator optionsSeparator = new Separator();
			MenuItem fontStyleItem = new MenuItem();
			// The header is a resource reference, so it follows later resource changes. The item
			// opens the style popup on hover rather than on click.
			fontStyleItem.SetResourceReference(HeaderedItemsControl.HeaderProperty, "WeiTuoDetail.FontStyle");
			fontStyleItem.MouseEnter += DisplayStyleItemMouseEnter;
			fontStyleItem.MouseLeave += DisplayStyleItemMouseLeave;
			DockPanel settingHeader = MakeUserMenu("WatchAssist.Setting");
			screeningMenu.Header = settingHeader;
			screeningMenu.Click += screeningHelp;
			// The order of these adds sets the menu layout: five filters, a separator, the mini,
			// amount and setting items, a separator, then font style.
			MTPluginContextMenu.Items.Add(allMarketHelperMenu);
			MTPluginContextMenu.Items.Add(favourteStockHelperMenu);
			MTPluginContextMenu.Items.Add(currentStcokHelperMenu);
			MTPluginContextMenu.Items.Add(indexHelperMenu);
			MTPluginContextMenu.Items.Add(blockHelperMenu);
			MTPluginContextMenu.Items.Add(filterSeparator);
			MTPluginContextMenu.Items.Add(miniHelperMenu);
			MTPluginContextMenu.Items.Add(showAmoutOrHandMenu);
			MTPluginContextMenu.Items.Add(screeningMenu);
			MTPluginContextMenu.Items.Add(optionsSeparator);
			MTPluginContextMenu.Items.Add(fontStyleItem);
		}

		/// <summary>
		/// Only security messages are forwarded to all businesses; any other message type is
		/// dropped.
		/// </summary>
		public override void CastMessage(PluginMessageArgs args)
		{
			if (args is PluginSecurityArgs)
			{
				PluginsManagerCenter.CastToAllBusinesses(args);
			}
		}

		public override void ReceviceMessage(PluginMessageArgs args)
		{
			if (args is PluginSecurityArgs pluginSecurityArgs)
			{
				Security = pluginSecurityArgs.CastSecurity;
			}
		}

		/// <summary>
		/// Once _isAgainRequest is set, later calls return at once. The first item is taken under
		/// the _sync lock, and the awaited request runs only after that lock is released, because a
		/// C# lock block cannot contain an await.
		/// </summary>
		private async Task RequestMore(int reqCount)
		{
			if (!_isAgainRequest)
			{
				_isAgainRequest = true;
				_requestCount = 0;
				WatchAssistItemData item;
				lock (_sync)
				{
					item = GetCurrentDataList().FirstOrDefault();
				}
				using (await _syncUp.LockAsync())
				{
					await DoAllRequest(reqCount, item);
				}
			}
		}

		private void WatchAssistMenuItem_VisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			if (sender is MenuItem menuItem)
			{
				string rangeTag = menuItem.Tag?.ToString();
				bool isGeneralRange = rangeTag == "WatchAssist.GeneralSettingsRange";
				bool isIndependentRange = rangeTag == "WatchAssist.IndependentSettingRange";
				if (isGeneralRange || isIndependentRange)
				{
					// General is checked when UsePluginBlockSetting is false and independent when
					// it is true, so exactly one of the two shows a check mark.
					menuItem.IsChecked = isGeneralRange ? (!MTOptions.GeneralSettings.UsePluginBlockSetting) : MTOptions.GeneralSettings.UsePluginBlockSetting;
				}
			}
		}

		/// <summary>
		/// A tag matching neither key leaves the flag unchanged, but the filter switch, title
		/// update, save and request still run.
		/// </summary>
		private void WatchAssistMenuItem_Click(object sender, RoutedEventArgs e)
		{
			bool openBlockEditor = false;
			if (sender is MenuItem menuItem)
			{
				string rangeTag = menuItem.Tag?.ToString();
				if (!(rangeTag == "WatchAssist.GeneralSettingsRange"))
				{
					if (rangeTag == "WatchAssist.IndependentSettingRange")
					{
						MTOptions.GeneralSettings.UsePluginBlockSetting = true;
						openBlockEditor = true;
					}
				}
				else
				{
					MTOptions.GeneralSettings.UsePluginBlockSetting = false;
				}
				SetScreenMenuItemIsCheck();
				CurrentFilter = DisplayFilters.Block;
				blockHelperMenu.IsChecked = CurrentFilter == DisplayFilters.Block;
				// The title reads as the plugin name followed by the filter name in full-width
				// parentheses. _menuKeys must hold an entry for Block, or the indexer throws.
				MTPluginTitleBar.TitleLabel.Content = Languages.GetCurrentLanguageText("短线精灵", fontBold: false, isNeedConvert: false) + "（" + Languages.GetCurrentLanguageText(_menuKeys[CurrentFilter], fontBold: false, isNeedConvert: false) + "）";
				SaveSettings();
				if (openBlockEditor)
				{
					// ShowDialog blocks until the editor closes, so its Closed handler has already
					// stored the block JSON before DoRequest runs.
					ShowBlockSetWindow();
				}
				DoRequest();
			}
		}

		private void ShowBlockSetWindow()
		{
			List<WatchAssistBlockConfig> list = new List<WatchAssistBlockConfig>();
			string blockJson = string.Empty;
			// Saved blocks are loaded only in independent mode. Otherwise the editor gets an empty
			// string and the list starts empty.
			if (MTOptions.GeneralSettings.UsePluginBlockSetting)
			{
				if (!string.IsNullOrEmpty(MTOptions.GeneralSettings.BlockEditJsonString))
				{
					// The stored value is Base64 of UTF-8 JSON. If it deserializes to null, the
					// empty list is kept.
					byte[] bytes = Convert.FromBase64String(MTOptions.GeneralSettings.BlockEditJsonString);
					blockJson = Encoding.UTF8.GetString(bytes);
					List<WatchAssistBlockConfig> savedBlocks = JsonConvert.DeserializeObject<List<WatchAssistBlockConfig>>(blockJson);
					if (savedBlocks != null)
					{
						list = savedBlocks;
					}
				}
				else
				{
					blockJson = "[]";
				}
			}
			WatchAssistPlateEdit watchAssistPlateEdit = new WatchAssistPlateEdit(blockJson);
			// When state is true the block is appended without a duplicate check. When it is false
			// only the first entry with a matching BlockId is removed.
			watchAssistPlateEdit.ChooseBlock += delegate(string tag, string blockName, bool state, string type)
			{
				if (state)
				{
					list.Add(new WatchAssistBlockConfig
					{
						BlockId = tag,
						Name = blockName,
						Type = type
					});
				}
				else
				{
					WatchAssistBlockConfig watchAssistBlockConfig = list.FirstOrDefault((WatchAssistBlockConfig p) => p.BlockId == tag);
					if (watchAssistBlockConfig != null)
					{
						list.Remove(watchAssistBlockConfig);
					}
				}
			};
			WeldalioWindow weldalioWindow = new WeldalioWindow(false, false)
			{
				Height = 400.0,
				Width = 450.0,
				Content = watchAssistPlateEdit,
				Topmost = true,
				WindowStartupLocation = WindowStartupLocation.CenterScreen,
				ResizeMode = ResizeMode.NoResize,
				Resources = base.Resources,
				Title = Languages.GetCurrentLanguageText("短线精灵板块编辑", fontBold: false, isNeedConvert: false)
			};
			weldalioWindow.HideMaxAndMinBtn();
			weldalioWindow.EnableEscapeQuit();
			weldalioWindow.PreviewMouseDown += delegate
			{
				(weldalioWindow.Content as UIElement).Focus();
			};
			// On close, the list goes into the static WatchAssistPlateEdit.config, which all
			// instances share, and is re-encoded into BlockEditJsonString as UTF-8 JSON in Base64.
			weldalioWindow.Closed += delegate
			{
				WatchAssistPlateEdit.config = list;
				string s = JsonConvert.SerializeObject(WatchAssistPlateEdit.config);
				string blockEditJsonString = Convert.ToBase64String(Encoding.UTF8.GetBytes(s));
				MTOptions.GeneralSettings.BlockEditJsonString = blockEditJsonString;
			};
			weldalioWindow.SetTitleContentByKey("WatchAssist.PlateEdit");
			weldalioWindow.ShowDialog();
		}

		private void DisplayStyleItemMouseLeave(object sender, MouseEventArgs e)
		{
			// If _displayStylePopupBorder is null, the comparison yields null, which is not equal
			// to false, so the popup stays open.
			if (!(_displayStyleSelectorPopup == null) && _displayStylePopupBorder?.IsMouseOver == false)
			{
				_displayStyleSelectorPopup.IsOpen = false;
			}
		}

		/// <summary>
		/// The setter saves, then sets _rowHeight to the height of a sample glyph at the new size
		/// plus 2. For example, a glyph height of 16 gives a row height of 18. It then re-lays out
		/// the panel and refreshes.
		/// </summary>
		public double FontSize
		{
			get
			{
				return MTOptions.GeneralSettings.FontSize;
			}
			set
			{
				MTOptions.GeneralSettings.FontSize = value;
				SaveSettings();
				_rowHeight = Weldalio.UI.Theme.Fonts.MakeFormattedText("国", System.Windows.Media.Brushes.White, FontSize).Height + 2.0;
				ReSizePanel(_mainPanel.ActualWidth, _mainPanel.ActualHeight);
				OnRefreshPanel();
			}
		}

		public override PluginSettings TryLoadSettings()
		{
			PluginSettings pluginSettings = base.TryLoadSettings();
			// When the base load returns null, settings come from the default serialized file path
			// and MTOptions is rebuilt from them.
			if (pluginSettings == null)
			{
				pluginSettings = this.DefaultTryLoadSettings(this.SystemDefaultGetSerializeSettingsFilePath());
				MTOptions = new WatchAssistMTOptions(pluginSettings);
			}
			return pluginSettings;
		}

		private void OnOutsideMouseDown(object s, MouseButtonEventArgs e)
		{
			// Clicks that land outside _wrapMainPanel are treated as the plugin losing focus.
			if (!_wrapMainPanel.IsMouseOver)
			{
				WatchAssistMTPlugin_LostFocus();
			}
		}

		private void NewestDataOnTopItem_MouseDown(object sender, MouseButtonEventArgs e)
		{
			// IsReverse set to true means newest on top; GetDataToMcpServiceAsync uses it to map
			// display rows to list indexes.
			IsReverse = true;
			_newestDataOnTopRadioButton.IsChecked = true;
			_refreshPanel?.Invoke();
		}

		private void NewestDataOnBottomItem_MouseDown(object sender, MouseButtonEventArgs e)
		{
			IsReverse = false;
			_newestDataOnBottomRadioButton.IsChecked = true;
			_refreshPanel?.Invoke();
		}

		private void DisplayStylePopupBorder_MouseLeave(object sender, MouseEventArgs e)
		{
			// The popup closes when the border is null or the mouse is not over it.
			if (_displayStylePopupBorder?.IsMouseOver != true)
			{
				_displayStyleSelectorPopup.IsOpen = false;
			}
		}

		public string ComponentName { get; set; }

		/// <summary>
		/// The GUID is created on first read and then stays the same for this instance.
		/// </summary>
		public string ComponentId
		{
			get
			{
				if (_componentId == null)
				{
					_componentId = Guid.NewGuid().ToString();
				}
				return _componentId;
			}
		}

		public bool IsCanVisble => IsVisible;

		/// <summary>
		/// The loop walks up to _viewCount rows, capped by _panelesList.Count. Row i maps to index
		/// firstIndex+i, or count-1-firstIndex-i when reversed: with count 10, firstIndex 2 and i
		/// 0, reversed gives index 7. Indexes outside 0..count-1 are skipped.
		/// </summary>
		public async Task<JArray> GetDataToMcpServiceAsync(string moduleName = "kline", bool includeDataConfig = false, bool includeCurrentData = false)
		{
			JArray result = new JArray();
			List<WatchAssistItemData> dataList = GetCurrentDataList();
			if (dataList != null)
			{
				int count = dataList.Count;
				int firstIndex = _FirstIndex;
				for (int i = 0; i < _viewCount && i < _panelesList.Count; i++)
				{
					int index = IsReverse ? count - 1 - firstIndex - i : firstIndex + i;
					if (index < count && index >= 0)
					{
						WatchAssistItemData data = dataList[index];
						// A bad or null security is written as the string "null". The microsecond
						// timestamp is shown as HH:mm:ss.
						Security security = Security.FromString(data.FullCode);
						string dateTime = WeldalioHelper.ConvertMicroSecondsStampToDateTime(data.TimeStamp).ToString("HH:mm:ss");
						string volume = GetStringNumber(data.UnusualName, data.Number, data.Price, data.Gains);
						result.Add(new JObject
						{
							["security"] = Security.IsNullOrBad(security) ? "null" : security.ToString(),
							["dateTime"] = dateTime,
							["name"] = data.Name,
							["unusualName"] = data.UnusualName,
							["volumeVol"] = volume
						});
					}
				}
			}
			return result;
		}

		public async Task<Dictionary<string, object>> GetPluginContext()
		{
			return new Dictionary<string, object>
			{
				["ComponentId"] = ComponentId,
				["ComponentName"] = "短线精灵"
			};
		}

		/// <summary>
		/// This static list is shared by every plugin instance.
		/// </summary>
		public static List<Security> newStockSecurity { get; set; } = new List<Security>();

		private class MarketRequestInfo
		{
			public Market Market;

			public int AdditionalCount;

			/// <summary>
			/// The timestamp is nullable, so a request can carry no timestamp.
			/// </summary>
			public long? Timestamp;
		}

		public class WatchAssistItemDataCompare : IComparer<WatchAssistItemData>
		{
			/// <summary>
			/// Orders items by ascending TimeStamp; a null item makes the comparison throw.
			/// </summary>
			public int Compare(WatchAssistItemData x, WatchAssistItemData y)
			{
				return x.TimeStamp.CompareTo(y.TimeStamp);
			}
		}
	}
}
