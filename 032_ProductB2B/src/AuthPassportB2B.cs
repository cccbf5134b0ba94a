using System;
using System.Globalization;
using System.Xml.Linq;
using Weldalio.Core.Auth.V1;
using Weldalio.Core.Interfaces.Auth;

namespace Product.B2B
{
    /// <summary>
    /// The B2B sign-in's passport: the auth centre's passport reply read as <see cref="AuthPassportV1"/> reads it
    /// (the saved token, <see cref="UserTokenB2B.ImportConfig"/>, loads it back from its "AuthPassportV1" element).
    /// </summary>
    public class AuthPassportB2B : AuthPassportV1
    {
        public static new AuthPassportB2B LoadFromAuthCenterResponse(string authCenterResponse)
        {
            var passport = new AuthPassportB2B();
            var xml = XElement.Parse(authCenterResponse);
            passport.imported_xe = xml;
            passport.ImportConfig(xml);
            return passport;
        }

        private AuthPassportB2B() { }

        /// <summary>
        /// The Level-2 (B2C) passport that comes with this sign-in: kept from the token signed in before while it is
        /// valid, else asked for again (<see cref="AuthCenterTcpB2B.AuthAsync"/>).
        /// </summary>
        public IAuthPassport B2CPassport { get; set; }

        /// <summary>
        /// Whether a passport's "signvalid" time (yyyyMMddHH, local time, as the cookie requests send it) has passed.
        /// No time, or one that does not read, counts as expired, so a saved passport is then asked for again.
        /// </summary>
        public static bool IsDateExpired(string signValid)
        {
            if (!DateTime.TryParseExact(signValid?.Trim(), "yyyyMMddHH", CultureInfo.InvariantCulture, DateTimeStyles.None, out var validTo))
            {
                return true;
            }
            return validTo <= DateTime.Now;
        }
    }
}
