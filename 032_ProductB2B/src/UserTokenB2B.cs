/*
 * Round-trips the token through XML: ImportConfig rebuilds the public key, session info and
 * passport from named child elements, and ExportConfig writes them under an AuthTokenV1 root.
 */
using Weldalio.Core.Auth.V1;
using Weldalio.Core.Interfaces.Auth;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Xml.Linq;

namespace Product.B2B
{
    public class UserTokenB2B: AuthTokenV1
    {
        /// <summary>
        /// StartsWith here is case-sensitive, so "Guest1" is not a guest.
        /// </summary>
        public override bool IsGuest => Info.Account.StartsWith("guest");

        public void ImportConfig(XElement xe)
        {
            // Each loader gets the first child node's XML text; a missing or empty element throws
            // NullReferenceException.
            AuthPublicKey = AuthPublicKeyV1.LoadFromAuthCenterResponse(xe.Element("AuthPublicKeyV1").FirstNode.ToString());
            Info = AuthInfoB2B.LoadFromAuthCenterResponse(xe.Element("AuthSessionV1").FirstNode.ToString());
            AuthPassport = AuthPassportB2B.LoadFromAuthCenterResponse(xe.Element("AuthPassportV1").FirstNode.ToString());
        }

        public XElement ExportConfig()
        {
            XElement xe = new XElement("AuthTokenV1");
            xe.Add(AuthPublicKey.ExportToXml());
            xe.Add(Info.ExportConfig());
            xe.Add(AuthPassport.ExportConfig());
            return xe;
        }
    }
}
