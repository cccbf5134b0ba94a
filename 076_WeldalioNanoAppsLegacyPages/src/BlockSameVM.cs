/*
 * Keeps a shared registry of blocks whose securities are refreshed from a query service, either by
 * a repeating timer or on demand. Callers register a callback per block id with AddDelegate and
 * opt into timed refresh with AddBlockAutoRefresh. The timer is registered with GlobalTimers only
 * while at least one block is listed. A refresh fetches the block's query text, sends it to the
 * WenCai service, turns the reply into a deduplicated security list, stores that list on the block
 * and hands it to the callbacks. A block with no callback is never fetched.
 */
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.UI.Controls;
using Weldalio.Util;
using Weldalio.Widgets;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;

namespace Weldalio.NanoApps.LegacyPages
{
    internal class BlockSameItem
    {
        public BlockSameItem(int blockId, DateTime registerTime)
        {
            BlockId = blockId;
            this.registerTime = registerTime;
        }
        public int BlockId { get; }
        public DateTime registerTime { get; }
    }

    public class BlockSameVM : ITimerCallBackSettable
    {
        /// <summary>
        /// Shared instance that serves as the common registry.
        /// </summary>
        public static readonly BlockSameVM CurIntance = new();

        /// <summary>
        /// 板块同列刷新列表，值为板块ID
        /// </summary>
        private List<BlockSameItem> _autoRefreshBlockList = new List<BlockSameItem>();
        private bool _isStart = false;
        private const int MAXSECURITYNUM = 1000;
        /// <summary>
        /// Seconds between refreshes of one block, counted from its registration time.
        /// </summary>
        private const int TIMERInterval = 600;
        /// <summary>
        /// Maps a block id to a multicast callback. An id stays here only while at least one
        /// callback is attached.
        /// </summary>
        private Dictionary<int, Action<List<Security>, int, WencaiResultDataModel>> _refreshDelegate = new Dictionary<int, Action<List<Security>, int, WencaiResultDataModel>>();
        private DateTime CurrentTime
        {
            get => DateTime.Now;
        }
        public async void TimerElapedCallBack()
        {
            int autoRefreshBlockId = -1;
            foreach (var item in _autoRefreshBlockList)
            {
                // A block is due when its whole elapsed seconds are a positive multiple of 600.
                // For example, a block registered at second 0 refreshes at 600, 1200 and so on.
                // Only the first due block found is refreshed per call.
                var timespan = (int)(CurrentTime - item.registerTime).TotalSeconds;
                if (timespan > 0 && timespan % TIMERInterval == 0)
                {
                    autoRefreshBlockId = item.BlockId;
                    break;
                }   
            }
            if (autoRefreshBlockId == -1 || !_refreshDelegate.ContainsKey(autoRefreshBlockId))
            {
                return;
            }
            await RequestSecuritesAsync(autoRefreshBlockId, _refreshDelegate[autoRefreshBlockId]);
        }

        public async Task ManualRefresh(int id)
        {
            if (id == -1 || !_refreshDelegate.ContainsKey(id))
            {
                return;
            }
            await RequestSecuritesAsync(id, _refreshDelegate[id]);
        }

        private void UpdateSecurities(int blockId, List<Security> securities)
        {
            //这里注意判断是否有元素重复
            
            bool IsSame = BlockStockManager.current.GetBlockSecurities(blockId).ToHashSet().SetEquals(securities);
            // SetEquals ignores order and duplicates, so a reply of [B, A] against a stored {A, B}
            // skips both the write and the AsyncUpdate call.
            if (!IsSame)
            {
                BlockStockManager.current.UpdateSecuriesToBlock(blockId, securities);
                BlockStockManager.current.AsyncUpdate();
            }
        }

        public void AddBlockAutoRefresh(int id)
        {   
            var existingItem = _autoRefreshBlockList.FirstOrDefault(item => item.BlockId == id);
            if (existingItem == null)
            {
                // New entries are placed two seconds after the latest one so that two blocks
                // rarely come due on the same tick. For example, if the latest entry is at second
                // 100, a block added at second 50 gets 102, but one added at second 300 gets 300.
                DateTime timeToAdd = _autoRefreshBlockList.Count == 0 ? CurrentTime : _autoRefreshBlockList.Max(item => item.registerTime).AddSeconds(2);
                if (timeToAdd < CurrentTime)
                {
                    timeToAdd = CurrentTime;
                }
                _autoRefreshBlockList.Add(new BlockSameItem(id, timeToAdd));
                if (!_isStart && _autoRefreshBlockList.Count > 0)
                {
                    _isStart = true;
                    // The timer starts with the first listed block, and _isStart keeps it from
                    // being registered a second time.
                    GlobalTimers.Instance.Registry(this, 1);
                }
            }
            
        }
        public void RemoveBlockAutoRefresh(int id)
        {
            _autoRefreshBlockList.RemoveAll(item => item.BlockId == id);
            // Removing the last block unregisters the timer, and a later AddBlockAutoRefresh
            // registers it again.
            if (_autoRefreshBlockList.Count == 0 && _isStart) 
            { 
                GlobalTimers.Instance.UnRegistry(this); 
                _isStart = false;
            } 
        }

        public async Task RequestSecuritesAsync(int id, Action<List<Security>, int, WencaiResultDataModel> action)
        {
            string xn = BlockStockManager.current.GetBlockXn(id);
            if (string.IsNullOrEmpty(xn))
            {
                return;
            }
            var wencaiService = Singleton<WenCaiHttpQuery>.GetInstance();
            // ConfigureAwait(false) lets the rest of this method, and with it the callbacks,
            // continue on a pool thread instead of the caller's context.
            var content = await wencaiService.GetQueryReplyAsync(xn, MAXSECURITYNUM, true).ConfigureAwait(false);
            HandleSecurities(id, content, action);
        }

        private void HandleSecurities(int id, string data, Action<List<Security>, int, WencaiResultDataModel> action)
        {
            try
            {
                WencaiResultDataModel model = JsonSerializer.Deserialize<WencaiResultDataModel>(data)!;
                if (model == null || model.Data == null)
                {
                    // A null reply or a missing Data is replaced by a fresh model, so the property
                    // chain below doesn't start from null.
                    model = new WencaiResultDataModel();
                    model.Data = new WencaiResultData();
                }
                List<WenCaiSecurity> temp = model.Data.Datas;
                List<Security> securities = new List<Security>();
                for (int i = 0; i < temp.Count; i++)
                {
                    Security security = new Core.Security(temp[i].Market, temp[i].Code);
                    // Drops bad securities and repeats, keeping the first occurrence of each.
                    if (!Security.IsNullOrBad(security) && securities.Count <= MAXSECURITYNUM && !securities.Contains(security))
                    {
                        securities.Add(security);
                    }
                }
                // The count now reflects the filtered list, not the raw reply.
                model.Data.DatasCount = securities.Count;
                model.UpdateLanguageText();
                UpdateSecurities(id, securities);
                BlockStockManager.current.UpdateSecuriesToBlock(id, securities);
                action.Invoke(securities, id, model);
            }
            catch
            {
                // A failure in parsing or updating is only logged, and the callbacks are not
                // called.
                Logger.Error("问财接口返回股票处理存在问题！", true);
            }
        }

        public void AddDelegate(int id, Action<List<Security>, int, WencaiResultDataModel> action)
        {
            if (_refreshDelegate.ContainsKey(id))
            {
                // Handlers combine, so every callback registered for the id receives each refresh.
                _refreshDelegate[id] += action;
            }
            else
            {
                _refreshDelegate[id] = action;
            }
        }

        public void RemoveDelegate(int id, Action<List<Security>, int, WencaiResultDataModel> action)
        {
            if (_refreshDelegate.ContainsKey(id))
            {
                _refreshDelegate[id] -= action;
                // Dropping an empty entry keeps the ContainsKey checks in ManualRefresh and the
                // timer accurate.
                if (_refreshDelegate[id] == null)
                {
                    _refreshDelegate.Remove(id);
                }
            }
        }
    }
}
