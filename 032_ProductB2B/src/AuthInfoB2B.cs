/*
 * Builds an auth session from an auth-center XML response. The static factory parses the text,
 * keeps the parsed element and passes it to ImportConfig. ImportConfig reads the ret element's msg
 * and code; unless the code is negative, it takes the user ID from the item element's passport
 * attribute and fills the other session fields.
 */
using Weldalio.Core.Auth.V1;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Product.B2B
{
    using Weldalio.Core.Protocols;
    using System.Xml.Linq;
    class AuthInfoB2B : AuthSessionV1
    {
        public static AuthInfoB2B LoadFromAuthCenterResponse(string authCenterResponse)
        {
            var info = new AuthInfoB2B();
            var xml= XElement.Parse(authCenterResponse);
            info.imported_xe = xml;
            info.ImportConfig(xml);
            return info;
        }
        /// <summary>
        /// Private, so instances come only from LoadFromAuthCenterResponse.
        /// </summary>
        private AuthInfoB2B() { }
        public void ImportConfig(XElement xe)
        {
            var retInfo = xe.Element("ret");
            ErrorMessage = retInfo.Attribute("msg").Value;
            int result = 0;
            // A code that does not parse leaves ErrorCode unchanged, and the import goes on.
            if (int.TryParse(retInfo.Attribute("code").Value, out result))
            {
                ErrorCode = result;
                if (ErrorCode < 0)
                {
                    Logger.Info("ImportConfig ErrorCode小于0", true);
                    return;
                }
            }
            // Passport holds key=value pairs joined by '|'. For example, "a=1|userid=42" sets
            // UserID and Account to "42". A missing item or attribute gives an empty list.
            List<string> passportItems = xe.Element("item")?.Attribute("passport")?.Value?.Split('|')?.ToList();
            if (passportItems == null)
                passportItems = new List<string>();
            foreach (var perKeyValue in passportItems)
            {
                string[] keyValue = perKeyValue.Split('=');
                if (keyValue.Length == 2 && keyValue[0] == "userid")
                {
                    UserID = keyValue[1];
                    Account = keyValue[1];
                    break;
                }
            }
            // Each import gets a new random session ID.
            SessionID = System.Guid.NewGuid().ToString();
            RsaVersion = "";
            Expires = "";
            ThirdSign = "";
            UserAvatarUrl = "https://google.com/";
        }
    }
}
