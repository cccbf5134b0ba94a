namespace Product.B2B.SydeNo
{
    /// <summary>
    /// The SydeNo edition's settings: the base settings, under its own broker id.
    /// </summary>
    public class SpecialConfig : IConfig
    {
        public override string QSID => "336";
    }
}
