namespace Product.B2B.SyriTro
{
    /// <summary>
    /// The SyriTro edition's settings: the base settings, under its own broker id.
    /// </summary>
    public class SpecialConfig : IConfig
    {
        public override string QSID => "334";
    }
}
