namespace Product.B2B.TorbeVel
{
    /// <summary>
    /// The TorbeVel edition's settings: the base settings, under its own broker id.
    /// </summary>
    public class SpecialConfig : IConfig
    {
        public override string QSID => "335";
    }
}
