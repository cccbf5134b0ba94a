/*
 * Server information passed to Connect. It is serialized to JSON with null values left out and
 * handed to the native CreateSession call.
 */
using System.Collections.Generic;
namespace CSharpGMS.Business.Session
{
    public class ServerInfoModel
    {
        public List<Server> ServerList { get; set; } = new List<Server>();
        public List<Site> Sites { get; set; } = new List<Site>();
    }

    public class Server
    {
        public string Name { get; set; }
    }

    public class Site
    {
        public string Host { get; set; }
        public int Port { get; set; }
    }
}
