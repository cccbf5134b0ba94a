namespace Product.B2B.GaldaTia
{
    /// <summary>
    /// The GaldaTia edition's settings: the base settings, under its own broker id.
    /// </summary>
    public class SpecialConfig : IConfig
    {
        public override string QSID => "338";
    }
}
