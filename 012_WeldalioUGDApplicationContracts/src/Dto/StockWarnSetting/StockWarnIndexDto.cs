/*
 * One condition entry in a warning's WarnIndexs list, pairing a condition with its entered value.
 */
namespace Weldalio.UGD.Application.Contracts.Dto.StockWarnSetting
{
    public class StockWarnIndexDto
    {
        public int Id { get; set; }
        /// <summary>
        /// An int here, while StockWarnDefaultValueGetDto carries CondId as a string.
        /// </summary>
        public int CondId { get; set; }
        public int CondType { get; set; }
        public string IndexText { get; set; }
        /// <summary>
        /// Kept as text whatever the condition's value type.
        /// </summary>
        public string IndexValue { get; set; }
        public string CondUnit { get; set; }
        public string CondText { get; set; }
    }
}
