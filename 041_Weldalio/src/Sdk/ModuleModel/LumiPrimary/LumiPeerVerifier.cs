using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;

namespace Weldalio.Sdk.ModuleModel.LumiPrimary;

/// <summary>
/// Checks that a process is the Lumi shell the bootstrap names: the same process id, the same
/// executable path, lying in the program's own folder, and the same creation time (as a Windows
/// file time). A process that cannot be read fails the check.
/// </summary>
public sealed class LumiPeerVerifier
{
    private readonly PrimaryBootstrap bootstrap;
    private readonly string baseDirectory;

    public LumiPeerVerifier(PrimaryBootstrap bootstrap, string baseDirectory)
    {
        this.bootstrap = bootstrap ?? throw new ArgumentNullException(nameof(bootstrap));
        this.baseDirectory = Path.GetFullPath(baseDirectory);
    }

    /// <summary>The check made once at start, before the control session opens.</summary>
    public bool VerifyStartupIdentity(Process peer)
    {
        return Verify(peer);
    }

    public bool Verify(Process peer)
    {
        try
        {
            if (peer == null || peer.HasExited || peer.Id != bootstrap.ClientPid)
            {
                return false;
            }
            var path = Path.GetFullPath(peer.MainModule.FileName);
            return string.Equals(path, Path.GetFullPath(bootstrap.ClientPath), StringComparison.OrdinalIgnoreCase)
                && string.Equals(Path.GetDirectoryName(path), baseDirectory.TrimEnd(Path.DirectorySeparatorChar), StringComparison.OrdinalIgnoreCase)
                && peer.StartTime.ToFileTime().ToString(CultureInfo.InvariantCulture) == bootstrap.ClientCreationFileTime;
        }
        catch (Exception)
        {
            return false;
        }
    }
}
