namespace Weldalio.Api.QuotesCenter.SelfFormula.Types
{
    /// <summary>
    /// The user's custom-formula manager (SelfFormulaManager); its callers name no member.
    /// </summary>
    public interface ISelfFormulaManager
    {
    }
}
