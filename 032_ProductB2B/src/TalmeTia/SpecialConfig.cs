namespace Product.B2B.TalmeTia
{
    /// <summary>
    /// The TalmeTia edition's settings: the base settings, under its own broker id.
    /// </summary>
    public class SpecialConfig : IConfig
    {
        public override string QSID => "342";
    }
}
