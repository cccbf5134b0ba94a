/*
 * Handles live pushes for the watch-assist list. It subscribes to short-term event streams that
 * depend on the current view, and turns each pushed batch into item records off the UI thread. It
 * then appends them on the dispatcher to the shared lists and to the favourite, current-security,
 * block and index lists, and updates the prompt and first visible row. The `_isNeedUpdate` flag,
 * guarded by `_checkpush`, is cleared before the dispatcher call and set again inside it.
 * `getItemData` filters items against configured thresholds, `Sort` orders by timestamp, and
 * `StopDataFeed` cancels requests and subscriptions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Core;
using Weldalio.Core.Common;
using Weldalio.Core.DataModel;
using Weldalio.Core.Protocols;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using static Weldalio.UI.Theme;
using Weldalio.Widgets.WatchAssist;
using Newtonsoft.Json;

namespace Weldalio.Widgets;

public partial class WatchAssistWidget : Widget, ISecuritySettable, ISummaryRankAndWatchAssistConfigurable, IMiniAppConfig, IWatchAssittoRank
{
	/// <summary>
	/// Returns null for a null item or one `EliminateDate` rejects. Outside the Index view, an item
	/// matching a checked entry of the current filter that has exactly two control titles is kept
	/// only if its number or price meets that entry's thresholds. Any other item is returned
	/// unchanged.
	/// </summary>
	private WatchAssistItemData getItemData(WatchAssistItemData item)
	{
		if (item == null)
		{
			return null;
		}
		if (EliminateDate(item))
		{
			return null;
		}
		var allItem = UserConfig.Instance.WatchAssistsConfig;
		if (_currentFilter.ToString() != "Index")
		{
			foreach (var firstParent in allItem.WatchAssistItemes)
			{
				if (firstParent.Identity == _currentFilter.ToString())
				{
					foreach (var parentItems in firstParent.ItemParent)
					{
						foreach (var targetItem in parentItems.WatchAssistItems)
						{
							if (targetItem.IsChecked && (targetItem.Id == item.ID) && targetItem.ControlsTitle.Count == 2)
							{
								dynamic isHadUp;
								// KCB and CYB securities use the second control title's
								// thresholds, and all other securities use the first.
								if (SecurityToBlock.instance.IsKCBSecurity(item.Security) || SecurityToBlock.instance.IsCYBSecurity(item.Security))
								{
									isHadUp = item.Number >= targetItem.ControlsTitle[1].WatchAssistControls[0].Value;
									// Prices of 10000 or more are checked against the configured
									// amount times 10000, and lower prices against the raw
									// configured value. Both branches read ControlsTitle[1] for
									// these boards, as the volume check above does.
									if (isHadUp || (!(item.Price >= 10000) ? item.Price >= targetItem.ControlsTitle[1].WatchAssistControls[1].Value : item.Price >= (targetItem.ControlsTitle[1].WatchAssistControls[1].Value * 10000)))
									{
										return item;
									}
									return null;
								}

								// Example: number below threshold, price 8, configured value 5
								// gives 8 >= 5, so the item is kept. Price 12000 with value 1.5
								// compares against 15000 and fails.
								isHadUp = item.Number >= targetItem.ControlsTitle[0].WatchAssistControls[0].Value;
								if (isHadUp || (!(item.Price >= 10000) ? item.Price >= targetItem.ControlsTitle[0].WatchAssistControls[1].Value : item.Price >= (targetItem.ControlsTitle[0].WatchAssistControls[1].Value * 10000)))
								{
									return item;
								}

								return null;
							}
						}
					}
				}
			}
		}
		return item;
	}

	private void Sort(List<WatchAssistItemData> items)
	{
		// Ascending by TimeStamp, oldest first; equal stamps compare as 0, so their relative order
		// after Sort is not fixed.
		Comparison<WatchAssistItemData> comparison = (WatchAssistItemData rep1, WatchAssistItemData rep2) => (rep1.TimeStamp > rep2.TimeStamp ? 1 : ((rep1.TimeStamp == rep2.TimeStamp) ? 0 : (-1)));
		items.Sort(comparison);
	}

    private async void PushJob_Pushed(DataPushJob push_job, DataResponse data_response)
    {
		// Records are built asynchronously before switching to the UI thread, so the push callback
		// does no control work.
		WatchAssistDataV3 replied = new WatchAssistDataV3(data_response as DataResponseV3);
		List<WatchAssistItemData> data_list = await push_initdata(replied);
		lock (_checkpush)
		{
			_isNeedUpdate = false;
		}
		// BeginInvoke queues the list and control updates onto the UI thread; a null or empty
		// batch only resets the flag.
		Dispatcher.BeginInvoke((Action)delegate
		{
			lock (_checkpush)
			{
				_isNeedUpdate = true;
			}
			if (data_list != null && data_list.Count > 0)
			{
				update_PushData(data_list);
			}
		});
	}
	private void update_PushData(List<WatchAssistItemData> data_list)
	{
		List<WatchAssistItemData> list = get_need_item_data_list(data_list);
		foreach (WatchAssistItemData item2 in list)
		{
			// Only the original and all-data lists are updated under `_sync`; the view-specific
			// lists below are appended without it.
			lock (_sync)
			{
				_orginalDataList.Add(item2);
				_allDataList.Add(item2);
			}
		}
		// With no favourites list, the method stops here, so the derived lists, prompt and scroll
		// position are not updated for this batch.
		if (_myFavouriteList == null)
		{
			return;
		}
		List<WatchAssistItemData> favourte_list = list.Where((WatchAssistItemData item) => _myFavouriteList.Contains(Security.FromString(item.FullCode))).ToList();
		foreach (WatchAssistItemData item3 in favourte_list)
		{
			_favourteDataList.Add(item3);
		}
		List<WatchAssistItemData> single_list = list.Where((WatchAssistItemData item) => item.FullCode == _currentSecurity.ToString()).ToList();
		foreach (WatchAssistItemData item4 in single_list)
		{
			_singleDataList.Add(item4);
		}
		List<WatchAssistItemData> block_list = list.Where((WatchAssistItemData item) => blockStockSecurity.Contains(Security.FromString(item.FullCode))).ToList();
		foreach (WatchAssistItemData item5 in block_list)
		{
			_blockDataList.Add(item5);
		}
		// Count defaults to the whole batch; the Index view also copies every item into
		// `_indexDataList` and keeps that count.
		int count = list.Count;
		if (_currentFilter == DisplayFilter.FavourteStock)
		{
			count = favourte_list.Count;
		}
		else if (_currentFilter == DisplayFilter.CurrentStcok)
		{
			count = single_list.Count;
		}
		else if (_currentFilter == DisplayFilter.Index)
		{
			foreach (WatchAssistItemData item6 in list)
			{
				_indexDataList.Add(item6);
			}
		}
		else if (_currentFilter == DisplayFilter.Block)
		{
			count = block_list.Count;
		}
		if (count != 0)
		{
			PromatText.Visibility = Visibility.Collapsed;
		}
		// When not suspended, scrolls so the last `_viewCount` rows show, e.g. 50 items and a view
		// of 20 give `FirstIndex` 30.
		if (!_suspended)
		{
			FirstIndex = GetCurrentDataCount() - _viewCount;
		}
		else if (count > 0)
		{
			ShowTipMessage();
		}
	}

	private async Task<List<WatchAssistItemData>> push_initdata(WatchAssistDataV3 replied)
	{
		// An empty batch yields null, which the caller skips.
		if (replied.data.Count == 0)
		{
			return null;
		}

		List<WatchAssistItemData> item_data_list = new List<WatchAssistItemData>();
		foreach (Dictionary<Field, dynamic> key in replied.data)
		{
			// Items are created one at a time in batch order; records that come back null are
			// dropped.
			WatchAssistItemData dataRecord = await CreateWatchAssistItem(key);
			if (dataRecord != null)
			{
				item_data_list.Add(dataRecord);
			}
		}
		return item_data_list;
	}
	/// <summary>
	/// Stops and clears existing push jobs before resubscribing, and adds no new subscription while
	/// the widget is hidden.
	/// </summary>
	private void DoAllSubscribe()
	{
		if (_pushJobShas != null)
		{
			_pushJobShas.Stop();
		}

		_pushJobShas.Clear();
		if (_pushJobSzas != null)
		{
			_pushJobSzas.Stop();
		}

		_pushJobSzas.Clear();
		if (_pushJobIndexs != null)
		{
			_pushJobIndexs.Stop();
		}

		_pushJobIndexs?.Clear();
		if (!base.IsVisible)
		{
			return;
		}
		// The Index view listens only to the JalsavanIndex market. Every other view listens to both the
		// Shanghai and Shenzhen streams.
		if (_currentFilter == DisplayFilter.Index)
		{
			// Every job routes to `PushJob_Pushed`, so both views share one update path.
			DataPushJob pushJobIndex = NewProtocol.DataCenter.SubscribeShortTermEventsV3(Markets.JalsavanIndex, "add");
			pushJobIndex.Pushed += PushJob_Pushed;
			_pushJobIndexs.Add(pushJobIndex);
		}
		else
		{
			DataPushJob pushJob = NewProtocol.DataCenter.SubscribeShortTermEventsV3(Markets.ShanghaiIndex, "add");
			pushJob.Pushed += PushJob_Pushed;
			_pushJobShas.Add(pushJob);
			DataPushJob pushJob2 = NewProtocol.DataCenter.SubscribeShortTermEventsV3(Markets.ShenzhenIndex, "add");
			pushJob2.Pushed += PushJob_Pushed;
			_pushJobSzas.Add(pushJob2);
		}
	}

	/// <summary>
	/// With data present, hides the prompt and scrolls to the newest rows; otherwise clears rows
	/// and shows a prompt.
	/// </summary>
	private void FillDataToTable()
	{
		if (GetCurrentDataCount() != 0)
		{
			PromatText.Visibility = Visibility.Collapsed;
			FirstIndex = GetCurrentDataCount() - _viewCount;
			return;
		}
		ClearAllRowData();
		var isHadSelected = IsChooseBlock();
		// The Block view with no saved block selection asks the user to pick blocks instead of
		// reporting no data.
		if (_currentFilter.ToString() == "Block" && !isHadSelected)
		{
			PromatText.Text = "请选择需要监控的板块".GetCurrentLanguageText();
		}
		else
		{
			PromatText.Text = "暂无短线信息".GetCurrentLanguageText();
		}

		PromatText.Visibility = Visibility.Visible;
	}
	/// <summary>
	/// Reads the per-account JSON list at `users\&lt;account&gt;\watchAssist_plateEdit.ini` under
	/// the app base directory; true only when the file exists and the list is non-empty.
	/// </summary>
	private bool IsChooseBlock()
	{
		string text = NewProtocol.CurrentToken.Info.Account;
		string text2 = AppDomain.CurrentDomain.BaseDirectory + "users\\" + text + "\\watchAssist_plateEdit.ini";
		if (File.Exists(text2))
		{
			List<Config> list = JsonConvert.DeserializeObject<List<Config>>(File.ReadAllText(text2));
			if (list.Count != 0)
			{
				return true;
			}

			return false;
		}

		return false;
	}
	/// <summary>
	/// Stopping the feed cancels all outstanding requests and subscriptions.
	/// </summary>
	public override void StopDataFeed()
	{
		cancle_all_request_and_subscriptor();
	}
}
