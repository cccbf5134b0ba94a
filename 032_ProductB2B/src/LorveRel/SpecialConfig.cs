namespace Product.B2B.LorveRel
{
    /// <summary>
    /// The LorveRel edition's settings: the base settings, under its own broker id.
    /// </summary>
    public class SpecialConfig : IConfig
    {
        public override string QSID => "329";
    }
}
