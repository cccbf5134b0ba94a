/*
 * String command names. Each value is spelled the same as its constant's name.
 */
namespace Product.B2B
{
    /// <summary>
    /// 交易命令
    /// </summary>
    public static class TransactionCommand
    {
        public const string RequestCode = "RequestCode";
        public const string ChangeCode = "ChangeCode";
        public const string UpdatePriceLine = "UpdatePriceLine";
        public const string DelLinePrice = "DelLinePrice";
    }
}
