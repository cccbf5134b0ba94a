/*
 * Holds the settings for filtering special stocks: a block choice and a listed-days count. The
 * parameterless constructor defaults them to no block and 1 day.
 */
namespace Weldalio.Sdk.Controls
{
    /// <summary>
    /// 过滤特殊股票模块
    /// </summary>
    public class FilterSpecialStockMode
    {
        public FilterBlock filterBlock
        {
            get; set;
        }
        public int listedDays
        {
            get; set;
        }

        public FilterSpecialStockMode()
        {
            filterBlock = FilterBlock.None;
            listedDays = 1;
        }

        public FilterSpecialStockMode(FilterBlock filterBlock, int days)
        {
            this.filterBlock = filterBlock;
            listedDays = days;
        }

        /// <summary>
        /// 重置
        /// </summary>
        public void ClearData()
        {
            // The reset keeps no block but sets the days to 0, not to the 1 of the parameterless
            // constructor.
            filterBlock = FilterBlock.None;
            listedDays = 0;
        }
    }
}
