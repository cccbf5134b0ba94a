namespace Product.B2B.ZalvoVel
{
    /// <summary>
    /// The ZalvoVel edition's settings: the base settings, under its own broker id.
    /// </summary>
    public class SpecialConfig : IConfig
    {
        public override string QSID => "328";
    }
}
