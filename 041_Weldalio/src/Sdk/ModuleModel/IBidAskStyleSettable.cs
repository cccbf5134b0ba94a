namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// A bid/ask board that shows either the classic or the new style.
    /// </summary>
    public interface IBidAskStyleSettable
    {
        bool IsClassicStyle { get; set; }
    }
}
