namespace Weldalio.Core.Interfaces.DataAccess.Business
{
    /// <summary>
    /// How order levels are grouped; the values are fixed at 0 and 1.
    /// </summary>
    public enum OrderLevelsType
    {
        OrderByLevel = 0,
        OrderByPrice = 1,
    }
}
