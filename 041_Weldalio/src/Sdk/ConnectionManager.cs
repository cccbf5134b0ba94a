/*
 * Reads connection and proxy settings from weldalio.xml in the application's base directory. The
 * first call to instance() creates the shared object and loads the file once into a static
 * XmlDocument shared by every instance. The getters look up fixed paths in that document and
 * return default values when a node is missing or any step throws. Call instance() before the
 * getters: an object built with the public constructor alone finds xml_doc still null, so each
 * getter's lookup throws and the getter returns its default.
 */
using System;
using System.IO;
using System.Xml;
using CSharpGMS.defines;
namespace Weldalio.Sdk
{
	public class ConnectionManager
	{
		private static ConnectionManager _instance = null;

		private static XmlDocument xml_doc = null;

		private static string file_path = string.Empty;

		private const string server_path = "weldalio/servers/item";

		private const string proxy_path = "weldalio/proxy/item";

		public ConnectionManager()
		{
		}

		public static ConnectionManager instance()
		{
			if (ConnectionManager._instance == null)
			{
				ConnectionManager._instance = new ConnectionManager();
				ConnectionManager.xml_doc = new XmlDocument();
				// BaseDirectory is used rather than the working directory, so the file is found
				// beside the executable wherever the process was started from.
				ConnectionManager.file_path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "weldalio.xml");
				try
				{
					// A missing or malformed file is swallowed, leaving an empty document in which
					// every SelectSingleNode returns null.
					ConnectionManager.xml_doc.Load(ConnectionManager.file_path);
				}
				catch (Exception)
				{
				}
			}
			return ConnectionManager._instance;
		}

		public ServerInfo GetServerInfo()
		{
			ServerInfo result = default(ServerInfo);
			try
			{
				XmlNode xmlNode = ConnectionManager.xml_doc.SelectSingleNode(server_path);
				if (xmlNode != null)
				{
					// Only the first matching item node is read; an absent attribute throws here
					// and the catch resets result.
					result.ip = xmlNode.Attributes["ip"].Value;
					result.port = xmlNode.Attributes["port"].Value;
				}
			}
			catch
			{
				result = default(ServerInfo);
			}
			return result;
		}

		public void SetServerInfo(ServerInfo sInfo)
		{
			try
			{
				XmlNode xmlNode = ConnectionManager.xml_doc.SelectSingleNode(server_path);
				if (xmlNode != null)
				{
					xmlNode.Attributes["ip"].Value = sInfo.ip;
				}
			}
			catch
			{
			}
		}

		public WeldalioProxy GetWeldalioProxy()
		{
			WeldalioProxy result;
			try
			{
				WeldalioProxy weldalioProxy = new WeldalioProxy();
				XmlNode xmlNode = ConnectionManager.xml_doc.SelectSingleNode(proxy_path);
				if (xmlNode != null)
				{
					string value = xmlNode.Attributes["type"].Value;
					// The type attribute must be an integer string, for example "2" becomes
					// (ProxyType)2; non-numeric text throws FormatException.
					weldalioProxy.ProxyType = (ProxyType)int.Parse(value);
					weldalioProxy.Address = xmlNode.Attributes["address"].Value;
					weldalioProxy.Port = xmlNode.Attributes["port"].Value;
					weldalioProxy.UserName = xmlNode.Attributes["username"].Value;
					weldalioProxy.Password = xmlNode.Attributes["password"].Value;
					// Convert.ToBoolean accepts only "true" or "false" in any letter case, so "1"
					// throws and all fields read so far are discarded.
					weldalioProxy.UserGreenTunnel = Convert.ToBoolean(xmlNode.Attributes["greentunnel"].Value);
				}
				// With no proxy node the caller gets a blank proxy, the same as on failure.
				result = weldalioProxy;
			}
			catch
			{
				result = new WeldalioProxy();
			}
			return result;
		}

		public void SetCurrentServer(ServerInfo sInfo)
		{
		}
	}
}
