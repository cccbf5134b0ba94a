/*
 * Bundles one UserInfo and one UserBusiness, both created when the UserContext is constructed; the
 * interface properties return those same objects, so state changed through either view is shared.
 */
using Weldalio.Context;
using Weldalio.ContextImpl;

namespace Product.Voyager
{
    public class UserContext : IUserContext
    {
        public UserInfo UserInfoImpl { get; } = new UserInfo();

        public UserBusiness UserBusinessImpl { get; } = new UserBusiness();

        public IUserInfo UserInfo
        {
            get
            {
                return UserInfoImpl;
            }
        }

        public IUserBusiness UserBusiness
        {
            get
            {
                return UserBusinessImpl;
            }
        }
    }
}
