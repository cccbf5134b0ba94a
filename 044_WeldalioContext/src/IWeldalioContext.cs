/*
 * Root context that a plugin's Run receives. GetInterface gives typed lookup, and direct
 * properties give data access, tools, auxiliary facilities, business and command groups, app and
 * user info, rights, cookies and misc helpers.
 */
using Weldalio.Context.Misc;
using Weldalio.Core.Interfaces.Interface.DataAccess;

namespace Weldalio.Context
{
    public interface IWeldalioContext
    {
        T GetInterface<T>() where T : IWeldalioInterface;
        IDataAccessor DataAccessor { get; }
        IToolSet ToolSet { get; }
        IAuxiliaryFacilities AuxiliaryFacilities { get; }
        IAppBusiness AppBusiness { get; }
        IAppInfo AppInfo { get; }
        IAppCommand AppCommand { get; }
        IUserBusiness UserBusiness { get; }
        IRightCenter RightCenter { get; }
        ICookieManager CookieManager { get; }
        IUserInfo UserInfo { get; }
        IMiscHelper MiscHelper { get; }
    }
}
