/*
 * One bar's capital warehouse score, NaN until InitPreData sets it.
 */
namespace Weldalio.DataVisualization
{
    public class CapitalWarehouseItemData
    {
        public double WarehouseValue = double.NaN;
    }
}
