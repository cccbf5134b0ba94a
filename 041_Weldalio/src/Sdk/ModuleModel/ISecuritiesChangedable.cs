namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// A grid that reports each change of its list of securities.
    /// </summary>
    public interface ISecuritiesChangedable
    {
        event SecuritiesChangedDelegate securities_changed;
    }
}
