namespace Product.B2B.CyriVio
{
    /// <summary>
    /// The CyriVio edition's settings: the base settings, under its own broker id.
    /// </summary>
    public class SpecialConfig : IConfig
    {
        public override string QSID => "350";
    }
}
