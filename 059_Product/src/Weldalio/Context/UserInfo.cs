/*
 * Exposes the current user by reading DataCenter.Current.UserToken on every property access.
 * Values follow the live token, and most become null when there is no token. Token and RightCenter
 * throw NotSupportedException. Each instance holds one CookieManager. RaiseLoginStateChanged
 * invokes its event synchronously on the caller's thread.
 */
using Weldalio.Core;
using System;
using IAuthPassport = Weldalio.Core.Interfaces.Auth.IAuthPassport;
using IAuthPublicKey = Weldalio.Core.Interfaces.Auth.IAuthPublicKey;
using IAuthSession = Weldalio.Core.Interfaces.Auth.IAuthSession;

namespace Weldalio.Context
{
    public class UserInfo : IUserInfo
    {
        string IUserInfo.UserId => DataCenter.Current.UserToken?.UserId;

        /// <summary>
        /// UserName and UserAccount both return the token's Account.
        /// </summary>
        string IUserInfo.UserName => DataCenter.Current.UserToken?.Info?.Account;

        string IUserInfo.UserAccount => DataCenter.Current.UserToken?.Info?.Account;

        string IUserInfo.AvatarUri => string.Empty;

        /// <summary>
        /// The base directory is joined with users\ and the account name. With no token, the path
        /// ends at users\.
        /// </summary>
        string IUserInfo.UserDirectory => AppDomain.CurrentDomain.BaseDirectory + $"users\\{DataCenter.Current.UserToken?.Info?.Account}";

        string IUserInfo.Token => throw new NotSupportedException();

        IRightCenter IUserInfo.RightCenter => throw new NotSupportedException();

        ICookieManager IUserInfo.CookieManager => CookieManagerImpl;

        IAuthPublicKey IUserInfo.PublicKey => DataCenter.Current.UserToken?.AuthPublicKey;

        IAuthPassport IUserInfo.Passport => DataCenter.Current.UserToken?.AuthPassport;

        IAuthSession IUserInfo.Session => DataCenter.Current.UserToken?.Info;

        /// <summary>
        /// A single CookieManager is created per UserInfo and returned through the interface.
        /// </summary>
        public CookieManager CookieManagerImpl { get; } = new CookieManager();

        public event Action LoginStateChanged;
        public void RaiseLoginStateChanged() => LoginStateChanged?.Invoke();
    }
}
