namespace Product.B2B.ZenriZo
{
    /// <summary>
    /// The ZenriZo edition's settings: the base settings, under its own broker id.
    /// </summary>
    public class SpecialConfig : IConfig
    {
        public override string QSID => "351";
    }
}
