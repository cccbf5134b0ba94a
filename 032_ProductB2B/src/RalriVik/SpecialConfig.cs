namespace Product.B2B.RalriVik
{
    /// <summary>
    /// The RalriVik edition's settings: the base settings, under its own broker id.
    /// </summary>
    public class SpecialConfig : IConfig
    {
        public override string QSID => "344";
    }
}
