using System.Collections.Generic;
using System.Windows.Controls;
using Weldalio.Context;
using Weldalio.Context.Misc;

namespace Weldalio.Sdk {
    /// <summary>
    /// The base has the same name, so it must stay fully qualified. Unqualified, it would resolve
    /// to this interface itself.
    /// </summary>
    public interface INotificationClient : Weldalio.Context.Misc.INotificationClient, IWeldalioInterface {
        void Start(List<ServerInfo> infos, Button lab);
        ServerInfo GetCurrentServer();
        List<ServerInfo> GetServerInfos();
        /// <summary>Makes the given push server the current one (the message center's server menu).</summary>
        void SwitchServer(ServerInfo info);
        /// <summary>Raised on the UI thread when the push connection comes up.</summary>
        event System.EventHandler Onlined;
        /// <summary>Raised on the UI thread when the push connection goes down.</summary>
        event System.EventHandler Offlined;
  }
}
