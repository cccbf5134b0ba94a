namespace Product.B2B.ZalvoTro
{
    /// <summary>
    /// The ZalvoTro edition's settings: the base settings, under its own broker id.
    /// </summary>
    public class SpecialConfig : IConfig
    {
        public override string QSID => "337";
    }
}
