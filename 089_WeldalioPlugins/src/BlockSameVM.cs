/*
 * Keeps block constituents and block percentage changes refreshed from a shared global timer.
 * Start registers this instance with GlobalTimers. On each tick, the percentage counter may fire
 * one batched request for every block in the percent list. After that, at most one block whose age
 * since registration is an exact multiple of ten minutes has its securities fetched again through
 * the Wencai query. Callers subscribe per block id with the Add and Remove methods, and an entry
 * is dropped once its last callback is gone. Results are filtered, capped and written into
 * BlockStockManager, then passed to the callback.
 */
using System;
using System.Collections.Generic;
using Weldalio.Api.Quotes;
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.Core.Common;
using Weldalio.Core.Protocols;
using Weldalio.Sdk;
using Weldalio.Util;
using Weldalio.Widgets;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using ITimerCallBackSettable = Weldalio.Core.ITimerCallBackSettable;

namespace Weldalio.Plugins
{
	internal class BlockSameItem
	{
		public BlockSameItem(int blockId, DateTime registerTime)
		{
			BlockId = blockId;
			this.registerTime = registerTime;
		}

		public int BlockId { get; set; }
		public DateTime registerTime { get; set; }
		public Action<List<Core.Security>, int, WencaiResultDataModel> UpdateAction { get; set; }
	}

	internal class BlockSamePercentItem
	{
		public BlockSamePercentItem(int blockId)
		{
			BlockId = blockId;
		}

		public int BlockId { get; set; }

		public Action<int, double> UpdateAction { get; set; }
	}

	public class BlockSameVM : ITimerCallBackSettable
	{
		public static BlockSameVM CurIntance { get; } = new BlockSameVM();

		public BlockSameVM() { }


		List<BlockSameItem> _autoRefreshBlockList = new List<BlockSameItem>();
		List<BlockSamePercentItem> _autoRefreshPercentList = new List<BlockSamePercentItem>();

		private int PercentTimeIndex = 0;

		const int MAXSECURITYNUM = 1000;

		// 更新板块成分股的时间间隔 (10分钟)
		const int UPDATE_SECURITIES_TIMERInterval = 60 * 10;

		// 更新板块涨跌幅的时间频率 (1分钟)
		const int UPDATE_PERCENTAGE_TIMERInterval = 60;

		public void Start()
		{
			GlobalTimers.Instance.UnRegistry(this);
			// Unregistering first means calling Start twice still leaves a single registration.
			GlobalTimers.Instance.Registry(this, 1);
		}

		public void Stop()
		{
			GlobalTimers.Instance.UnRegistry(this);
		}

		private static DateTime CurrentTime
		{
			get
			{
				return DateTime.Now;
			}
		}

		public async void TimerElapedCallBack()
		{
			// Runs on every tick, but the counter inside only lets one request through per 60
			// ticks.
			UpdateBlocksPercentage();
			BlockSameItem blockItem = null;
			foreach (var item in _autoRefreshBlockList)
			{
				// Age is truncated to whole seconds. A block registered at T is due at T+600 and
				// T+1200. A block registered at T+2 is due at T+602, so the staggered
				// registrations give blocks different due ticks.
				int seconds = (int)(CurrentTime - item.registerTime).TotalSeconds;
				if (seconds > 0 && seconds % UPDATE_SECURITIES_TIMERInterval == 0)
				{
					blockItem = item;
					// Only the first due block is refreshed on a tick, and any other block due on
					// the same second waits for its next multiple.
					break;
				}
			}

			if (blockItem == null)
			{
				return;
			}
			await RequestSecuritesAsync(blockItem.BlockId, blockItem.UpdateAction);
		}


		public void UpdateBlocksPercentage()
		{
			// The counter runs 0..59. A request fires when it reads 0, which is the first tick
			// after a reset and every 60th tick after that.
			if (PercentTimeIndex >= UPDATE_PERCENTAGE_TIMERInterval)
				PercentTimeIndex = 0;

			if (PercentTimeIndex++ % UPDATE_PERCENTAGE_TIMERInterval == 0)
			{
				List<int> ids = _autoRefreshPercentList.Select(it => it.BlockId).ToList();
				BlockPencentageExtension.RequestBlocksPercentage(ids, (Dictionary<int, double> dic) =>
				{
					foreach (var item in dic)
					{
						int id = item.Key;
						double percent = item.Value;
						var block = _autoRefreshPercentList.FirstOrDefault(it => it.BlockId == id);
						// Ids in the reply that are no longer in the list are skipped, and an
						// entry with no handlers is skipped too.
						block?.UpdateAction?.Invoke(id, percent);
					}
				});
			}
		}

		public static void ManualRefreshPercentage(int id, Action<int, double> UpdateAction)
		{
			BlockPencentageExtension.RequestBlocksPercentage(new List<int>() { id }, (Dictionary<int, double> dic) =>
			{
				foreach (var item in dic)
				{
					int id = item.Key;
					double percent = item.Value;
					UpdateAction?.Invoke(id, percent);
				}
			});
		}

		public async Task ManualRefresh(int id, Action<List<Core.Security>, int, WencaiResultDataModel> action)
		{
			// An id of -1 means there is no block, so nothing is requested and the callback is not
			// invoked.
			if (id == -1)
				return;
			await RequestSecuritesAsync(id, action);
		}

		private static void UpdateSecurities(int blockId,
													List<Core.Security> securities)
		{
			// BlockStockManager is updated and an AsyncUpdate is started only when the set of
			// securities differs from the stored one, ignoring order and duplicates.
			var securitySet = BlockStockManager.current.GetBlockSecurities(blockId).ToHashSet();
			if (!securitySet.SetEquals(securities))
			{
				BlockStockManager.current.UpdateSecuriesToBlock(blockId, securities);
				BlockStockManager.current.AsyncUpdate();
			}
		}

		public void AddBlockAutoRefresh(int id, Action<List<Core.Security>, int, WencaiResultDataModel> action)
		{
			var item = _autoRefreshBlockList.FirstOrDefault(item => item.BlockId == id);
			if (item != null)
			{
				// Removing the delegate before adding it keeps a repeated subscription from firing
				// twice.
				item.UpdateAction -= action;
				item.UpdateAction += action;
				var lastRegisterTime = _autoRefreshBlockList.Max(i => i.registerTime);
				// 避免第一次sleep半分钟，所以添加个足够小的时间
				var _currentTime = lastRegisterTime.AddSeconds(2);
				if (_currentTime < CurrentTime)
				{
					_currentTime = CurrentTime;
				}
				item.registerTime = _currentTime;
				return;
			}

			DateTime lastTime;
			if (_autoRefreshBlockList.Count > 0)
			{
				var lastRegisterTime = _autoRefreshBlockList.Max(i => i.registerTime);
				// 避免第一次sleep半分钟，所以添加个足够小的时间
				lastTime = lastRegisterTime.AddSeconds(2);
			}
			else
			{
				lastTime = CurrentTime;
			}
			var curTime = lastTime;
			if (curTime < CurrentTime)
			{
				curTime = CurrentTime;
			}
			// For example, with the latest registration at 10:00:00 and now 10:00:01, the new
			// block gets 10:00:02, so its refresh ticks are 2 s apart from the earlier block's.
			_autoRefreshBlockList.Add(new BlockSameItem(id, curTime) { UpdateAction = action });
		}

		public void AddBlockPercentRefresh(int id, Action<int, double> action)
		{
			var item = _autoRefreshPercentList.FirstOrDefault(it => it.BlockId == id);
			if (item != null)
			{
				item.UpdateAction -= action;
				item.UpdateAction += action;
				return;
			}
			_autoRefreshPercentList.Add(new BlockSamePercentItem(id) { UpdateAction = action });
		}

		public void RemoveBlockPercentRefresh(int id, Action<int, double> action)
		{
			var item = _autoRefreshPercentList.FirstOrDefault(it => it.BlockId == id);
			if (item == null)
				return;
			item.UpdateAction -= action;
			// 如果非默认全部的块获取百分比逻辑
			if (item.UpdateAction == null)
			{
				// The entry is dropped only when no subscriber remains. Otherwise it keeps polling
				// for the others.
				_autoRefreshPercentList.RemoveAll(item => item.BlockId == id);
			}
		}

		public void RemoveBlockAutoRefresh(int id, Action<List<Core.Security>, int, WencaiResultDataModel> action)
		{
			var value = _autoRefreshBlockList.FirstOrDefault(it => it.BlockId == id);

			if (value != null)
				value.UpdateAction -= action; // 如果通知为null就删除
			else
				return;
			if (value.UpdateAction == null)
			{
				_autoRefreshBlockList.RemoveAll(it => it.BlockId == id);
			}
		}

		public static async Task RequestSecuritesAsync(int id, Action<List<Core.Security>, int, WencaiResultDataModel> action)
		{
			var requestSentence = BlockStockManager.current.GetBlockXn(id);

			// A block with no query sentence gets no request, and the callback is not invoked.
			if (string.IsNullOrEmpty(requestSentence))
				return;

			// Asks for up to MAXSECURITYNUM rows. Because of ConfigureAwait(false), the parsing
			// and the callback may run off the calling thread.
			string data = await Singleton<WenCaiHttpQuery>.GetInstance().GetQueryReplyAsync(requestSentence, MAXSECURITYNUM, true).ConfigureAwait(false);

			HandleSecurities(id, data, action);
		}

		private static void HandleSecurities(int id, string data, Action<List<Core.Security>, int, WencaiResultDataModel> action)
		{
			try
			{
				var securitiesDto = JsonSerializer.Deserialize<WencaiResultDataModel>(data);
				if (securitiesDto == null || securitiesDto.Data == null)
				{
					// A null reply or a reply without Data becomes an empty model, so an empty
					// list is applied and the callback still fires.
					securitiesDto = new WencaiResultDataModel();
					securitiesDto.Data = new Widgets.WencaiResultData();
				}
				var securitys = securitiesDto.Data.Datas;

				var securitySet = new HashSet<Core.Security>();


				for (int c = 0; c < securitys.Count; c++)
				{
					// Counts unique valid securities, so 1000 distinct codes end the loop even if
					// there are more rows.
					if (securitySet.Count >= MAXSECURITYNUM)
					{
						break;
					}
					Core.Security security = new Core.Security(securitys[c].Market, securitys[c].Code);
					if (Core.Security.IsNullOrBad(security) == false)
					{
						securitySet.Add(security);
					}
				}
				var arraySecurity = securitySet.ToList();
				// DatasCount is overwritten with the count after de-duplication and filtering, not
				// the raw row count.
				securitiesDto.Data.DatasCount = securitySet.Count;

				UpdateSecurities(id, arraySecurity);
				BlockStockManager.current.UpdateSecuriesToBlock(id, arraySecurity);

				if (action != null)
					action(arraySecurity, id, securitiesDto);
			}
			catch
			{
				// Any exception from parsing through to the callback is logged here and not
				// rethrown, so the timer loop keeps running.
				Logger.Error("问财接口返回股票处理存在问题！", true);
			}
		}
	}
}
