namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// A strategy view that a favourites page hands the name of a new strategy to.
    /// </summary>
    public interface INewStrategySettable
    {
        string SetNewStrategyBtnMsg { set; }
    }
}
