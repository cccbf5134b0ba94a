/*
 * Holds a user's login and session details as strings that outside code can read but only
 * subclasses can set.
 */
using Weldalio.Api.Quotes;

namespace Weldalio.Core.Common
{
    public class BaseAuth
    {
        /// <summary>
        /// All five setters are protected, so values come from a derived class.
        /// </summary>
        public string UserID { get; protected set; }
        public string Account { get; protected set; }
        public string Expires { get; protected set; }
        public string ThirdSign { get; protected set; }
        public string SessionID { get; protected set; }
    }
}
