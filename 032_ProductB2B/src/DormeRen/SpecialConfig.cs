namespace Product.B2B.DormeRen
{
    /// <summary>
    /// The DormeRen edition's settings: the base settings, under its own broker id.
    /// </summary>
    public class SpecialConfig : IConfig
    {
        public override string QSID => "331";
    }
}
