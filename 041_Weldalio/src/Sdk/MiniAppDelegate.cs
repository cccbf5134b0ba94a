/*
 * Callback signature passing a MiniAppType message, a security and its name.
 */
using Weldalio.Core;
using Weldalio.Sdk;

namespace Weldalio.Sdk
{
    public delegate void MiniAppDelegate(MiniAppType type, Security se, string security_name);
}
