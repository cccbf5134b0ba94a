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
  }
}
