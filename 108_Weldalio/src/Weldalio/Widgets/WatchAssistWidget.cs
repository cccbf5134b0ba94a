/*
 * Runs the short-term event list of a watch-assist widget. Context-menu handlers map the selected
 * row to a `Security` and add it to or remove it from the watchlist or a block. A label pauses and
 * resumes the scrolling list. `DoRequest` drives loading: it cancels old requests, fetches events
 * per market for `_currentFilter`, fills the table and subscribes. Every tracked user action picks
 * its label path from `flag` ("1", "2", or anything else). Pause state lives in `_suspended` and
 * `suspended`, and `FirstIndex` sets which rows are visible.
 */
using Weldalio;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Tip;
using Weldalio.UI;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;
using Weldalio.Widgets.WatchAssist;
using IronPython.Hosting;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using Control = System.Windows.Controls.Control;

namespace Weldalio.Widgets
{
	public partial class WatchAssistWidget
		: Widget, ISecuritySettable, ISummaryRankAndWatchAssistConfigurable, IMiniAppConfig, IWatchAssittoRank
	{
		/// <summary>
		/// Sends tracking action 25227 after the add. The label path comes from `flag`, like every
		/// other tracking call here.
		/// </summary>
		private void AddToMyFavourite(object obj, EventArgs e)
		{
			// 获取被选中单元格所在行
			Security security = get_selecurity();
			SelfStockHelper.AddSecurity(security);
			if (flag == "1")
				WeldalioBratenor.Current.SendActionNew(25227, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, "个股", "左侧栏", "盯盘助手", "短线精灵", "右键菜单", "加入自选股");
			else if (flag == "2")
				WeldalioBratenor.Current.SendActionNew(25227, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, "综合排名", "短线精灵", "右键菜单", "加入自选股");
			else
				WeldalioBratenor.Current.SendActionNew(25227, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, "小窗", "短线精灵", "右键菜单", "加入自选股");
		}

		/// <summary>
		/// Maps the selected row through `GetIndex` into `_panelesList`. It returns
		/// `Security.BadSecurity` when no row is selected, or when the watchlist already holds
		/// `GetMaxCount` entries. For example, with a maximum of 100 and 100 saved, a tip is shown
		/// centred on the panel.
		/// </summary>
		private Security get_selecurity()
		{
			// 获取被选中单元格所在行
			int index = GetIndex();
			if (index < 0)
			{
				return Security.BadSecurity;
			}
			WatchPanel panel = _panelesList[index];
			if (NewProtocol.SelfStock.CurrentSecuities.Count >= NewProtocol.SelfStock.GetMaxCount)
			{
				TippBox.Show("Common.TipBox.NoMoreSelfStock", "", panel, PlacementMode.Center, 1);
				return Security.BadSecurity;
			}
			return new Security(panel.FullCode);
		}

		/// <summary>
		/// Removal skips the capacity check because it only shrinks the watchlist. The removal and
		/// tracking action 25228 happen only for a non-bad security.
		/// </summary>
		private async void DeleteMyFavourite(object obj, EventArgs e)
		{
			int index = GetIndex();
			Security security = index < 0 ? Security.BadSecurity : new Security(_panelesList[index].FullCode);
			if (!Security.IsNullOrBad(security))
			{
				NewProtocol.SelfStock.Remove(security);
				if (flag == "1")
					WeldalioBratenor.Current.SendActionNew(25228, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, "个股", "左侧栏", "盯盘助手", "短线精灵", "右键菜单", "删除自选");
				else if (flag == "2")
					WeldalioBratenor.Current.SendActionNew(25228, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, "综合排名", "短线精灵", "右键菜单", "删除自选");
				else
					WeldalioBratenor.Current.SendActionNew(25228, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, "小窗", "短线精灵", "右键菜单", "删除自选");
			}

		}

		/// <summary>
		/// Passed as a callback to `CreateBlockMenuItems`. A negative index gives a one-element
		/// list holding `BadSecurity`, not an empty list.
		/// </summary>
		private List<Security> GetSelectedSecuritiesWithMuitlSelect()
		{
			// 获取被选中单元格所在行
			List<Security> entityList = new List<Security>();
			// Only one security is returned; adding to a block needs no watchlist count check.
			int index = GetIndex();
			entityList.Add(index < 0 ? Security.BadSecurity : new Security(_panelesList[index].FullCode));
			return entityList;
		}

		private void ReCreateStockBlockItems()
		{
			// 移除事件，否则将导致新添加的项目被绑定多次
			foreach (object item in _stockBlockMenu.Items)
			{
				if (item is MenuItem)
				{
					(item as MenuItem).Click -= Helpers.AddSecurityToBlock;
				}
			}
			// The block items are regenerated from scratch. The separator and the "create new
			// block" entry are appended after them, so those two always come last.
			_stockBlockMenu.Items.Clear();
			Helpers.CreateBlockMenuItems(_stockBlockMenu, GetSelectedSecuritiesWithMuitlSelect);
			Separator separator = new Separator();
			separator.Height = 1;
			separator.Margin = new Thickness(0, 2, 0, 2);
			separator.SetBackgroundKey(BrushKeys.L2);
			_stockBlockMenu.Items.Add(separator);
			MenuItem menuItem = new MenuItem();
			menuItem.set_header_text("SecurityGrid.CreatNewBlock");
			menuItem.Click += Helpers.CreateNewBlockFromMenuItem;
			_stockBlockMenu.Items.Add(menuItem);
		}

		private void ChangeState(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			SuspendedOrPlay();
		}

		/// <summary>
		/// The current state is read from the tooltip. When it equals the localized "暂停" text, the
		/// list is playing and gets paused; otherwise it resumes.
		/// </summary>
		private void SuspendedOrPlay()
		{
			if (suspendOrPlayLable.ToolTip.Equals(Languages.GetCurrentLanguageText("暂停", false)))
			{
				// Pausing is refused while fewer rows than `_viewCount` exist. For example, with
				// 20 visible slots and 12 rows, nothing changes.
				if (GetCurrentDataCount() < _viewCount)
				{
					return;
				}
				// Only `_suspended` is set here, while `Suspend` sets both flags. Resuming clears
				// both.
				_suspended = true;
				suspendOrPlayLable.Content = new WeldalioIcon("DrawingGroup.DetailsStart");
				suspendOrPlayLable.set_text_tooltip("Transaction.Start");
				if (flag == "1")
					WeldalioBratenor.Current.SendActionNew(25240, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, "个股", "左侧栏", "盯盘助手", "短线精灵", "按钮停止播放");
				else if (flag == "2")
					WeldalioBratenor.Current.SendActionNew(25240, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, "综合排名", "短线精灵", "按钮停止播放");
				else
					WeldalioBratenor.Current.SendActionNew(25240, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, "小窗", "短线精灵", "按钮停止播放");
			}
			else
			{
				_suspended = false;
				suspended = false;
				suspendOrPlayLable.Content = new WeldalioIcon("DrawingGroup.DetailsStop");
				suspendOrPlayLable.set_text_tooltip("Transaction.Stop");
				// Resuming jumps to the newest rows. With 50 rows and a view of 20, `FirstIndex`
				// becomes 30, so rows 30 to 49 show.
				FirstIndex = GetCurrentDataCount() - _viewCount;
				if (flag == "1")
					WeldalioBratenor.Current.SendActionNew(25241, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, "个股", "左侧栏", "盯盘助手", "短线精灵", "按钮恢复播放");
				else if (flag == "2")
					WeldalioBratenor.Current.SendActionNew(25241, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, "综合排名", "短线精灵", "按钮恢复播放");
				else
					WeldalioBratenor.Current.SendActionNew(25241, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, "小窗", "短线精灵", "按钮恢复播放");
			}
		}

		/// <summary>
		/// Pauses on a list click. It does nothing on a partly filled list or when already paused,
		/// so repeated clicks send one tracking action 25242. The icon is filled with `Orange6`,
		/// unlike the manual pause icon.
		/// </summary>
		private void Suspend()
		{
			if (GetCurrentDataCount() < _viewCount)
			{
				return;
			}
			if (!_suspended)
			{
				suspended = true;
				_suspended = true;
				WeldalioIcon icon = new WeldalioIcon("DrawingGroup.DetailsStart");
				icon.IconFillKey = BrushKeys.Orange6;
				suspendOrPlayLable.Content = icon;
				suspendOrPlayLable.set_text_tooltip("Transaction.Start");
				if (flag == "1")
					WeldalioBratenor.Current.SendActionNew(25242, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, "个股", "左侧栏", "盯盘助手", "短线精灵", "单击列表暂停");
				else if (flag == "2")
					WeldalioBratenor.Current.SendActionNew(25242, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, "综合排名", "短线精灵", "单击列表暂停");
				else
					WeldalioBratenor.Current.SendActionNew(25242, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, "小窗", "短线精灵", "单击列表暂停");
			}
		}

		/// <summary>
		/// Resumes like the play branch of `SuspendedOrPlay`, but sends no tracking action.
		/// </summary>
		private void Play()
		{
			_suspended = false;
			suspended = false;
			suspendOrPlayLable.Content = new WeldalioIcon("DrawingGroup.DetailsStop");
			suspendOrPlayLable.set_text_tooltip("Transaction.Stop");
			FirstIndex = GetCurrentDataCount() - _viewCount;
		}

		public override void StartDataFeed()
		{
			DoRequest();
		}

		public async void DoRequest()
		{
			// Block securities are loaded first so that `Request` sees a filled
			// `blockStockSecurity`. Old requests and subscriptions are cancelled before the new
			// request goes out.
			if (_currentFilter.ToString() == "Block")
			{
				await GetBlockSecurity();
			}
			cancle_all_request_and_subscriptor();
			await Request(_viewCount);
			FillDataToTable();
			// `IsSelectAllFlag` is true when no data type was configured, and then no subscription
			// is made.
			if (!IsSelectAllFlag)
			{
				DoAllSubscribe();
			}
		}

		/// <summary>
		/// Pages backwards. If `_isAgainRequest` is set and `_screenCount` is zero, it requests
		/// again starting one tick before `_firstItem.TimeStamp`.
		/// </summary>
		public async Task DoAllRequest(int count, long _timeStamp)
		{
			await Request(count, _timeStamp);
			if (_isAgainRequest)
			{
				if (_screenCount == 0) {
					// 根据最新时间戳再次回翻
					long timeStamp = _firstItem.TimeStamp - 1;
					await DoAllRequest(count, timeStamp);
				}

				// Picks the first visible row from `_requestCount`. With a count of 20: a value of
				// 0 or 20 gives 0, 7 gives 6, and 45 gives (45/20 - 1) * 20 = 20 by integer
				// division.
				if (_requestCount == 0 || _requestCount == count)
				{
					FirstIndex = 0;
				}
				else if (_requestCount < count)
				{
					FirstIndex = _requestCount - 1;
				}
				else if (_requestCount > count)
				{
					FirstIndex = (_requestCount / count - 1) * count;
				}
				// Cleared so that the next call does not page again unless the flag is set anew.
				_isAgainRequest = false;
			}
		}

		/// <summary>
		/// 相应的市场请求
		/// </summary>
		/// <param name="count">请求条数</param>
		/// <param name="timeStamp">请求数据的时间</param>
		public async Task Request(int count, long? timeStamp = null)
		{ 
			// Watchlist and block codes are grouped by market so that each market gets one
			// request. Securities from any other market are left out.
			if (_currentFilter == DisplayFilter.FavourteStock || _currentFilter == DisplayFilter.Block)
			{
				List<Code> sHCodes = new List<Code>();
				List<Code> SZCodes = new List<Code>();
				List<Code> ZcRiskCodes = new List<Code>();
				List<Code> ZcStockStopCodes = new List<Code>();
				List<Code> ZcQuitCodes = new List<Code>();
				List<Security> blockList = new List<Security>();
				if (_currentFilter == DisplayFilter.FavourteStock)
				{
					blockList = _myFavouriteList;
				}
				else
				{
					blockList = blockStockSecurity;
				}
				foreach (Security security in blockList)
				{
					if (security.Market == Markets.ShanghaiStockA)
					{
						sHCodes.Add(security.Code);
					}
					else if (security.Market == Markets.ShanghaiRisk)
					{
						ZcRiskCodes.Add(security.Code);
					}
					else if (security.Market == Markets.StockOff)
					{
						ZcStockStopCodes.Add(security.Code);
					}
					else if (security.Market == Markets.ShenzhenStockA)
					{
						SZCodes.Add(security.Code);
					}
					//退市整理
					else if (security.Market == Markets.QuitArrange)
					{
						ZcQuitCodes.Add(security.Code);
					}
				}
				// 指数及板块当日均无事件则显示提示"暂无事件信
				if (sHCodes.Count == 0 && ZcRiskCodes.Count == 0 && ZcStockStopCodes.Count == 0 && SZCodes.Count == 0 && ZcQuitCodes.Count == 0)
				{
					ClearAllRowData();
					PromatText.Visibility = Visibility.Visible;
					return;
				}
				// Markets are requested one after another in this fixed order. Each result reaches
				// `init_data` before the next request starts.
				if (sHCodes.Count != 0)
				{
					await DoStockARequest(Markets.ShanghaiStockA, count, timeStamp, sHCodes);
				}
				if (ZcRiskCodes.Count != 0)
				{
					await DoStockARequest(Markets.ShanghaiRisk, count, timeStamp, ZcRiskCodes);
				}
				if (SZCodes.Count != 0)
				{
					await DoStockARequest(Markets.ShenzhenStockA, count, timeStamp, SZCodes);
				}
				if (ZcStockStopCodes.Count != 0)
				{
					await DoStockARequest(Markets.StockOff, count, timeStamp, ZcStockStopCodes);
				}
				if (ZcQuitCodes.Count != 0)
				{
					await DoStockARequest(Markets.QuitArrange, count, timeStamp, ZcQuitCodes);
				}
			}
			else if (_currentFilter == DisplayFilter.CurrentStcok)
			{
				// Requests only the single code of `_currentSecurity` in its own market.
				await DoStockARequest(_currentSecurity.Market, count, timeStamp, new List<Code> { _currentSecurity.Code });
			}
			else if (_currentFilter == DisplayFilter.CurrentStcok)
			{
				await DoStockARequest(Markets.ShanghaiIndex, count, timeStamp);
				await DoStockARequest(Markets.ShenzhenIndex, count, timeStamp);
			}
			else if (_currentFilter == DisplayFilter.Index)
				await DoStockARequest(Markets.JalsavanIndex, count, timeStamp);
		}

		/// <summary>
		/// Called without codes for the index filter. `IsSelectAllFlag` is reset on every call and
		/// set again only when the configuration yields no data types.
		/// </summary>
		private async Task DoStockARequest(Market m_market, int max_count, long? timeStamp = null, IEnumerable<Code> codes = null)
		{
			// 添加要请求的数据类型
			List<string> dataTypeList = CreateDataType();
			// 请求56个开盘事件的时候，如果客户端数据中没有合适的 dataType，将导致接收不到数据
			IsSelectAllFlag = false;
			if (dataTypeList.Count == 0)
			{
				IsSelectAllFlag = true;
				ClearAllRowData();
				PromatText.Visibility = Visibility.Visible;
				return;
			}
			// The raw response is wrapped in `WatchAssistDataV3` and handed to `init_data`, which
			// is awaited before returning.
			WatchAssistDataV3 shortTermEventsV3 = new WatchAssistDataV3(await NewProtocol.DataCenter.RequestShortTermEventsV3Async(m_market, max_count, timeStamp, codes, dataTypeList, "", null));
			await init_data(shortTermEventsV3);
		}

		// 创建要请求的数据类型
		private List<string> CreateDataType()
		{
			// Collects data types from every configured item whose `Identity` equals the filter's
			// name, with `RequestScreen` appending to the list. If no item matches, the list is
			// empty and the caller shows the prompt.
			List<string> dataTypeList = new List<string>();
			foreach (WatchAssistItems items in UserConfig.Instance.WatchAssistsConfig.WatchAssistItemes)
			{
				if (items.Identity == _currentFilter.ToString())
				{
					RequestScreen(dataTypeList, items);
				}
			}
			return dataTypeList;
		}


		/// <summary>
		/// Overloads the parameterless `GetIndex` and returns the position of `value` within
		/// `_scale`.
		/// </summary>
		private int GetIndex(double value)
		{
			return _scale.IndexOf(value);
		}
	}


}
