namespace Product.B2B.EvreRix
{
    /// <summary>
    /// The EvreRix edition's settings: the base settings, under its own broker id.
    /// </summary>
    public class SpecialConfig : IConfig
    {
        public override string QSID => "332";
    }
}
