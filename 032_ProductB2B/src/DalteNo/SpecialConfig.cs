namespace Product.B2B.DalteNo
{
    /// <summary>
    /// The DalteNo edition's settings: the base settings, under its own broker id.
    /// </summary>
    public class SpecialConfig : IConfig
    {
        public override string QSID => "339";
    }
}
