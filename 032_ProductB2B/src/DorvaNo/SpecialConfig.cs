namespace Product.B2B.DorvaNo
{
    /// <summary>
    /// The DorvaNo edition's settings: the base settings, under its own broker id.
    /// </summary>
    public class SpecialConfig : IConfig
    {
        public override string QSID => "340";
    }
}
