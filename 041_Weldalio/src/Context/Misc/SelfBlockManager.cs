/*
 * Wraps the SDK's BlockStockManager.current to manage user blocks of securities, and uses SDK
 * helper dialogs to create and rename blocks and to warn about the block limit. Most members
 * forward directly. Two event bridges each keep a local multicast delegate and attach one private
 * handler to the SDK when the delegate goes from null to set, detaching it when it returns to
 * null. SDK reply data reaching those handlers is converted into the context's BlockListChanged
 * and BlockSecuritiesChanged types before listeners are invoked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Table.BaseModel;
using Weldalio.Util;
using SdkBlockStockManager = Weldalio.Sdk.BlockStockManager;
using SdkHelpers = Weldalio.Sdk.Helpers;

namespace Weldalio.Context.Misc
{
    internal class SelfBlockManager : Singleton<SelfBlockManager> , ISelfBlockManager
    {
        /// <summary>
        /// This reads and writes the SDK manager's MaxCount directly. It is distinct from
        /// MaxCountOfSecurityInBlock, which comes from the SDK's NewProtocol SelfStock class.
        /// </summary>
        public int MaxCount
        {
            get
            {
                return SdkBlockStockManager.current.MaxCount;
            }
            set
            {
                SdkBlockStockManager.current.MaxCount = value;
            }
        }

        /// <summary>
        /// This is read-only and re-evaluated from SelfStock.GetMaxCount on each access.
        /// </summary>
        public int MaxCountOfSecurityInBlock => Weldalio.Sdk.NewProtocol.SelfStock.GetMaxCount;


        public void AddBlock(string name, int id)
        {
            SdkBlockStockManager.current.AddBlock(name, id);
        }

        public int GetAllBlockListCount()
        {
            return SdkBlockStockManager.current.GetAllBlockListCount();
        }


        /// <summary>
        /// This returns whatever Block the SDK dialog produces. What comes back when the dialog is
        /// dismissed is decided by the SDK.
        /// </summary>
        public Block ShowCreateNewBlockWindow(Window parentWindow, string BlockName)
        {
            return SdkHelpers.ShowCreateNewBlockWindow(parentWindow, BlockName);
        }

        public void ShowMaxBlockTip(Window parentWindow)
        {
            SdkHelpers.ShowMaxBlockTip(parentWindow);
        }

        public Block ShowRenameBlockWindow(Window parentWindow, Block block)
        {
            return SdkHelpers.ShowRenameBlockWindow(parentWindow, block);
        }

        /// <summary>
        /// defs is cast through object to ICollection&lt;IDDtos&gt;. The as operator yields null
        /// when defs is null or does not implement that interface, and that null is passed on. The
        /// manager instance must implement ILocalStrategyOther, or the cast throws
        /// InvalidCastException.
        /// </summary>
        public void ShowStrategySaveWindow<T>(string blockName, ICollection<Security> securities, ICollection<T> defs = null)
        {
            ((ILocalStrategyOther)LocalStrategyManager.Instanse).ShowStrategySaveWindow(blockName, securities, (object)defs as ICollection<IDDtos>);
        }

        public int GetUnSystemBlockCount()
        {
            return SdkBlockStockManager.current.GetUnSystemBlockCount();
        }


        public void SortBlockList(List<int> ids)
        {
            SdkBlockStockManager.current.SortBlockList(ids);
        }

        public Task AsyncUpdate()
        {
            return SdkBlockStockManager.current.AsyncUpdate();
        }

        /// <summary>
        /// Like AsyncUpdate, this returns the SDK task unawaited; here it is the task from the
        /// SDK's lowercase syncUpdate.
        /// </summary>
        public Task SyncUpdate()
        {
            return SdkBlockStockManager.current.syncUpdate();
        }

        /// <summary>
        /// The SDK's block objects are projected to their ids, giving a new List&lt;int&gt; in the
        /// order the SDK returned them.
        /// </summary>
        public List<int> GetBlockList()
        {
            return SdkBlockStockManager.current.GetBlockList().Select(item => item.id).ToList();
        }

        public bool RemoveBlock(int blockId)
        {
            return SdkBlockStockManager.current.RemoveBlock(blockId);
        }

        public bool IsSecurityInBlock(Block block, Security security)
        {
            return SdkBlockStockManager.current.IsInBlock(block, security);
        }

        /// <summary>
        /// Only block.id and a new list copied from codes reach the SDK. A null block or null codes
        /// throws before the SDK call, and otherwise the method returns true whatever the SDK did.
        /// </summary>
        public bool AddSecurityToBlock(Block block, ICollection<Security> codes)
        {
            SdkBlockStockManager.current.AddSecurityToBlock(block.id, codes.ToList());
            return true;
        }

        public bool DeleteSecurityFromBlock(Block block, ICollection<Security> codes)
        {
            // This has the same shape as AddSecurityToBlock. It calls the SDK's DelSecurityToBlock
            // and returns true whenever that call does not throw.
            SdkBlockStockManager.current.DelSecurityToBlock(block.id, codes.ToList());
            return true;
        }

        /// <summary>
        /// StartId defaults to 0 and is passed straight to the SDK, which builds the returned
        /// Block.
        /// </summary>
        public Block GetNewBlock(int StartId = 0)
        {
            return SdkBlockStockManager.current.GetNewBlock(StartId);
        }

        public Block GetDefaultBlock(int id)
        {
            return SdkBlockStockManager.current.GetDefaultBlock(id);
        }

        /// <summary>
        /// This holds every registered block list listener. Null means no listener, and that null
        /// state drives whether the SDK subscription is attached.
        /// </summary>
        private ISelfBlockManager.BlockListChangedHandler _blockListChangedHandler;

        public void RegisterBlockListActionHandler(ISelfBlockManager.BlockListChangedHandler handler)
        {
            // The SDK is subscribed only while the delegate is still null, so it calls
            // BlockListChangedHandler once per event whatever the listener count. For example,
            // registering A and then B subscribes once, and the handler fans out to both.
            if(_blockListChangedHandler == null)
            {
                SdkBlockStockManager.current.RegistorBlockList(BlockListChangedHandler);
            }
            _blockListChangedHandler += handler;
        }

        public void UnRegisterBlockListActionHandler(ISelfBlockManager.BlockListChangedHandler handler)
        {
            // The handler is removed first and the check comes after. Removing the last listener
            // leaves null, which drops the SDK subscription, while removing A with B still
            // registered keeps it.
            _blockListChangedHandler -= handler;
            if (_blockListChangedHandler == null)
            {
                SdkBlockStockManager.current.UnregistorBlockList(BlockListChangedHandler);
            }
        }

        private void BlockListChangedHandler(Weldalio.Sdk.ReplyData data)
        {
            // Replies of any other type are ignored, and no listener is invoked.
            var replyData = data as BlockListChangedReplyData;
            if (replyData != null)
            {
                // The five SDK actions map by name, and any other SDK value is reported as Update.
                var blockChanged = new BlockListChanged()
                {
                    Id = replyData.id,
                    Action = replyData.Action switch
                    {
                        Sdk.BlockListChangedAction.Add => BlockListChangedAction.Add,
                        Sdk.BlockListChangedAction.Remove => BlockListChangedAction.Remove,
                        Sdk.BlockListChangedAction.Modify => BlockListChangedAction.Modify,
                        Sdk.BlockListChangedAction.Sort => BlockListChangedAction.Sort,
                        Sdk.BlockListChangedAction.Update => BlockListChangedAction.Update,
                        _ => BlockListChangedAction.Update,
                    },
                };
                // The null check covers a reply that arrives while no listener is registered.
                _blockListChangedHandler?.Invoke(blockChanged);
            }
        }


        /// <summary>
        /// This uses the same attach-on-first, detach-on-last scheme as the block list delegate,
        /// here for changes to the securities inside a block.
        /// </summary>
        private ISelfBlockManager.BlockSecuritiesChangedHandler _blockSecuritiesChangedHandler;

        public void RegisterBlockSecurities(ISelfBlockManager.BlockSecuritiesChangedHandler handler)
        {
            if (_blockSecuritiesChangedHandler == null)
            {
                SdkBlockStockManager.current.RegistorBlockSecurities(BlockSecuritiesChangedHandler);
            }
            _blockSecuritiesChangedHandler += handler;

        }

        public void UnRegisterBlockSecurities(ISelfBlockManager.BlockSecuritiesChangedHandler handler)
        {
            _blockSecuritiesChangedHandler -= handler;
            if(_blockSecuritiesChangedHandler == null)
            {
                SdkBlockStockManager.current.UnregistorBlockSecurities(BlockSecuritiesChangedHandler);
            }
        }

        private void BlockSecuritiesChangedHandler(Weldalio.Sdk.ReplyData data)
        {
            var replyData = data as BlockSecuritiesChangedReplyData;
            if(replyData != null)
            {
                // AddSecurities and DelSecuriites are copied into new lists, so listeners do not
                // receive the reply's own collections. A null collection on the reply makes ToList
                // throw.
                var blockSecuritiesChanged = new BlockSecuritiesChanged(replyData.blockid)
                {
                    ReloadAll = replyData.ReloadAll,
                    AddSecurities = replyData.AddSecurities.ToList(),
                    DelSecuriites = replyData.DelSecuriites.ToList(),
                };
                _blockSecuritiesChangedHandler?.Invoke(blockSecuritiesChanged);
            }
        }
    }
}
