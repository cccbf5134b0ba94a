namespace Product.B2B.ZalmeVo
{
    /// <summary>
    /// The ZalmeVo edition's settings: the base settings, under its own broker id.
    /// </summary>
    public class SpecialConfig : IConfig
    {
        public override string QSID => "345";
    }
}
