namespace Product.B2B.JalbeRio
{
    /// <summary>
    /// The JalbeRio edition's settings: the base settings, under its own broker id.
    /// </summary>
    public class SpecialConfig : IConfig
    {
        public override string QSID => "330";
    }
}
