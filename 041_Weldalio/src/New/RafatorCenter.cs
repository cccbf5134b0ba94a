/*
 * Holds the process-wide entry point to the quote server: it picks a server, opens a
 * QuoteSessionV3 to it, and sends large-deal requests over that session. IsEnable checks once
 * whether an EventWaitHandle can be created and caches the answer; SwitchServer and the request
 * methods return at once when it fails. Start picks a random server from GetBkServerInfos and
 * calls SwitchServer, which replaces session_v3 on a background task and records the server once
 * that session raises Started. The request methods use whatever session_v3 holds when called and
 * deliver results through the OnSuperCashMarketReply callback on the session's receive path.
 */
using Weldalio;
using Weldalio.Sdk;
using Weldalio.Core;
using Weldalio.Common;
using System.Threading;
using System;
using System.Threading.Tasks;
using System.Net;
using System.Collections.Generic;
using System.Linq;

namespace Weldalio.New
{
    public class RafatorCenter
    {
        enum enable_state
        {
            unknow,
            enable,
            disable
        }
        static RafatorCenter _Current;
        /// <summary>
        /// Created on first access, without any locking.
        /// </summary>
        public static RafatorCenter Current { 
            get
            {
                if (_Current == null)
                {
                    _Current = new RafatorCenter();
                }
                return _Current;
            }        
        }
        static enable_state _State = enable_state.unknow;

        /// <summary>
        /// Only the first call does the check; later calls return the cached result.
        /// </summary>
        public static bool IsEnable()
        {
            if (_State == enable_state.enable)
            {
                return true;
            }
            if (_State == enable_state.disable)
            {
                return false;
            }
            // Set to disable before the check, so if constructing the handle throws, the cached
            // answer stays disable.
            _State = enable_state.disable;
            try
            {
                EventWaitHandle event_wait_handle = new EventWaitHandle(false, EventResetMode.ManualReset);
            }catch(Exception ex)
            {
                //有些win7机器会包找不到_PInvokeDll;target dll could not be loaded
                return false;
            }
            _State = enable_state.enable;
            return true;
        }

        private Weldalio.Sdk.ServerInfo cur_sever;
        
        /// <summary>
        /// The servers the RafatorServers element of workspace\datacenter.xml names, when it names any;
        /// else DNS results first, then two fixed fallback hosts unless DNS already returned them,
        /// all on the same port. A DNS failure leaves only the fallbacks, so the list is never
        /// empty.
        /// </summary>
        public List<ServerInformation> GetBkServerInfos()
        {
            // When the config has no RafatorServers element, the ?. yields null and ?? turns it
            // into an empty list.
            List<ServerInformation> xddItem = DataCenter.Current.ConfigXml.Element("RafatorServers")?.Elements("Server")
                .Select(server => new ServerInformation() { Ip = (string)server.Attribute("ip"), Port = (string)server.Attribute("port") }).ToList()
                ?? new List<ServerInformation>();
            if (xddItem.Count > 0)
            {
                return xddItem;
            }
            // Records the DNS addresses so the fixed fallback hosts are not added twice.
            List<string> hasAdd = new List<string>();
            try
            {
                IPHostEntry hostInfo = Dns.GetHostEntry("quotes.example");             
                foreach (IPAddress ipa in hostInfo.AddressList)
                {
                    xddItem.Add(new ServerInformation() { Ip = ipa.ToString(), Port = "8602" });
                    hasAdd.Add(ipa.ToString());
                }
            }
            catch(Exception ex)
            {
                
            }
            if (!hasAdd.Contains("203.0.113.10"))
            {
                xddItem.Add(new ServerInformation() { Ip = "203.0.113.10", Port = "8602" });
            }
            if (!hasAdd.Contains("203.0.113.11"))
            {
                xddItem.Add(new ServerInformation() { Ip = "203.0.113.11", Port = "8602" });
            }
            return xddItem;
        }

        private RafatorCenter()
        {
        }

        public QuoteSessionV3 session_v3 = null;
        public void Start()
        {             
            // Seeded with the current second, so calls within the same second pick the same index.
            Random rdm = new Random(DateTime.Now.Second);
            List<ServerInformation> server_array = GetBkServerInfos();
            int item = rdm.Next(0, server_array.Count);
            SwitchServer(server_array[item].Ip, server_array[item].Port);            
        }
        public void SwitchServer(string ip, string port) {
            if (!RafatorCenter.IsEnable())
            {
                return;
            }
            // Clears session_v3 at once, so request methods return early until the background task
            // installs the new session.
            QuoteSessionV3 old_session = Interlocked.Exchange(ref session_v3, null);
            if (old_session != null)
            {
                old_session.StopSession();
            }
            Task.Factory.StartNew(() =>
            {
                QuoteSessionV3 session = new QuoteSessionV3();
                // Another SwitchServer may have installed a session in the meantime; that one is
                // stopped so only the newest is kept.
                QuoteSessionV3 previous = Interlocked.Exchange(ref session_v3, session);
                if (previous != null)
                {
                    previous.StopSession();
                }
                EventWaitHandle event_wait_handle = new EventWaitHandle(false, EventResetMode.ManualReset);
                IPEndPoint remote_endpoint = new IPEndPoint(IPAddress.Parse(ip), Convert.ToInt32(port));
                // Handlers are attached before StartSessionAsync so the auth response that raises
                // Started is not missed.
                session.Started += (StartedEventArgs e) => {
                    this.cur_sever = new Weldalio.Sdk.ServerInfo()
                    {
                        ip = ip,
                        port = port
                    };
                    RuntimeMonitor.Current.OutPutLogger(ip + ":" + port + "      Connect OK.");
                    event_wait_handle.Set();
                };
                session.Responded += (RespondedEventArgs e) =>
                {
                    RuntimeMonitor.Current.OutPutLogger("Receive a pack, Length :   " + e.decoded_pack.DataLength);
                };
                try
                {                           
                    session.StartSessionAsync(remote_endpoint).GetAwaiter().GetResult();                            
                    // Blocks the background task until Started fires; if the session never
                    // authenticates, the task waits forever.
                    event_wait_handle.WaitOne();
                }
                catch (Exception ex)
                {

                }
            });                       
        }

        public Weldalio.Sdk.ServerInfo GetCurrentServer()
        {
            return this.cur_sever;
        }

        public delegate void OnSuperCashMarketReply(Dictionary<string, List<Dictionary<uint, string>>> dic_data, bool is_usha);
        /// <summary>
        /// Sends one request for USHA and then one for USZA, both with empty code lists; reply gets
        /// is_usha true for the first and false for the second.
        /// </summary>
        public void requset_market_supercash(OnSuperCashMarketReply reply, int limit_money)
        {
            if (!RafatorCenter.IsEnable())
            {
                return;
            }
            if (this.session_v3 == null)
            {
                return;
            }
            List<Code> code_list_ushas = new List<Code>();   
            EventWaitHandle event_wait_handle = new EventWaitHandle(false, EventResetMode.ManualReset);
            // GetResult only waits for SendRequest, which finishes once the pack is handed over,
            // so the reply runs later on the receive path.
            this.session_v3.RequestSuperCash(Market.Parse("USHA"), code_list_ushas, limit_money, new RespondedEventHandler((RespondedEventArgs e) => {                
                reply(e.DataSetsToString_WithCode(), true);
                event_wait_handle.Set();
            })).GetAwaiter().GetResult();


            EventWaitHandle event_wait_handle_1 = new EventWaitHandle(false, EventResetMode.ManualReset);
            List<Code> code_list_uszas = new List<Code>();
            this.session_v3.RequestSuperCash(Market.Parse("USZA"), code_list_uszas, limit_money, new RespondedEventHandler((RespondedEventArgs e1) => {
                reply(e1.DataSetsToString_WithCode(), false);
                event_wait_handle_1.Set();
            })).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Requests a single security; reply always gets true as is_usha, whatever sec.Market is.
        /// </summary>
        public void requset_security_supercash(Security sec, OnSuperCashMarketReply reply, int limit_money)
        {
            if (!RafatorCenter.IsEnable())
            {
                return;
            }
            if (this.session_v3 == null)
            {
                return;
            }
            List<Code> code_list = new List<Code>();
            code_list.Add(sec.Code);
            EventWaitHandle event_wait_handle = new EventWaitHandle(false, EventResetMode.ManualReset);
            this.session_v3.RequestSuperCash(sec.Market, code_list, limit_money, new RespondedEventHandler((RespondedEventArgs e) => {
                // Four bytes or fewer after the info text are treated as no data, and reply gets
                // an empty dictionary without parsing.
                if (e.decoded_pack.DataLength <= 4)
                {
                    Dictionary<string, List<Dictionary<uint, string>>> dic_data = new Dictionary<string, List<Dictionary<uint, string>>>();
                    reply(dic_data, true);
                }
                else
                {
                    reply(e.DataSetsToString_WithCode(), true);
                }
                
                event_wait_handle.Set();
            })).GetAwaiter().GetResult();
        }
    }
}
