using System.Text.Json;
using Weldalio.Sdk;

namespace Product.B2B
{
    /// <summary>
    /// What the B2B push client registers with (and logs out of) the push server: the signed-in
    /// user's id (a guest's from the passport, else <see cref="PushRegisterConst.GuestUid"/>), the
    /// passport's station type and app code (else the guest values of
    /// <see cref="PushRegisterConst"/>) and this machine's address as its device; the gateway
    /// editions (<see cref="IConfig.EnableSafetyNofificationCenter"/>) send the safety states.
    /// Taken when the client is made, after the sign-in.
    /// </summary>
    public class PushRegister
    {
        private readonly bool _safety;
        private readonly PushRegisterObject _register;

        public PushRegister() : this(B2BProduct.Config?.EnableSafetyNofificationCenter == true)
        {
        }

        internal PushRegister(bool safety)
        {
            _safety = safety;
            var passport = PassportParser.Current?.TcpClientServer;
            var token = NewProtocol.CurrentToken;
            _register = new PushRegisterObject
            {
                Uid = token != null && !token.IsGuest ? token.UserId : passport?.GuestUid ?? PushRegisterConst.GuestUid,
                Status = safety ? PushRegisterStatus.SafetyLogin : PushRegisterStatus.Login,
                StationType = string.IsNullOrEmpty(passport?.StationType) ? PushRegisterConst.NormalStationType : passport.StationType,
                AppCode = string.IsNullOrEmpty(passport?.AppCode) ? PushRegisterConst.NormalAppCode : passport.AppCode,
                DeviceToken = Utility.Instance.GetMacAddress("-"),
            };
        }

        public string UserId => _register.Uid;

        public string ToJson()
        {
            return JsonSerializer.Serialize(_register);
        }

        public string GetLogoutJson()
        {
            var logout = _register.Copy();
            logout.Status = _safety ? PushRegisterStatus.SafetyLogout : PushRegisterStatus.Logout;
            return JsonSerializer.Serialize(logout);
        }
    }
}
