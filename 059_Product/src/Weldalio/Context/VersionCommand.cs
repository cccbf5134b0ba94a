/*
 * Starts a user-requested update check through AutoCheckVersion without awaiting it, or starts a
 * rollback through LauncherManager.
 */
using Weldalio.Context;
using Weldalio.Sdk;
using Weldalio.Sdk.Sylelia;
using Weldalio.CompositeControl;
using Weldalio.Util;

namespace Weldalio.Context
{
    internal class VersionCommand : Singleton<VersionCommand>, IVersionCommand
    {
        public void CheckNewVersion()
        {
            AutoCheckVersion.Current.StartHandCheckAsync();
        }

        public void CheckRollBackVersion()
        {
            LauncherManager.StartRollBack();
        }
    }
}
