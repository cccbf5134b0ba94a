namespace Product.B2B
{
    /// <summary>
    /// The trade commands of an edition (IConfig.TradeCommands, made by the instance factory); an
    /// edition derives from it to change them.
    /// </summary>
    public class TradeCommandsConfig
    {
        /// <summary>
        /// Whether the trade commands include those of the Shanghai/Shenzhen-Hong Kong connect.
        /// </summary>
        public virtual bool IsSupportHsgt => false;
    }
}
