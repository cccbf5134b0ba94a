namespace Product.B2B.GarleVo
{
    /// <summary>
    /// The GarleVo edition's settings: the base settings, under its own broker id.
    /// </summary>
    public class SpecialConfig : IConfig
    {
        public override string QSID => "343";
    }
}
