/*
 * Implements IWeldalioContext by lazily creating one BrisaLioContext and one UserContext and
 * caching them in public fields. AppContext and AppContextImpl both go through GetAppContext, and
 * CurrentUserContext and CurrentUserContextImpl both go through GetCurrentUserContext, so each
 * pair yields the same object. The Impl variants differ only in exposing the concrete types.
 */
using Weldalio.Context;

namespace Product.Voyager
{
    class WeldalioContext : IWeldalioContext
    {
        /// <summary>
        /// These fields are public and nullable, and if one is set back to null, the next read
        /// builds a fresh BrisaLioContext, which also starts without a BlockManager.
        /// </summary>
        public BrisaLioContext? _appContextImpl;
        public UserContext? _currentUserContextImpl;

        private BrisaLioContext GetAppContext()
        {
            if (_appContextImpl == null)
            {
                _appContextImpl = new BrisaLioContext();
            }
            return _appContextImpl;
        }

        private UserContext GetCurrentUserContext()
        {
            if (_currentUserContextImpl == null)
            {
                _currentUserContextImpl = new UserContext();
            }
            return _currentUserContextImpl;
        }

        /// <summary>
        /// 所有上下文管理接口
        /// </summary>
        public IBrisaLioContext AppContext
        {
            get
            {
                return GetAppContext();
            }
        }

        /// <summary>
        ///  当前用户的上下文管理接口
        /// </summary>
        public IUserContext CurrentUserContext
        {
            get
            {
                return GetCurrentUserContext();
            }
        }

        /// <summary>
        /// 这个只对HevoSdkImpl内部使用。
        /// </summary>
        public BrisaLioContext AppContextImpl
        {
            get
            {
                return GetAppContext();
            }
        }

        /// <summary>
        /// 这个只对HevoSdkImpl内部使用。
        /// </summary>
        public UserContext CurrentUserContextImpl
        {
            get
            {
                return GetCurrentUserContext();
            }
        }
    }
}
