namespace Product.B2B.MelleTor
{
    /// <summary>
    /// The MelleTor edition's settings: the base settings, under its own broker id.
    /// </summary>
    public class SpecialConfig : IConfig
    {
        public override string QSID => "346";
    }
}
