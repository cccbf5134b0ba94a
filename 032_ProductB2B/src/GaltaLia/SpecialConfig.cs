namespace Product.B2B.GaltaLia
{
    /// <summary>
    /// The GaltaLia edition's settings: the base settings, under its own broker id.
    /// </summary>
    public class SpecialConfig : IConfig
    {
        public override string QSID => "341";
    }
}
