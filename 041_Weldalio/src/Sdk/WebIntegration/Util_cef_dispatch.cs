/*
 * Bridges the grid-header UI in the embedded browser page and the desktop's column-scheme
 * managers. The public page calls read the HeadSchemeInfo stored as the browser's user_data, ask
 * list_head_scheme_manager for schemes or field definitions, serialize them to JSON, and answer
 * through the page's "success" or "error" callback. GetIDDtosFromJsObject works in the other
 * direction: it turns one column object sent by the page into an IDDtos, reusing matching columns
 * where it can. The static helpers handle conversions and lookups. Shared state includes the
 * per-id unsupported-header cache, a static callback dictionary keyed by string, and a concurrent
 * map from strategy subscriptions to Guids.
 */
using CefSharp;
using Weldalio.Core;
using Weldalio.Core.DataModel;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.Sdk.Datas.Telsatix;
using Weldalio.Sdk.Misc;
using Weldalio.Table.BaseModel;
using Weldalio.UGC.Service;
using Weldalio.UI;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Web;
using System.Windows;

namespace Weldalio.Sdk.WebIntegration
{
	internal partial class Util_cef_dispatch : base_cef_dispatch
	{
		/// <summary>
		/// Property keys shared by page column objects and WebFieldInfo; they must match the names
		/// the page sends and reads.
		/// </summary>
		private const string _schemeId = "schemeId";
		private const string _fieldType = "fieldType";
		private const string _dataId = "data_id";
		private const string _tracesourceFlgString = "tracesource_flag";
		private const string _name = "name";
		private const string _id = "id";
		private const string _width = "width";
		// is index_name
		private const string _indexName = "index_name";
		private const string _showName = "show_name";
		// 表头名
		private const string _displayName = "display_name";
		private const string _timestamp = "timestamp";
		private const string _index = "index";
		private const string _chunk = "chunk";
		// 是展示方式, detail / more
		private const string _showType = "show_type";
		// PartitionConfiguration
		private const string _partitionConfiguration = "partition_configuration";
		// ColorConfiguration
		private const string _colorConfiguration = "color_configuration";
		// ShowMark
		private const string _showMark = "show_mark";


		private System.Windows.Threading.DispatcherOperation _dispatcherOperation;
		private CefWinformBrowser _cefWinform;
		private System.Windows.Controls.ContextMenu StockBlockMenu;
		private string _requestSource = null;

		/// <summary>
		/// Keyed by the id string given to ClearFilters; clearing empties an entry's filter lists
		/// but keeps the entry itself.
		/// </summary>
		private Dictionary<string, UnSupportHeadCache> _unSupportHeadCache = new Dictionary<string, UnSupportHeadCache>();

		public override string name => "Util";

		public Util_cef_dispatch(CefWinformBrowser webbrowser)
			: base(webbrowser)
		{

		}

		/// <summary>
		/// Copies a column into webInfo for the page. FieldName fills id-related name, show,
		/// display and index names alike, and fieldType is always written as hq. Missing
		/// DataAPIData or attribute values become empty strings, and win_size becomes 0. Because
		/// GetIDDtosFromJsObject forces the DataAPI branch whenever data_api_code is non-empty,
		/// such a column reads back as DataAPI despite the hq fieldType.
		/// </summary>
		private static void FillDataApiWebInfo(WebFieldInfo webInfo, IDDtos item, string id)
		{
			webInfo[_id] = id;
			webInfo[_name] = item.FieldName;
			webInfo[_showName] = item.FieldName;
			webInfo[_displayName] = item.FieldName;
			webInfo[_indexName] = item.FieldName;
			webInfo[_width] = item.WeldalioWidth;
			webInfo[_fieldType] = IDDtosTypes.hq.ToString();

			webInfo[DataAPIPropertyNames.data_api_code] = item.DataAPIData?.DataAPICode ?? string.Empty;
			webInfo[DataAPIPropertyNames.related_index_code] = item.DataAPIData?.DataAPIAttribute?.RelatedIndexCode ?? string.Empty;
			webInfo[DataAPIPropertyNames.win_start_timestamp] = item.DataAPIData?.DataAPIAttribute?.WinStartTimestamp ?? string.Empty;
			webInfo[DataAPIPropertyNames.currency] = item.DataAPIData?.DataAPIAttribute?.Currency ?? string.Empty;
			webInfo[DataAPIPropertyNames.data_auth] = item.DataAPIData?.DataAPIAttribute?.DataAuth ?? string.Empty;
			webInfo[DataAPIPropertyNames.relation_type] = item.DataAPIData?.DataAPIAttribute?.RelationType ?? string.Empty;
			webInfo[DataAPIPropertyNames.relation_code] = item.DataAPIData?.DataAPIAttribute?.RelationCode ?? string.Empty;
			webInfo[DataAPIPropertyNames.level] = item.DataAPIData?.DataAPIAttribute?.Level ?? string.Empty;
			webInfo[DataAPIPropertyNames.win_size] = item.DataAPIData?.DataAPIAttribute?.WinSize ?? 0;
		}
		/// <summary>
		/// An unknown id does nothing, and null filter lists are skipped.
		/// </summary>
		void ClearFilters(string id)
		{
			if (_unSupportHeadCache.TryGetValue(id, out var cache))
			{
				cache.FilterIDDtos?.Clear();
				cache.FilterFieldsIndex?.Clear();
			}
		}
		/// <summary>
		/// IsCurrent is an int flag for the page: 1 only when dto.ID equals selectScheme, otherwise
		/// 0.
		/// </summary>
		private static WebSchemeItem GetWebScheme(SchemeDto dto, string selectScheme)
		{
			int isCurrent = dto.ID == selectScheme ? 1 : 0;

			return new WebSchemeItem()
			{
				SchemeName = dto.Name,
				SchemeId = dto.ID,
				SourceId = dto.SourceId,
				SourceType = dto.SourceType,
				IsCurrent = isCurrent
			};
		}

		/// <summary>
		/// A scheme that is missing or is the default always reports Enabled; only user schemes
		/// report their stored preview state.
		/// </summary>
		private static SchemePreviewStates GetSchemeStatus(string schemeId)
		{
			SchemeDto scheme = list_head_scheme_manager.instance.GetSchemeById(schemeId);
			if (scheme == null || scheme.IsDefault)
			{
				return SchemePreviewStates.Enabled;
			}
			return scheme.SchemePreviewState;
		}

		/// <summary>
		/// Picks the column source by board type. The strategy stock pool tries block items, then
		/// default block items, then system definitions, falling through whenever the previous
		/// result is null or empty. Self-stock falls back only on null, so an empty list is
		/// returned as it is. Other boards use the board-type name when the manager holds it, else
		/// the identity.
		/// </summary>
		private static List<IDDtos> GetSchemeDetails(string schemeId, HeadSchemeInfo info)
		{
			List<IDDtos> items;
			if (info.Identity.BoardType == GridBoardTypes.local_strategy_type)
			{
				// Uses LocalStrategyManager's current block id, not schemeId or info.BlockId.
				items = (LocalStrategyManager.Instanse.GetBlockScheme(LocalStrategyManager.Instanse.CurrentBlockId));
			}
			else if (info.Identity.BoardType == GridBoardTypes.strategy_stock_pool_type)
			{
				items = list_head_scheme_manager.instance.GetBlockItems(info.BlockId);
				if (items == null || !items.Any())
				{
					items = list_head_scheme_manager.instance.GetDefaultBlockItems(info.BlockId);
				}

				if (items == null || !items.Any())
				{
					items = list_head_scheme_manager.instance.GetSystemItemsDefs(info.Identity.BoardType.Value);
				}
			}
			else if (info.Identity.BoardType == GridBoardTypes.selfstock_type)
			{
				items = list_head_scheme_manager.instance.GetItemsDefs(schemeId);
				if (items == null)
				{
					items = list_head_scheme_manager.instance.GetItemsSystemDefs(GridBoardTypes.selfstock_type);
				}
			}
			else if (info.Identity.BoardType == GridBoardTypes.block_sameCol_type)
			{
				items = BlockSameHeaderManager.Instance.GetUserOrSystemSchemeById(info.Identity.HeadGroupUniqueID);
			}
			else
			{
				if (list_head_scheme_manager.instance.IsContains(info.Identity.BoardType.ToString()))
				{
					items = list_head_scheme_manager.instance.GetItemsDefs(info.Identity.BoardType.ToString());
				}
				else
				{
					items = list_head_scheme_manager.instance.GetItemsDefs(info.Identity);
				}
			}

			return items;
		}

		/// <summary>
		/// Turns one column object from the page into an IDDtos. Existing entries in dtos are
		/// reused or updated where they match, and newly created TelsaTix ids are appended to info
		/// when it is not null.
		/// </summary>
		private static IDDtos GetIDDtosFromJsObject(object jsObj, HashSet<IDDtos> dtos, ModifiedSchemeInfo info)
		{
			IDDtos dto = new IDDtos();

			// The branches below index dir directly, so the page object is expected to be a
			// dictionary carrying id, width, name and the other keys its type needs.
			System.Collections.Generic.IDictionary<string, object> dir = jsObj as System.Collections.Generic.IDictionary<string, object>;
			var type = cefWebCenter.get_instance().getStringProperty(jsObj, _fieldType);

			string dataApiCode = cefWebCenter.get_instance().getStringProperty(jsObj, DataAPIPropertyNames.data_api_code);
			// A non-empty data_api_code overrides whatever fieldType the page sent and routes the
			// column to the DataAPI branch.
			if (!string.IsNullOrEmpty(dataApiCode))
			{
				type = IDDtosTypes.DataAPI.ToString();
			}

			if (type == IDDtosTypes.hq.ToString())
			{
				// The page id is mapped through GetId; if it does not parse, dto.ID keeps its
				// default.
				if (int.TryParse(dir[_id].ToString(), out int id))
				{
					dto.ID = list_head_scheme_manager.instance.GetId(id);
				}
				IDDtos tmp = dtos?.FirstOrDefault(d => d.ID == dto.ID);
				// A matching existing column is returned as is, with only its width refreshed; its
				// name is not changed. The width cast needs a boxed int. For example, 0 gives 90
				// and 120 gives 120.
				if (tmp != null)
				{
					tmp.WeldalioWidth = (int)dir[_width] == 0 ? 90 : (int)dir[_width];
					return tmp;
				}

				dto.FieldName = dir[_name].ToString();
				dto.WeldalioWidth = (int)dir[_width] == 0 ? 90 : (int)dir[_width];
				// Width keeps the raw value, even 0, while WeldalioWidth falls back to 90.
				dto.Width = (double)(int)dir[_width];
				dto.Type = IDDtosTypes.hq;
			}
			else if (type == IDDtosTypes.iwc.ToString())
			{
				// An empty id gets a fresh id from IwencaiIdManager. A non-empty id that does not
				// parse yields 0, because TryParse overwrites id on failure.
				var idStr = dir[_id].ToString();
				var id = -1;
				if (string.IsNullOrEmpty(idStr))
				{
					id = Weldalio.Core.IwencaiIdManager.CreateId();
				}
				else
				{
					int.TryParse(dir[_id].ToString(), out id);
				}
				if (id != -1)
				{
					dto.ID = id;
					dto.Type = IDDtosTypes.iwc;
					var tmp = dtos?.FirstOrDefault(d => d.ID == id && d.Type == IDDtosTypes.iwc);

					// For a known column, a new dto is built on a Copy() of the existing data
					// instead of returning the existing entry. This path sets no width, and
					// FieldName only when display_name is present.
					if ((tmp != null) && (tmp.IWenCaiData != null))
					{
						dto.IWenCaiData = tmp.IWenCaiData.Copy();

						// 获取HTTP headers表头，当动态修改列名时，web页面发送HTTP headers的displayName是修改后的
						string displayName = cefWebCenter.get_instance().getStringProperty(jsObj, _displayName);
						if (!string.IsNullOrEmpty(displayName))
						{
							dto.IWenCaiData.ShowName = displayName;
							dto.FieldName = displayName;

							if (dto.RelatedObj is IwencaiField field)
							{
								field.DisplayName = displayName;
							}
						}
					}
					else
					{
						// For a new column, each property is taken only when the page sends a
						// non-empty value. The width is fixed at 90 whatever the page sends.
						dto.IWenCaiData = new IWenCaiData();

						string displayName = cefWebCenter.get_instance().getStringProperty(jsObj, _displayName);
						if (!string.IsNullOrEmpty(displayName))
						{
							dto.IWenCaiData.ShowName = displayName;
							dto.FieldName = displayName;
						}

						string timeStamp = cefWebCenter.get_instance().getStringProperty(jsObj, _timestamp);
						if (!string.IsNullOrEmpty(timeStamp))
						{
							dto.IWenCaiData.TimeStamp = timeStamp;
						}
						string indexName = cefWebCenter.get_instance().getStringProperty(jsObj, _indexName);
						if (!string.IsNullOrEmpty(indexName))
						{
							dto.IWenCaiData.IndexShowName = indexName;
							dto.IWenCaiData.Name = indexName;
						}

						string chunk = cefWebCenter.get_instance().getStringProperty(jsObj, _chunk);
						if (!string.IsNullOrEmpty(chunk))
						{
							dto.IWenCaiData.Chunk = chunk;
						}

						string singleIndex = cefWebCenter.get_instance().getStringProperty(jsObj, _index);
						if (!string.IsNullOrEmpty(singleIndex))
						{
							// An index that does not parse sets ChunkIndex to 0.
							_ = int.TryParse(singleIndex, out int newIdx);
							dto.IWenCaiData.ChunkIndex = newIdx;
						}
						string flg = cefWebCenter.get_instance().getStringProperty(jsObj, _tracesourceFlgString);
						if (!string.IsNullOrEmpty(flg))
						{
							var b = false;
							bool.TryParse(flg, out b);
							// Assigns rather than ORs: true gives 4, the same bit the TelsaTix
							// branch sets with 1 << 2, and false or unparsable text gives 0.
							dto.IWenCaiData.Option = b ? 4 : 0;
						}

						string unit = cefWebCenter.get_instance().getStringProperty(jsObj, "unit");
						if (!string.IsNullOrEmpty(unit))
						{
							dto.IWenCaiData.Unit = unit;
						}

						dto.WeldalioWidth = 90;
						// Built last so the field sees all the values filled in above.
						dto.RelatedObj = dto.ToIWenCaiField();
					}
				}
			}
			else if (type == IDDtosTypes.telsatix.ToString())
			{
				// data_id is read before the id check, so both the new and existing paths expect
				// the key.
				var paramDataId = dir[_dataId].ToString();
				// A TelsaTix column whose id does not parse as an int is new: it gets a fresh id, and
				// the id/data_id pair is recorded in info so the caller can map the page's data id
				// to it. A parsable id is looked up among the existing columns instead.
				if (!int.TryParse(dir[_id].ToString(), out int telsatixId))
				{
					telsatixId = Weldalio.Core.IwencaiIdManager.CreateId();
					info?.list.Add(new ModifiedSchemeItemInfo() { Id = telsatixId.ToString(), DataId = paramDataId });
					dto.ID = telsatixId;
					dto.TelsaTixData = new TelsaTixData();

					var showName = dir[_showName].ToString();

					dto.TelsaTixData.ShowName = showName;
					dto.WeldalioWidth = (int)dir[_width] == 0 ? 90 : (int)dir[_width];
					dto.TelsaTixData.IndexName = dir[_indexName].ToString();
					dto.TelsaTixData.DataId = paramDataId;
					dto.TelsaTixData.TimeStamp = cefWebCenter.get_instance().getStringProperty(jsObj, _timestamp);
					var telsatixType = cefWebCenter.get_instance().getStringProperty(jsObj, "type");
					// A missing type is stored as an empty string, never null.
					if (string.IsNullOrEmpty(telsatixType))
					{
						telsatixType = string.Empty;
					}
					dto.TelsaTixData.Type = telsatixType;

					var flgBool = false;
					// These flags count only when the page sends real booleans; a string such as
					// "true" sets nothing.
					if (dir.TryGetValue(_tracesourceFlgString, out var flg) && flg != null)
					{
						if (flg is bool)
						{
							flgBool = (bool)flg;
							if (flgBool)
							{
								dto.TelsaTixData.Option |= 1 << 2;
							}
						}

					}
					//展示方式 台前调用整理
					if (dir.TryGetValue(_showType, out var showType) && showType != null)
					{
						// Compared in lower case, so "Detail" and "DETAIL" both set the detail
						// bit; any other value sets neither style bit.
						var showTypeString = showType.ToString().ToLower();
						if (showTypeString == "detail")
						{
							dto.TelsaTixData.Option |= (int)TelsaTixDataOption.DetailShowStyle;
						}
						else if (showTypeString == "more")
						{
							dto.TelsaTixData.Option |= (int)TelsaTixDataOption.MoreShowStyle;
						}
					}

					//是否识别指标来源的伏羲模型
					if (dir.TryGetValue(_partitionConfiguration, out var partitionConfiguration) && partitionConfiguration != null)
					{
						var partitionConfigurationBool = false;
						if (partitionConfiguration is bool)
						{
							partitionConfigurationBool = (bool)partitionConfiguration;
							if (partitionConfigurationBool)
							{
								dto.TelsaTixData.Option |= (int)TelsaTixDataOption.PartitionConfiguration;
							}
						}
					}

					if (dir.TryGetValue(_colorConfiguration, out var colorConfiguration) && colorConfiguration != null)
					{
						var colorConfigurationBool = false;
						if (colorConfiguration is bool)
						{
							colorConfigurationBool = (bool)colorConfiguration;
							if (colorConfigurationBool)
							{
								dto.TelsaTixData.Option |= (int)TelsaTixDataOption.ColorConfiguration;
							}
						}
					}

					if (dir.TryGetValue(_showMark, out var showMark) && showMark != null)
					{
						var showMarkBool = false;
						if (showMark is bool)
						{
							showMarkBool = (bool)showMark;
							if (showMarkBool)
							{
								dto.TelsaTixData.Option |= (int)TelsaTixDataOption.DetailShowMark;
							}
						}
					}

					dto.TelsaTixData.Unit = cefWebCenter.get_instance().getStringProperty(jsObj, "unit");

					dto.TelsaTixData.DisplayName = cefWebCenter.get_instance().getStringProperty(jsObj, _displayName);
					// The expected name is show_name, or show_name followed by the timestamp in
					// brackets when a timestamp exists; for example, "X" with "T1" gives "X[T1]".
					// A display_name that differs, such as a renamed column, clears the detail and
					// more style bits and keeps the other bits.
					if ((string.IsNullOrEmpty(dto.TelsaTixData.TimeStamp) ? showName : showName + "[" + dto.TelsaTixData.TimeStamp + "]") != dto.TelsaTixData.DisplayName)
					{
						var moreOrDetailOption = ~((int)TelsaTixDataOption.DetailShowStyle | (int)TelsaTixDataOption.MoreShowStyle);
						dto.TelsaTixData.Option &= moreOrDetailOption;
					}

					// FieldName follows DisplayName, which is null when the page omits
					// display_name.
					dto.FieldName = dto.TelsaTixData.DisplayName;
					// The id is passed as uint to build the grid field.
					dto.RelatedObj = dto.TelsaTixData.ToTelsatixField((uint)telsatixId);
				}
				else
				{
					// An id that is not among the existing columns (or no columns at all) gives a new
					// column with that id.
					dto = dtos?.FirstOrDefault(d => d.ID == telsatixId && d.Type == IDDtosTypes.telsatix) ?? new IDDtos { ID = telsatixId };

					// 通过callback接口的方式获取表头
					// targetDetail未展示的数据，在web上动态修改时，callback接口传回的displayName是修改后的
					// 增加的单个词条是修改前的（show_name少了伏羲元数据的时间戳[]），还是可以通过id方式去table中查找到
					string fuName = cefWebCenter.get_instance().getStringProperty(jsObj, _displayName);
					// An existing column is updated only when the display name differs; the bound
					// TelsatixField is kept in step so the grid shows the new name and options.
					if (dto != null && dto.TelsaTixData != null && dto.TelsaTixData.DisplayName != fuName)
					{
						dto.TelsaTixData.DisplayName = fuName;
						dto.FieldName = fuName;

						var clearOption = ~((int)TelsaTixDataOption.DetailShowStyle | (int)TelsaTixDataOption.MoreShowStyle);
						dto.TelsaTixData.Option &= clearOption;

						if (dto.RelatedObj is TelsatixField field)
						{
							field.Option = dto.TelsaTixData.Option;
							field.DisplayName = dto.TelsaTixData.DisplayName;
						}
					}
				}

				// Set on both paths. A column not found in dtos leaves here with only ID and Type,
				// since its TelsaTixData is null and the update is skipped.
				dto.Type = IDDtosTypes.telsatix;
			}
			else if (type == IDDtosTypes.DataAPI.ToString())
			{
				// An id that does not parse becomes 0. A match needs the same type, id and DataAPI
				// code, and a matched column gets both its width and name refreshed, unlike hq.
				int.TryParse(dir[_id].ToString(), out int id);
				IDDtos tmp = dtos?.FirstOrDefault(d => (d.Type == IDDtosTypes.DataAPI) && (d.ID == id) && ((string)d.DataAPIData?.DataAPICode == dataApiCode));
				if (tmp != null)
				{
					tmp.WeldalioWidth = (int)dir[_width] == 0 ? 90 : (int)dir[_width];
					tmp.FieldName = dir[_name].ToString();
					return tmp;
				}

				dto.ID = id;
				dto.FieldName = dir[_name].ToString();
				dto.WeldalioWidth = (int)dir[_width] == 0 ? 90 : (int)dir[_width];
				// As in the hq branch, Width keeps the raw page value while WeldalioWidth falls
				// back to 90.
				dto.Width = (double)(int)dir[_width];
				dto.Type = IDDtosTypes.DataAPI;
				dto.DataAPIData = new DataAPIData()
				{
					DataAPICode = dataApiCode,
					DataAPIAttribute = new DataAPIAttribute()
					{
						RelatedIndexCode = cefWebCenter.get_instance().getStringProperty(jsObj, DataAPIPropertyNames.related_index_code),
						WinStartTimestamp = cefWebCenter.get_instance().getStringProperty(jsObj, DataAPIPropertyNames.win_start_timestamp),
						Currency = cefWebCenter.get_instance().getStringProperty(jsObj, DataAPIPropertyNames.currency),
						DataAuth = cefWebCenter.get_instance().getStringProperty(jsObj, DataAPIPropertyNames.data_auth),
						RelationType = cefWebCenter.get_instance().getStringProperty(jsObj, DataAPIPropertyNames.relation_type),
						RelationCode = cefWebCenter.get_instance().getStringProperty(jsObj, DataAPIPropertyNames.relation_code),
						Level = cefWebCenter.get_instance().getStringProperty(jsObj, DataAPIPropertyNames.level)
					}
				};

				// Any value whose text parses as an int is accepted, so numbers and numeric
				// strings both work; otherwise WinSize keeps its default.
				if (dir.TryGetValue(DataAPIPropertyNames.win_size, out var winSizeObj) &&
					winSizeObj != null &&
					int.TryParse(winSizeObj.ToString(), out int winSize))
				{
					dto.DataAPIData.DataAPIAttribute.WinSize = winSize;
				}
			}
			else
			{
				// An unsupported type is logged and a blank dto is still returned, not null.
				Logger.Error($"GetIDDtosFromJsObject:can not supported the fieldtype named {type}!", true);
			}

			return dto;
		}
		
		/// <summary>
		/// web-ui表格，获取当前Grid选择的方案列表，可能是自选股的方案，可能是网页自定义的方案
		/// </summary>
		/// <param name="jsParam"></param>
		public void getCurSchemeList(object jsParam)
		{
			// Without a HeadSchemeInfo on the browser, only the error callback is called.
			HeadSchemeInfo info = m_CefWinformBrowser.user_data as HeadSchemeInfo;
			if (info != null)
			{
				IJavascriptCallback successCallback = cefWebCenter.get_instance().getCallbackProperty(jsParam, "success");
				string selectSchemeId = info.Identity.HeadGroupUniqueID;

				if (info.Identity.BoardType == GridBoardTypes.selfstock_type)
				{
					// Self-stock boards list the user's schemes that pass IsSelfStockBoardType,
					// and the current one is marked by matching HeadGroupUniqueID. A null or empty
					// list is sent as an empty string, not "[]".
					var list = list_head_scheme_manager.instance.GetUserComm()?.Schemes?.Where(scheme =>
						list_head_scheme_manager.instance.IsSelfStockBoardType(scheme.ID)
					);

					string state = string.Empty;
					if (list != null && list.Any())
					{
						state = JsonSerializer.Serialize(list.Select(sc => GetWebScheme(sc, selectSchemeId)));
					}
					// A null or disposed callback is skipped silently. ExecuteAsync is not
					// awaited.
					if (successCallback != null && !successCallback.IsDisposed)
					{
						successCallback.ExecuteAsync(state);
					}
				}
				else if (info.Identity.BoardType == GridBoardTypes.block_sameCol_type)
				{
					// Same-column block boards get a single current entry with the localized
					// header name and HeadGroupUniqueID as its id.
					string stateDefault = JsonSerializer.Serialize(new List<WebSchemeItem>()
							{
								new WebSchemeItem(){
									SchemeName = Theme.Strings["SecurityGrid.MyHeader"],
									SchemeId = selectSchemeId,
									IsCurrent = 1
								}
							});

					if (successCallback != null && !successCallback.IsDisposed)
					{
						successCallback.ExecuteAsync(stateDefault);
					}
				}
				else
				{
					// Other boards get a single current entry whose id is the board-type name.
					string selSchId = info.Identity.BoardType.ToString();
					if (info.Identity.BoardType == GridBoardTypes.block_sameCol_type && !string.IsNullOrEmpty(selectSchemeId))
					{
						selSchId = selectSchemeId;
					}

					string stateDefault = JsonSerializer.Serialize(new List<WebSchemeItem>()
					{
						new WebSchemeItem(){
							SchemeName = Theme.Strings["SecurityGrid.MyHeader"],
							SchemeId = selSchId,
							IsCurrent = 1
						}
					});


					if (successCallback != null && !successCallback.IsDisposed)
					{
						successCallback.ExecuteAsync(stateDefault);
					}
				}
			}
			else
			{
				IJavascriptCallback errorCallback = cefWebCenter.get_instance().getCallbackProperty(jsParam, "error");
				if (errorCallback != null && !errorCallback.IsDisposed)
				{
					errorCallback.ExecuteAsync("getCurSchemeList:can not find the HeadSchemeInfo");
				}
			}
		}

		/// <summary>
		/// web-ui表格，获取字段标全集
		/// </summary>
		/// <param name="jsParam"></param>
		public void getTableHeaderItems(object jsParam)
		{
			// Sends one parent group holding two categories. The first is built from hq_can_add
			// definitions and the second from cw_can_add definitions, each option carrying name,
			// id and width.
			IJavascriptCallback successCallback = cefWebCenter.get_instance().getCallbackProperty(jsParam, "success");

			SupportedParentGroup parentGroup = new SupportedParentGroup();
			HeadSchemeInfo info = m_CefWinformBrowser.user_data as HeadSchemeInfo;


			List<IDDtos> currentSystemDtos = list_head_scheme_manager.instance.GetItemsDefs(info.Identity.BoardType.Value, GridBoardTypes.hq_can_add);
			SupportedGroup group = new SupportedGroup();
			group.catename = "行情";
			foreach (IDDtos dto in currentSystemDtos)
			{
				// Ids are cast to uint. Zero ids and ids in UnSurportIds are dropped from the
				// first category only; the second category keeps every entry.
				uint id = (uint)dto.ID;
				if (id == 0) continue;

				if (list_head_scheme_manager.UnSurportIds.Contains(id)) continue;

				scheme_item item = new scheme_item();
				item.name = dto.FieldName;
				item.Id = id.ToString();
				item.width = dto.Width;
				group.options.Add(item);
			}
			parentGroup.Groups.Add(group);

			list_head_scheme_manager.instance.GetItemsSystemDefs(info.Identity.BoardType.Value);
			List<IDDtos> currentCWDatas = list_head_scheme_manager.instance.GetItemsDefs(info.Identity.BoardType.Value, GridBoardTypes.cw_can_add);
			group = new SupportedGroup();
			group.catename = "财务";
			foreach (IDDtos dto in currentCWDatas)
			{
				scheme_item item = new scheme_item();
				item.name = dto.FieldName;
				item.Id = dto.ID.ToString();
				item.width = dto.Width;
				group.options.Add(item);
			}
			parentGroup.Groups.Add(group);

			// Wrapped in a one-element list before serializing.
			string json = JsonSerializer.Serialize(new List<SupportedParentGroup> { parentGroup });

			if (successCallback != null && !successCallback.IsDisposed)
			{
				successCallback.ExecuteAsync(json);
			}
		}

        /// <summary>
        /// Each key from "0" to "4" wraps an existing predicate, so an item passes if it passed
        /// before or if its market belongs to that key's category. Applying keys in turn builds an
        /// OR: starting from it =&gt; false and applying "1" then "3" admits Shanghai/Shenzhen A
        /// shares or bonds.
        /// </summary>
        private Dictionary<string, Func<Func<CodeListItemWrapper, bool>, Func<CodeListItemWrapper, bool>>> filterFuncs = new()
        {
            {"0",(func)=> {
                return (it) =>
                {
                    return func(it) || it.Market.CanSupportLeadIndex();
                };
            }},
            {"1",(func)=> {
                return (it) =>
                {
                    return func(it) || it.Market.IsOneOfShanghaiShenzhenStockA();
                };
            }},
            {"2",(func)=> {
                return (it) =>
                {
                    return func(it) || it.Market.IsOneOfStockB();
                };
            }},
            {"3",(func)=> {
                return (it) =>
                {
                    return func(it) || it.Market.IsOneofBonds();
                };
            }},
            {"4",(func)=> {
                return (it) =>
                {
                    return func(it) || it.Market.IsOneOfFund();
                };
            }}
        };

        /// <summary>A code-list entry with its market parsed, as the filters above test it.</summary>
        private class CodeListItemWrapper
        {
            public CodeListItem Item { get; set; }
            public Market Market { get; set; }
        }

        /// <summary>
        /// Used as a key in _mapStrategySubscribeInfoToGuid, where equality covers security, period
        /// and scriptId together.
        /// </summary>
        private class StrategySubscribeInfo
        {
            public Security security { get; set; }

            public int period { get; set; }

            public string scriptId { get; set; }

            public override bool Equals(object obj)
            {
                if (!(obj is StrategySubscribeInfo other))
                {
                    return false;
                }
                // When both securities exist, Security.Equals decides. Otherwise the check falls
                // back to ==, which covers the case where one or both are null.
                if (security != null && other.security != null)
                {
                    return this.security.Equals(other.security) && period == other.period && scriptId == other.scriptId;
                }
                return security == other.security && period == other.period && scriptId == other.scriptId;
            }

            public override int GetHashCode()
            {
                // Hashes the same three fields that Equals compares.
                return HashCode.Combine(this.security, this.period,this.scriptId);
            }
        }

        /// <summary>
        /// Public and static, so it is shared by every instance and visible outside this class.
        /// </summary>
        public static Dictionary<string, IJavascriptCallback> DicCefCallback = new Dictionary<string, IJavascriptCallback>();

        /// <summary>
        /// Concurrent so subscriptions can be added and removed from different threads.
        /// </summary>
        private ConcurrentDictionary<StrategySubscribeInfo, Guid> _mapStrategySubscribeInfoToGuid = new ConcurrentDictionary<StrategySubscribeInfo, Guid>();

        /// <summary>
        /// Maps markets to exchange prefixes: the listed Shanghai markets give "SH", the Shenzhen
        /// ones give "SZ", and JalsavanIndex gives "RF". Any other market has no entry.
        /// </summary>
        private Dictionary<Market, string> JianXie = new()
        {
            {Markets.ShanghaiStockA, "SH"},{Markets.ShanghaiStockB, "SH"},{Markets.ShanghaiFund, "SH"},{Markets.ShanghaiRisk, "SH"},{Markets.ShanghaiIndex, "SH"},{Markets.ShanghaiBond, "SH"},
            {Markets.ShenzhenStockA, "SZ"},{Markets.ShenzhenStockB, "SZ"},{Markets.ShenzhenIndex, "SZ"},{Markets.ShenzhenFund, "SZ"},{Markets.ShenzhenBond, "SZ"},{Markets.JalsavanIndex, "RF"},
        };

        /// <summary>
        /// Supported periods: day, one minute, week, month and year.
        /// </summary>
        private List<Period> _supportedPeriods = new() { Periods.day, Periods.one_min, Periods.week, Periods.month, Periods.year };
	}
}
