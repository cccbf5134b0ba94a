/*
 * Single-method refresh contract that takes no arguments and returns nothing.
 */
namespace Weldalio.Sdk
{
    public interface IHistorySuperTraderRefresh
    {
        //修改时间控件刷新数据
        void StartRefreshData();
    }
}
