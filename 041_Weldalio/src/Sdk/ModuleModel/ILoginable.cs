using Weldalio.Sdk.Controls;

namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// A source of login credentials and login outcomes.
    /// </summary>
    public interface ILoginable
    {
        /// <summary>
        /// User name and password are read-only.
        /// </summary>
        string UserName { get; }

        string Password { get; }

        /// <summary>
        /// Raised when login succeeds.
        /// </summary>
        event LoginOkHandler LoginSuccess;

        /// <summary>
        /// Returns whether login is being cancelled.
        /// </summary>
        bool IsCancelling();

        /// <summary>
        /// Builds a login message window; by default only the OK button is shown.
        /// </summary>
        LoginMessageWindow MakeLoginWindow(string message, string picKey,
            string title, bool showOk = true, bool showCancel = false);
    }
}
