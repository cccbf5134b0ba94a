using Weldalio.Core;
using System.Collections.Generic;

namespace Weldalio.Context.Misc
{
    /// <summary>
    /// 如果需要调用IBlockStockFunc(板块ID，股票代码)或者DeleteSecuritiesFromBlock(板块ID，股票代码)的时候，
    /// 需要通过一个实现此接口的对象让前台执行了相应工作之后调用他。
    /// </summary>
    public interface IBlockStockChangeSetable
    {
        /// <summary>
        /// 描述一个股票是否在给定板块中。
        /// </summary>
        /// <param name="block"></param>
        /// <param name="security"></param>
        /// <returns></returns>
        bool IsInBlock(Block block, Security security);

        /// <summary>
        /// 把一组股票加入给定的板块
        /// </summary>
        /// <param name="block"></param>
        /// <param name="codes"></param>
        bool AddSecurityToBlock(Block block, List<Security> codes);

        /// <summary>
        /// 把一组股票从给定板块中删除。
        /// </summary>
        /// <param name="block"></param>
        /// <param name="codes"></param>
        bool DelBlock(Block block, List<Security> codes);
    }
}
