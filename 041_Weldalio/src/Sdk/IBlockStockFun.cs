/*
 * Declares the operations on user blocks, each named by an int id: filling and emptying a block
 * with securities, reordering them, and creating, naming, inserting, locking and removing blocks.
 * Plain blocks carry only a name. Iwencai blocks also carry an Xn string, which GetBlockXn reads
 * and UpdateIwencaiBlockXn replaces. Start, Stop, SaveDoc and the cloud calls let a caller drive
 * loading, saving and syncing directly. Listeners learn of changes through two events: one for the
 * block list and one for a block's securities.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Weldalio.Core;
using Weldalio.Core.Interfaces;
using Weldalio.PPC.InterfaceRequest;

namespace Weldalio.Sdk {
    /// <summary>
    /// 外面的窗口只需要监听id添加以销毁就行了, 其他个部件或者模块可以改变blocklist
    /// </summary>
    public interface IBlockStockFun {
        /// <summary>
        /// The list-taking members act on several securities of block id in one call, rather than
        /// one call per security.
        /// </summary>
        void ChangeSecuritiesToTop(int id, List<Security> securities);
        void ChangeSecuritiesToDown(int id, List<Security> securities);
        /// <summary>
        /// refer is the anchor security in block id. The single and list overloads differ only in
        /// how many securities are moved relative to it.
        /// </summary>
        void MoveSecurityAfter(int id, Security refer, Security moveSecurity);
        void MoveSecurityBefore(int id, Security refer, Security moveSecurity);
        void MoveSecuritiesAfter(int id, Security refer, List<Security> moveSecurities);
        void MoveSecuritiesBefore(int id, Security refer, List<Security> moveSecurities);
        void DelSecuritiesToBlock(int id, List<Security> securities);
        List<Security> GetBlockSecurities(int id);
        bool IsBlockExsis(int id);
        
        [System.Obsolete("需优化, 获取BlockStockSubItem可以设计到Helper类, BlockStockSubItem没有达到和IBlockStockFun一样的通用性")]
        List<BlockStockSubItem> Getblocklist();
        
        int GetUnSystemBlockCount();

        void AddSecuritiesToBlock(int id, List<Security> securities);

        [System.Obsolete("需优化, 接口设计过于fat, 其他模块不应该知道这些知识, 这些方法应该隐藏在内部, 不对外暴漏")]
        Task Start();
        [System.Obsolete("需优化, 接口设计过于fat, 其他模块不应该知道这些知识, 这些方法应该隐藏在内部, 不对外暴漏")]
        void Stop();
        void AddBlock(string name, int id);
        void InsertBlock(string name, int id, int index);
        /// <summary>
        /// Combines the index of InsertBlock with the Xn string of AddIwencaiBlock for the same new
        /// id.
        /// </summary>
        void InsertIwencaiBlock(string name, int id, string Xn,  int index);
        string GetBlockXn(int id);
        void AddIwencaiBlock(string name, int id, string Xn);
        bool CheckIsChanged();
        [System.Obsolete("需优化, 接口设计过于fat, 其他模块不应该知道这些知识, 这些方法应该隐藏在内部, 不对外暴漏")]
        Task<bool> UploadRequestCloud(bool forceUpload = false);
        [System.Obsolete("需优化, 接口设计过于fat, 其他模块不应该知道这些知识, 这些方法应该隐藏在内部, 不对外暴漏")]
        Task<bool> DownloadRequest(long version = -1);
        [System.Obsolete("需优化, 接口设计过于fat, 其他模块不应该知道这些知识, 这些方法应该隐藏在内部, 不对外暴漏")]
        Task NotifyUpdate(int nofify_version);
        [System.Obsolete("需优化, 接口设计过于fat, 其他模块不应该知道这些知识, 这些方法应该隐藏在内部, 不对外暴漏")]
        bool IsNetError();
        void RemoveBlock(int id);
        void SubscribeEvents(IPPCAggragetorEvent aggragetorEvent);
       
        /// <summary>
        /// ids is a list of block ids, so a caller states the new order by id rather than by block
        /// object.
        /// </summary>
        void SortBlockList(List<int> ids);
        void UpdateSecuriesToBlock(int id, List<Security> securities);
        void UpdateIwencaiBlockXn(int id, string Xn);
        void UpdateNameToBlock(int id, string name);
        string GetBlockName(int id);
        [System.Obsolete("需优化, 接口设计过于fat, 其他模块不应该知道这些知识, 这些方法应该隐藏在内部, 不对外暴漏")]
        void SaveDoc();
        /// <summary>
        /// MaxCount is read-only for callers.
        /// </summary>
        int MaxCount { get; }
        Block GetNewBlock(int StartId);
        bool IsSelfBlockOrStrategyBlock(Block block);
        Block GetDefaultBlock(int id);
        void SetBlockLock(int id, bool islock);
        bool GetBlockLock(int id);
        [System.Obsolete("需优化, 和GetBlockSecurities功能重复了")]
        List<Security> GetSecuritysFormBlock(int id);
        
        /// <summary>
        /// Takes a long version, the same type DownloadRequest accepts.
        /// </summary>
        Task<bool> RevertCustomBlockVersion(long selectVersion);
        
        /// <summary>
        /// Subscribers are told apart by event, since one event covers the list of blocks and the
        /// other covers the securities in a block.
        /// </summary>
        event block_list_changed_handler BlockListChanged;
        event block_securities_changed_handler BlockSecuiritiesChanged;
    }
}
