namespace Product.B2B.QuameNo
{
    /// <summary>
    /// The QuameNo edition's settings: the base settings, under its own broker id.
    /// </summary>
    public class SpecialConfig : IConfig
    {
        public override string QSID => "347";
    }
}
