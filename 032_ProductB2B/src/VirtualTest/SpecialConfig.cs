namespace Product.B2B.VirtualTest
{
    /// <summary>
    /// The VirtualTest edition's settings: the base settings, under its own broker id.
    /// </summary>
    public class SpecialConfig : IConfig
    {
        public override string QSID => "348";
    }
}
