/*
 * Fixes this product's config values. OldPragramName is empty, the operation server, multi-trade
 * support and the safety notification center are switched on, and QSID is "63".
 */
namespace Product.B2B.LorroZa
{
    internal class SpecialConfig : IConfig
    {
        public override string OldPragramName => "";
        public override bool EnableOperationServer => true;
        public override bool Enable_MulitTradeSupport => true;
        public override bool EnableSafetyNofificationCenter => true;
        public override string QSID => "63"; // 代表券商证书
    }
}
