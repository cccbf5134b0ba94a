/*
 * Plain settings holders: ConnectionSettings carries one WeldalioProxy, whose string fields start
 * empty while ProxyType and UserGreenTunnel keep their type defaults.
 */
using Newtonsoft.Json;
using CSharpGMS.defines;

namespace Weldalio.Sdk {
  public class WeldalioProxy 
  {
    public ProxyType ProxyType { get; set; }
    public string Address { get; set; } = string.Empty;
    public string Port { get; set; } = string.Empty;
    public string UserName { get; set; } = string.Empty;
    public string Password { get; set; } = string.Empty;
    public bool UserGreenTunnel { get; set; }
  }

  public class ConnectionSettings {
    public WeldalioProxy Proxy {
      get;
      set;
    }
  }

}
