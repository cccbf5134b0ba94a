/*
 * Holds a block name and a flag for whether percentages need requesting.
 */
namespace Weldalio.Sdk
{
    public interface IBlockStockPercentSettable
    {
        bool NeedPercentRequest { set; get; }
        string BlockName { get; set; }
    }
}
