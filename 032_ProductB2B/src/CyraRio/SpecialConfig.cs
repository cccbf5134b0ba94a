namespace Product.B2B.CyraRio
{
    /// <summary>
    /// The CyraRio edition's settings: the base settings, under its own broker id.
    /// </summary>
    public class SpecialConfig : IConfig
    {
        public override string QSID => "333";
    }
}
