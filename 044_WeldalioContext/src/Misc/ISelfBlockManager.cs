using System.Collections.Generic;
using System.Threading.Tasks;
using Weldalio.Core;
using System.Windows;

namespace Weldalio.Context.Misc
{
    /// <summary>
    /// 板块管理器，其中index为板块编号
    /// </summary>
    public interface ISelfBlockManager : IWeldalioInterface
    {
        /// <summary>
        /// 添加新板块,内部调用
        /// </summary>
        void AddBlock(string name, int id);

        /// <summary>
        /// 删除新板块
        /// </summary>
        bool RemoveBlock(int blockId);

        /// <summary>
        /// 板块是否包含该股票
        /// </summary>
        bool IsSecurityInBlock(Block block, Security security);

        /// <summary>
        /// 添加股票到板块当中
        /// </summary>
        bool AddSecurityToBlock(Block block, ICollection<Security> codes);

        /// <summary>
        /// 从板块当中删除股票
        /// </summary>
        bool DeleteSecurityFromBlock(Block block, ICollection<Security> codes);

        /// <summary>
        /// 获取所有节点总数
        /// </summary>
        int GetAllBlockListCount();

        /// <summary>
        /// 最大数量
        /// </summary>

        int MaxCount { get; set; }

        /// <summary>
        /// 板块最大可包含数量
        /// </summary>
        int MaxCountOfSecurityInBlock { get; }

        /// <summary>
        /// 当板块已达到最大时弹出提示
        /// </summary>
        void ShowMaxBlockTip(Window parentWindow);

        /// <summary>
        /// 将券商策略包含的代码保存到自选板块
        /// </summary>
        void ShowStrategySaveWindow<T>(string blockName, ICollection<Security> securities, ICollection<T> defs = null);

        /// <summary>
        /// 建立新的板块
        /// </summary>
        Block ShowCreateNewBlockWindow(Window parentWindow, string BlockName);

        /// <summary>
        /// 重命名板块
        /// </summary>
        Block ShowRenameBlockWindow(Window parentWindow, Block block);

        /// <summary>
        /// 获取非系统自建板块数量
        /// </summary>
        int GetUnSystemBlockCount();

        /// <summary>
        /// 对板块列表进行排序
        /// </summary>
        void SortBlockList(List<int> ids);

        /// <summary>
        /// 异步刷新板块信息
        /// </summary>
        Task AsyncUpdate();

        /// <summary>
        /// 同步刷新板块信息
        /// </summary>
        Task SyncUpdate();

        /// <summary>
        /// 获取板块列表序列
        /// </summary>
        List<int> GetBlockList();

        /// <summary>
        /// 获取新板块
        /// </summary>
        Block GetNewBlock(int StartId = 0);

        /// <summary>
        /// Returns the built-in block with the given id.
        /// </summary>
        Block GetDefaultBlock(int id);

        /// <summary>
        /// 注册事件
        /// </summary>
        void RegisterBlockListActionHandler(BlockListChangedHandler handler);

        /// <summary>
        /// 取消注册
        /// </summary>
        void UnRegisterBlockListActionHandler(BlockListChangedHandler handler);

        /// <summary>
        /// 注册事件
        /// </summary>
        void RegisterBlockSecurities(BlockSecuritiesChangedHandler handler);

        /// <summary>
        /// Removes a handler added through RegisterBlockSecurities; pass the same delegate instance
        /// or nothing is removed.
        /// </summary>
        void UnRegisterBlockSecurities(BlockSecuritiesChangedHandler handler);

        /// <summary>
        /// 列表改变
        /// </summary>
        public delegate void BlockListChangedHandler(BlockListChanged data);

        /// <summary>
        /// 成份股改变
        /// </summary>
        /// <param name="data">转发下来的数据</param>
        public delegate void BlockSecuritiesChangedHandler(BlockSecuritiesChanged data);
    }
}
