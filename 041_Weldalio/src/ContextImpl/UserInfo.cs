/*
 * Exposes the signed-in user's details by reading DataCenter.Current.UserToken on every access, so
 * the values follow token changes and are null when there is no token. AvatarUri is empty unless
 * the session is an AuthSessionV1. Other code calls the two raise methods to fire
 * LoginStateChanged and PassportChanged, and RightCenter listens for PassportChanged.
 */
using System;
using Weldalio.Context;
using Weldalio.Util;
using Weldalio.Core;

namespace Weldalio.ContextImpl
{
    public class UserInfo : Singleton<UserInfo>, IUserInfo
    {
        string IUserInfo.UserId => DataCenter.Current.UserToken?.UserId;

        string IUserInfo.UserName => DataCenter.Current.UserToken?.Info?.Account;

        string IUserInfo.UserAccount => DataCenter.Current.UserToken?.Info?.Account;

        string IUserInfo.AvatarUri => DataCenter.Current.UserToken?.Info is Core.Auth.V1.AuthSessionV1 session ? session.UserAvatarUrl : string.Empty;

        string IUserInfo.UserDirectory => AppDomain.CurrentDomain.BaseDirectory + "users\\" +  DataCenter.Current.UserToken?.Info?.Account;

        Core.Interfaces.Auth.IAuthPublicKey IUserInfo.PublicKey => DataCenter.Current.UserToken?.AuthPublicKey;

        Core.Interfaces.Auth.IAuthPassport IUserInfo.Passport => DataCenter.Current.UserToken?.AuthPassport;

        Core.Interfaces.Auth.IAuthSession IUserInfo.Session => DataCenter.Current.UserToken?.Info;

        public event Action LoginStateChanged;

        public event Action PassportChanged;

        public void RaiseLoginStateChanged()
        {
            LoginStateChanged?.Invoke();
        }

        public void TriggerPassportChanged()
        {
            PassportChanged?.Invoke();
        }
    }
}
