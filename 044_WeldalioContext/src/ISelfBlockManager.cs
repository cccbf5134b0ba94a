using System.Collections.Generic;
using Block = Weldalio.Core.Block;

namespace Weldalio.Context
{
    /// <summary>
    /// 自定义组合指标分组管理器
    /// </summary>
    public interface ISelfBlockManager : IUserDefinedBlockManager, IWeldalioInterface
    {
        /// <summary>
        /// 根据板块信息获取用户自定义板块
        /// </summary>
        ISelfBlock GetSelfBlock(Block block);

        /// <summary>
        /// 创建自定义分组，默认添加到末尾
        /// </summary>
        /// <param name="name">组名</param>
        ISelfBlock CreateBlock(string name);
        
        /// <summary>
        /// 删除自定义分组
        /// </summary>
        /// <param name="block"></param>
        /// <returns></returns>
        void DeleteSelfBlock(ISelfBlock block);
        
        /// <summary>
        /// 移动自定义分组到指定分组前
        /// </summary>
        /// <param name="block"></param>
        /// <param name="refBlock"></param>
        /// <returns></returns>
        void MoveBlockBefore(ISelfBlock block, ISelfBlock refBlock);
        
        /// <summary>
        /// 移动自定义分组到指定分组后
        /// </summary>
        /// <param name="block"></param>
        /// <param name="refBlock"></param>
        /// <returns></returns>
        void MoveBlockAfter(ISelfBlock block, ISelfBlock refBlock);
        
        /// <summary>
        /// 获取所有自定义分组，按用户添加顺序排序
        /// </summary>
        IReadOnlyList<ISelfBlock> GetBlocks();

    }
}
