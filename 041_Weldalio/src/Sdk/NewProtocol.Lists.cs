namespace Weldalio.Sdk
{
    public static partial class NewProtocol
    {
        /// <summary>The user's self-stock list: the ISelfStockFun service the product registers (AppService).</summary>
        public static ISelfStockFun SelfStock => Jalsavan.Sdk.AppService.GetService<ISelfStockFun>();

        /// <summary>The user's blocks: the IBlockStockFun service the product registers (AppService).</summary>
        public static IBlockStockFun BlockStock => Jalsavan.Sdk.AppService.GetService<IBlockStockFun>();
    }
}
