using Weldalio.Core;

namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// A grid's notice to the page that holds it (IChangeCodeNotify.SendProcessMessage): the
    /// security picked, with the keyboard elf's cast arguments when it came from there.
    /// </summary>
    public delegate void SendSecurityInfoMessage(Security security, KeyboardElfResultCastArgs args);
}
