/*
 * Holds one signed-in session as plain strings, Expires included, together with the entered user
 * name and password, an error code and message, and an ExportConfig that returns the session as
 * XML.
 */
using System.Xml.Linq;

namespace Weldalio.Core.Interfaces.Auth
{
    public interface IAuthSession
    {
        bool IsBad { get; }
        string UserID { get; set; }
        string Account { get; set; }
        string Expires { get; set; }
        string ThirdSign { get; set; }
        string SessionID { get; set; }
        int ErrorCode { get; set; }
        string ErrorMessage { get; set; }
        string InputUserName { get; set; }
        string InputPassword { get; set; }
        XElement ExportConfig();

    }
}
