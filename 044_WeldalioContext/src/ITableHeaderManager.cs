namespace Weldalio.Context
{
    /// <summary>
    /// The user's table-header manager (IUserBusiness.TableHeaderManager).
    /// </summary>
    public interface ITableHeaderManager
    {
    }
}
