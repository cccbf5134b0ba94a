/*
 * DataCenter is a process-wide singleton, reached through Current, that owns three session
 * dispatchers (V2, V3 and a "vice" set) and exposes them as one data source. Its constructor wires
 * every V2 and V3 dispatcher event into the class's own events. It then applies
 * workspace\datacenter.xml, which can replace the configured server groups. Callers set UserToken,
 * call TryStartAsync to fill missing server groups from the passport and log in, and then send
 * requests or subscriptions through the V2 or V3 dispatcher. StartSessionMonitor runs an endless
 * loop that re-logs offline sessions, refreshes an expired passport and raises Onlined or Offlined
 * as the combined state changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Threading.Tasks;
using System.IO;
using Weldalio.Core.Protocols;
using System.Diagnostics;
using System.Reflection;
using Weldalio.Core.Interfaces;

namespace Weldalio.Core
{
  public class DataCenter : IConfigable
  {
    /// <summary>
    /// Cached config root; it stays null until ConfigXml first loads the file.
    /// </summary>
    XElement _ConfigXml = null;

    public event OnlinedEventHandler Onlined;

    public event OfflinedEventHandler Offlined;

    public event RequestingEventHandler Requesting;

    public event RequestedEventHandler Requested;

    public event ResponsedEventHandler Responsed;

    /// <summary>
    /// Pushed reuses the ResponsedEventHandler delegate type, so push and response handlers share
    /// one signature.
    /// </summary>
    public event ResponsedEventHandler Pushed;

    public event MarketInitialEventHandler MarketInitial;

    /// <summary>
    /// Only Current creates an instance. Instance property initializers run before this body, so
    /// the dispatchers already exist when the events are wired. ImportConfig runs last, so groups
    /// from the file are in place before TryStartAsync looks for empty lists.
    /// </summary>
    private DataCenter()
    {
      SubscribeV2Events();
      SubscribeV3Events();

      ImportConfig(ConfigXml);
    }



    internal DataSessionDispatcherV2  SessionDispatcherV2 { get; } = new DataSessionDispatcherV2();

    internal DataSessionDispatcherV3  SessionDispatcherV3 { get; } = new DataSessionDispatcherV3();

    /// <summary>
    /// The vice dispatcher's groups are not started directly; TryStartAsync copies them into the V3
    /// group list.
    /// </summary>
    internal DataSessionDispatcherV3 SessionDispatcherVice { get; } = new DataSessionDispatcherV3();

    public XElement ConfigXml
    {
      get
      {
        if (_ConfigXml == null)
        {
          // The file is resolved relative to the entry assembly's folder, not the working
          // directory. A missing or malformed file throws here, and the constructor calls this
          // during Current's static initialization.
          var designated_config_path = Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), @"workspace\datacenter.xml");
          var xe = XElement.Load(designated_config_path);
          _ConfigXml = xe;
        }
        return _ConfigXml;
      }
    }

    public bool IsOnline { get; internal set; }

    public bool IsWencaiTest { get; set; }

    public static DataCenter Current { get; } = new DataCenter();

    public UserToken UserToken { get; set; }

    /// <summary>
    /// UserToken and its Passport must be set before this call whenever either dispatcher has no
    /// groups yet. Groups already loaded from config are kept, because passport groups are only
    /// used to fill an empty list.
    /// </summary>
    public async Task<bool> TryStartAsync()
    {
      if (SessionDispatcherV2.DataServerGroups.Any() == false)
        SessionDispatcherV2.DataServerGroups = UserToken.Passport.ServerGroupsV2;

      if (SessionDispatcherV3.DataServerGroups.Any() == false)
        SessionDispatcherV3.DataServerGroups = this.UserToken.Passport.ServerGroupsV3;

      var task_v2_started_session = SessionDispatcherV2.TryStartAllSessionsAsync(this.UserToken);


      // Fallback vice endpoint, used only when the vice dispatcher has no groups and the V3 list
      // has no entry with the same host and port.
      var t= new DataServerGroup()
      {
        HostOrIp = "quote-vice.example",
        Port = 8602,
        ServiceTags = new string[] { "vices" },
        TagString = "",
        GroupName="",
        Priority= DataServerGroupPriority.Primary
      };

      // Configured vice groups are appended to the live V3 list. Items that Contains already finds
      // are skipped, so repeated calls do not add them twice.
      if(SessionDispatcherVice.DataServerGroups.Count>0)
      {
        foreach (var item in SessionDispatcherVice.DataServerGroups)
        {
          if (!ServerGroupsV3.Contains(item))
            ServerGroupsV3.Add(item);
        }
      }
      else
      {
        
        if (ServerGroupsV3!=null && !ServerGroupsV3.Any(g => g.HostOrIp == t.HostOrIp && g.Port == t.Port))
        {
          ServerGroupsV3.Add(t);
        }

      }

      // The test group is added without a duplicate check, so each call with IsWencaiTest set adds
      // another copy.
      if(IsWencaiTest)
      {
        var t2= new DataServerGroup()
        {
          HostOrIp = "quote-test.example",
          Port = 9602,
          ServiceTags = new string[] { "wencai" },
          TagString = "",
          GroupName="",
          Priority= DataServerGroupPriority.Primary
        };

        ServerGroupsV3.Add(t2);
      }
      
      // The V3 start runs alongside but is not awaited. The return value and the Onlined event
      // depend only on V2 having no offline sessions.
      var task_v3_started_session = SessionDispatcherV3.TryStartAllSessionsAsync(this.UserToken);
      await Task.WhenAll(task_v2_started_session);

      if (IsV2SessionOnlined)
      {
        IsOnline = true;
        Onlined?.Invoke();
      }

      return IsV2SessionOnlined;
    }

    /// <summary>
    /// Reads the server time from the first V2 session's login result. An empty dictionary makes
    /// First throw, and a null login result also throws; either way the local clock is used.
    /// </summary>
    public DateTime ServerTimeV2
    {
      get
      {
        try
        {
          var first = SessionDispatcherV2.SessionDictionary.First();
          return first.Value.CurrentLoginResult.ServerTime;
        }
        catch (Exception)
        {
          return DateTime.Now;
        }
      }
    }

    public DateTime ServerTimeV3
    {
      get
      {
        try
        {
          var first = SessionDispatcherV3.SessionDictionary.First();
          return first.Value.CurrentLoginResult.ServerTime;
        }
        catch (Exception)
        {
          return DateTime.Now;
        }
      }
    }

    public bool BratenorEnabled
    {
      get
      {
        try
        {
          var loginresult = SessionDispatcherV2.SessionDictionary.First().Value.CurrentLoginResult;
          // BRATENOR counts as enabled only when the first V2 session's login result lists the "C11"
          // channel. Any failure reading it reads as disabled.
          if (loginresult != null && loginresult.BratenorChannels != null && loginresult.BratenorChannels.Any() && loginresult.BratenorChannels.Contains("C11"))
          {
            return true;
          }
          else
            return false;
        }
        catch (Exception)
        {
          return false;
        }
      }
    }

    public async Task<DataResponseV2> RequestDataV2Async(string request_string)
    {
      return await SessionDispatcherV2.DispatchRequestAsync(request_string);
    }

  

    public DataPushJob SubscribeDataV2Async(string request_string)
    {
      return SessionDispatcherV2.DispatchSubscriptionAsync(request_string);
    }

    /// <summary>
    /// Reports V2 session state only.
    /// </summary>
    public string GetSesstionState()
    {
      return SessionDispatcherV2.GetSessionState();
    }

    public async Task<DataResponseV3> RequestDataV3Async(string request_string)
    {
      
        return await SessionDispatcherV3.DispatchRequestAsync(request_string);

     
    }

    public async Task<DataResponseV3> RequestDataV3Async(string request_string,string JsonString)
    {
      return await SessionDispatcherV3.DispatchRequestAsync(request_string,JsonString);
    }

    public DataPushJob SubscribeDataV3Async(string request_string)
    {
      return SessionDispatcherV3.DispatchSubscriptionAsync(request_string);
    }

    /// <summary>
    /// s2 follows s1 with no separator between them, so line breaks come only from the status
    /// strings themselves.
    /// </summary>
    public string GetSubscriptionStatus()
    {
      string s1 = SessionDispatcherV2.GetSubscriptionStatus();
      string s2 = SessionDispatcherV3.GetSubscriptionStatus();
      return $"\nv2 subs : {s1}v3 subs : {s2}\n\n";
    }

    /// <summary>
    /// Clears the list and then refills it; a null argument leaves the V2 groups empty.
    /// </summary>
    public void OverwriteServersGroupsV2(IList<DataServerGroup> servers_groups_v2)
    {
      this.SessionDispatcherV2.DataServerGroups.Clear();
      if (servers_groups_v2 != null)
      {
        this.SessionDispatcherV2.DataServerGroups.AddRange(servers_groups_v2);
      }
    }

    public void OverwriteServerGroupsV3(IList<DataServerGroup> servers_groups_v3)
    {
      this.SessionDispatcherV3.DataServerGroups.Clear();
      if (servers_groups_v3 != null)
      {
        this.SessionDispatcherV3.DataServerGroups.AddRange(servers_groups_v3);
      }
    }

    public void OverwriteServerGroupsVice(IList<DataServerGroup> servers_groups_v3)
    {
      this.SessionDispatcherVice.DataServerGroups.Clear();
      if (servers_groups_v3 != null)
      {
        this.SessionDispatcherVice.DataServerGroups.AddRange(servers_groups_v3);
      }
    }

    /// <summary>
    /// Configuration is import-only; exporting always throws.
    /// </summary>
    public XElement ExportConfig()
    {
      throw new NotSupportedException();
    }

    /// <summary>
    /// A Debug element without a Logger child or enable attribute throws here. Under DataSessions,
    /// the QuoteV2 and QuoteV3 nodes are required: First throws when either is missing, and that
    /// exception is not caught.
    /// </summary>
    public void ImportConfig(XElement xe)
    {
      #region  Debug
      var node_debug = xe.Element("Debug");
      if (node_debug != null)
      {
        Logger.EnableDebugLog = node_debug.Element("Logger").Attribute("enable").Value == "true";
      }
      #endregion

      #region DataSessionsElement
      var node_datasessions = xe.Element("DataSessions");
      if (node_datasessions != null)
      {
        var datasessions = node_datasessions.Elements("DataSession");
        var node_v2=datasessions.First(node=>node.Attribute("Type").Value=="QuoteV2");
        if (node_v2.Attribute("IsOverwritten").Value == "true")
        {
          // For example, IpOrUrl "h", Port "8602" and Tags "a,b" become HostOrIp "h", Port 8602
          // and ServiceTags ["a","b"]. ToList runs before the overwrite call, so a bad port throws
          // before the existing list is cleared.
          var servers_groups_v2 = node_v2.Elements("EndPoint").Select(ep_node =>
          {
            return new DataServerGroup()
            {
              HostOrIp = ep_node.Attribute("IpOrUrl").Value,
              Port = Convert.ToUInt16(ep_node.Attribute("Port").Value),
              ServiceTags = ep_node.Attribute("Tags").Value.Split(',')
            };
          });
          OverwriteServersGroupsV2(servers_groups_v2.ToList());
        }

        var node_v3 = datasessions.First(node => node.Attribute("Type").Value == "QuoteV3");
        if (node_v3.Attribute("IsOverwritten").Value == "true")
        {
          var servers_groups_v3 = node_v3.Elements("EndPoint").Select(ep_node =>
          {
            return new DataServerGroup()
            {
              HostOrIp = ep_node.Attribute("IpOrUrl").Value,
              Port = Convert.ToUInt16(ep_node.Attribute("Port").Value),
              ServiceTags = ep_node.Attribute("Tags").Value.Split(',')
            };
          });
          OverwriteServerGroupsV3(servers_groups_v3.ToList());
        }

        // Any exception in the vice block, including a missing QuoteVice node, is swallowed and
        // leaves the vice groups unchanged.
        try
        {
          var node_vice = datasessions.First(node => node.Attribute("Type").Value == "QuoteVice");
          if (node_vice != null && node_vice.Attribute("IsOverwritten").Value == "true")
          {
            var servers_groups_v3 = node_vice.Elements("EndPoint").Select(ep_node =>
            {
              return new DataServerGroup()
              {
                HostOrIp = ep_node.Attribute("IpOrUrl").Value,
                Port = Convert.ToInt16(ep_node.Attribute("Port").Value),
                ServiceTags = ep_node.Attribute("Tags").Value.Split(',')
              };
            });
            OverwriteServerGroupsVice(servers_groups_v3.ToList());
          }
        }
        catch (Exception)
        {
        }


      }
      #endregion
    }

    /// <summary>
    /// V2 and V3 forward into the same public events, so a handler can tell the source only from
    /// the argument it receives.
    /// </summary>
    void SubscribeV2Events()
    {
      SessionDispatcherV2.Requesting += request =>
      {
        Requesting?.Invoke(request);
      };

      SessionDispatcherV2.Requested += request =>
      {
        Requested?.Invoke(request);
      };

      SessionDispatcherV2.Responsed += response =>
      {
        Responsed?.Invoke(response);
      };

      SessionDispatcherV2.Pushed += response =>
      {
        Pushed?.Invoke(response);
      };

      SessionDispatcherV2.MarketInitialed += response =>
      {
        MarketInitial?.Invoke(response);
      };
    }

    void SubscribeV3Events()
    {
      SessionDispatcherV3.Requesting += request =>
      {
        Requesting?.Invoke(request);
      };

      SessionDispatcherV3.Requested += request =>
      {
        Requested?.Invoke(request);
      };

      SessionDispatcherV3.Responsed += response =>
      {
        Responsed?.Invoke(response);
      };

      SessionDispatcherV3.Pushed += response =>
      {
        Pushed?.Invoke(response);
      };

      SessionDispatcherV3.MarketInitialed += response =>
      {
        MarketInitial?.Invoke(response);
      };
    }

    /// <summary>
    /// Returns the dispatcher's live list, so changes made through it, like those in TryStartAsync,
    /// change what the dispatcher uses.
    /// </summary>
    public IList<DataServerGroup> ServerGroupsV2
    {
      get
      {
        return SessionDispatcherV2.DataServerGroups;
      }
    }

    public IList<DataServerGroup> ServerGroupsV3
    {
      get
      {
        return SessionDispatcherV3.DataServerGroups;
      }
    }

    /// <summary>
    /// Holds the task that StartSessionMonitor creates.
    /// </summary>
    Task MonitorTask { get; set; }

    /// <summary>
    /// A null or empty tag yields null. Tags containing one of the default-service markers look up
    /// the empty-string key in the matching dispatcher. Other tags are tried against V2 first, so
    /// V2 wins when both dictionaries hold the same key.
    /// </summary>
    public IDataSession FindSessionByTags(string session_tags)
    {
      if (string.IsNullOrEmpty(session_tags))
      {
        return null;
      }
      else
      {
        if (session_tags.Contains("v2 默认服务"))
        {
          session_tags = String.Empty;
          DataSessionV2 v2s;
          if (SessionDispatcherV2.SessionDictionary.TryGetValue(session_tags, out v2s))
          {
            return v2s;
          }
        }
        else if(session_tags.Contains("v3 默认服务"))
        {
          session_tags = String.Empty;
          DataSessionV3 v3s;
          if (SessionDispatcherV3.SessionDictionary.TryGetValue(session_tags, out v3s))
          {
            return v3s;
          }
        }
        else
        {
          DataSessionV2 v2s;
          if (SessionDispatcherV2.SessionDictionary.TryGetValue(session_tags, out v2s))
          {
            return v2s;
          }

          DataSessionV3 v3s;
          if (SessionDispatcherV3.SessionDictionary.TryGetValue(session_tags, out v3s))
          {
            return v3s;
          }
        }
        return null;
      }
    }

    public async Task<LoginResult> ManuSwitchSession(string tag_string,System.Net.IPEndPoint point)
    {
      // The tag must resolve to a session, because the result of FindSessionByTags is used without
      // a null check.
      var r = await FindSessionByTags(tag_string).LogoffAndLogin(point);

      // Set only after the re-login returns. The monitor then raises Onlined on its next pass that
      // finds every session online, and clears the flag.
      IsManualDisconnectedUnProcessed = true;
      return r;
    }

    bool IsManualDisconnectedUnProcessed { get; set; }

    /// <summary>
    /// Monitor poll intervals in milliseconds: a short wait after a reconnect attempt and a long
    /// wait while everything is online.
    /// </summary>
    static int CheckDelay { get; set; } = 1000;
    static int ChecklongDelay { get; set; } = 5000;

    public Task StartSessionMonitor()
    {
      // StartNew with an async lambda returns a Task wrapping the inner task. The returned task
      // completes at the lambda's first await, not when the loop ends.
      var task = Task.Factory.StartNew(async () =>
      {
        // The first check waits 10 seconds, giving TryStartAsync's logins time to finish.
        await Task.Delay(10000);
        while (true)
        {
          try
          {

            if (IsAllSessionOnlined)
            {
              if (IsManualDisconnectedUnProcessed)
              {
                IsOnline = true;
                Logger.Ok("Trigger Onlined Event !");
                Onlined?.Invoke();
                IsManualDisconnectedUnProcessed = false;
              }

              await Task.Delay(ChecklongDelay);
              continue;
            }
            else
            {
              // An expired passport is renewed with the stored user name and password before
              // reconnecting. If the renewal returns null, the old passport stays.
              if (UserToken != null && UserToken.Passport != null && UserToken.Passport.IsExpired)
              {

                var new_token = await AuthCenter.AuthB2CAsync(UserToken.Info.InputUserName, UserToken.Info.InputPassword);
                if (new_token != null)
                {
                  UserToken.Passport = new_token.Passport;
                  UserToken.ClearAuthBytes();
                }
              }

              IsOnline = false;

              Logger.Warning("Trigger Offlined Event !");

              // Offlined fires only when a V2 session is down. An outage that affects only V3 is
              // logged and reconnected without notifying subscribers.
              if (IsV2SessionOnlined == false)
              {
                Offlined?.Invoke();
              }
              else
              {
                Logger.Info("V3断线重连");
              }

              // Snapshots the offline sessions so that the set being re-logged does not change
              // while the tasks are built; each one tries its next server once.
              var offline_v2_sessions = SessionDispatcherV2.OfflinedSessions.ToList();
              var offline_v3_sessions = SessionDispatcherV3.OfflinedSessions.ToList();

              var tasks_1 = offline_v2_sessions.Select(v2s => v2s.LoginNextAsync(UserToken, false)).ToList();
              var tasks_2 = offline_v3_sessions.Select(v3s => v3s.LoginNextAsync(UserToken, false)).ToList();
              List<Task<LoginResult>> tasks = new List<Task<LoginResult>>();
              tasks.AddRange(tasks_1);
              tasks.AddRange(tasks_2);

              await Task.WhenAll(tasks);
            }

            await Task.Delay(CheckDelay);

            // After a recovered outage, Onlined is raised again; the IsOnline and Onlined steps
            // here and in TryStartAsync can each fire on their own.
            if (IsAllSessionOnlined)
            {
              IsOnline = true;
              Logger.Ok("Trigger Onlined Event !");
              Onlined?.Invoke();
            }
          }
          catch (Exception ee)
          {
            // Errors are logged and the loop continues, so the monitor never stops once started.
            Logger.Error(ee.ToString());
          }


        }




      }, TaskCreationOptions.LongRunning);

      MonitorTask = task;
      return task;
    }

    /// <summary>
    /// Also true when neither dispatcher has any sessions, since only offline sessions are counted.
    /// </summary>
    bool IsAllSessionOnlined
    {
      get
      {
        if (SessionDispatcherV2.OfflinedSessions.Any() || SessionDispatcherV3.OfflinedSessions.Any())
        {
          return false;
        }
        return true;
      }
    }

    bool IsV2SessionOnlined
    {
      get
      {
        if (SessionDispatcherV2.OfflinedSessions.Any())
        {
          return false;
        }
        return true;
      }
    }

    public IEnumerable<IDataSession> CurrentSessions
    {
      get
      {
        // The two sequences are concatenated lazily with V2 first, so each enumeration reads the
        // dispatchers' current sessions.
        return SessionDispatcherV2.Sessions.Cast<IDataSession>().Concat(SessionDispatcherV3.Sessions.Cast<IDataSession>());
      }
    }
  }
}
