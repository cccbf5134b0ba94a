namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// A chart widget that maps the security it is given to a related one (its index, its Hong Kong
    /// counterpart) before showing it, as the combined trend/candle chart switches it.
    /// </summary>
    public interface IRelativeSecurityType
    {
        security_releted_type releted_type { set; }
    }
}
