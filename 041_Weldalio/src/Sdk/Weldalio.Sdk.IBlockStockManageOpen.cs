/*
 * Single-method contract that opens the block stock management view.
 */
namespace Weldalio.Sdk
{
    public interface IBlockStockManageOpen
    {
        void OpenBlockStockManage();
    }
}
