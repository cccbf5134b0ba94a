namespace Weldalio.Core.Indicator
{
    /// <summary>
    /// The user's indicator manager (IUserBusiness.IndicatorManager).
    /// </summary>
    public interface IIndicatorManager
    {
    }
}
