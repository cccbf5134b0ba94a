namespace Product.B2B.FenviVio
{
	/// <summary>
	/// Edition switches for FenviVio; the program name is empty and multi-trade support is on.
	/// </summary>
	internal class SpecialConfig : IConfig
	{
		public override string OldPragramName => "";

		public override bool EnableOperationServer => true;

		public override bool Enable_MulitTradeSupport => true;

        public override string QSID => "327";
    }
}
