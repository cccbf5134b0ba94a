namespace Product.B2B
{
    /// <summary>
    /// One security of a watch list as the local stock files keep it (<see cref="LocalStockInfo"/>,
    /// <see cref="StockInfoCache"/>): its market and code as text.
    /// </summary>
    public class SecurityItem
    {
        public string Market { get; set; }

        public string Code { get; set; }
    }
}
