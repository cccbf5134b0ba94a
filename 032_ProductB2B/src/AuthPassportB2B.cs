using System.Xml.Linq;
using Weldalio.Core.Auth.V1;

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
    }
}
