namespace Product.B2B.TorlaRio
{
    /// <summary>
    /// The TorlaRio edition's settings: the base settings, under its own broker id.
    /// </summary>
    public class SpecialConfig : IConfig
    {
        public override string QSID => "349";
    }
}
