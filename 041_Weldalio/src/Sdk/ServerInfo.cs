namespace Weldalio.Sdk
{
    /// <summary>
    /// A value type holding the port as a string. A default instance has both fields null.
    /// </summary>
    public struct ServerInfo
    {
        public string ip;
        public string port;
    }
}
