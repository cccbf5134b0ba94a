using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Weldalio.Core;
using Weldalio.Sdk;

namespace Product.B2B
{
    /// <summary>
    /// The request centre of the in-quote trading (<see cref="IntradeProtocol.Current"/>): it sends the
    /// grids' and panels' <see cref="IntradeRequest"/>s as JSON to the order-client window of their account
    /// (copy-data kind <see cref="IntradeConst.CPYDATA_YH_TRANS_DATA"/>), hands each reply that comes back
    /// (<see cref="Receive"/>) to the request with its request id, and every other packet, a push, to the push
    /// jobs subscribed under its type.
    /// </summary>
    public class IntradeCenter : IIntradeDataSession
    {
        /// <summary>How long a request waits for its reply before it is answered as timed out.</summary>
        public static readonly TimeSpan ReplyTimeout = TimeSpan.FromSeconds(10);

        /// <summary>Sends a request's JSON to an order-client window; false when it did not go.</summary>
        private readonly Func<int, string, bool> send_to_window;
        private readonly ConcurrentDictionary<int, IntradeRequest> waiting = new ConcurrentDictionary<int, IntradeRequest>();
        private readonly List<IntradeDataPushJob> push_jobs = new List<IntradeDataPushJob>();
        private int last_request_id;

        public IntradeCenter(Func<int, string, bool> send_to_window)
        {
            this.send_to_window = send_to_window;
        }

        /// <summary>One push job for each key (a push's reply type, such as "cjts"), fed by <see cref="Receive"/> until stopped.</summary>
        public List<IntradeDataPushJob> SubscribeData(IEnumerable<string> shared_keys)
        {
            var jobs = shared_keys.Select(key => new IntradeDataPushJob { SharedKey = key, Session = this }).ToList();
            lock (push_jobs)
                push_jobs.AddRange(jobs);
            return jobs;
        }

        public void StopPushJob(IntradeDataPushJob data_push_job)
        {
            lock (push_jobs)
                push_jobs.Remove(data_push_job);
        }

        /// <summary>
        /// A packet of the order client: the reply to a waiting request (by its request id), else a push: a mode
        /// change (it carries a mode) goes to <see cref="IntradeProtocol.ModeChanged"/>, and its lock or unlock to
        /// <see cref="IntradeProtocol.LockStateChanged"/>; every push goes to the jobs of its type.
        /// </summary>
        public void Receive(string json)
        {
            var response = new IntradeResponse { ReceiveTime = DateTime.Now };
            response.FromJsonPack(json);
            if (response.InstanceID > 0 && waiting.TryRemove(response.InstanceID, out var request))
            {
                Answer(request, response);
                return;
            }
            var mode = response.ResponseReplyData?.Mode;
            if (!string.IsNullOrEmpty(mode))
            {
                IntradeProtocol.ModeChanged?.Invoke(null, response);
                var trade_mode = IntradeUtility.IntradeModeFromString(mode);
                if (trade_mode == IntradeMode.MODE_LOCK || trade_mode == IntradeMode.MODE_UNLOCK)
                    IntradeProtocol.LockStateChanged?.Invoke(this, new LockChangedEventArgs(trade_mode == IntradeMode.MODE_LOCK));
            }
            var type = response.ResponseReplyData?.Type;
            List<IntradeDataPushJob> targets;
            lock (push_jobs)
                targets = push_jobs.Where(job => job.SharedKey == type).ToList();
            targets.ForEach(job => job.RaisePushedEvent(response));
        }

        public Task<IntradeResponse> RequestPositionCountAsync(string account)
            => RequestTableAsync(account, IntradeRequestType.PositionInfo, IntradeConst.QUERY_GUPIAO, IntradeConst.GET_ITEM_COUNT, -1, -1, null, false);

        public Task<IntradeResponse> RequestPositionInfoAsync(string account, int begin, int end, List<IntradeField> fields, string cmd = IntradeConst.GET_ITEM_INFO, bool isrefreshdata = false)
            => RequestTableAsync(account, IntradeRequestType.PositionInfo, IntradeConst.QUERY_GUPIAO, cmd, begin, end, fields, isrefreshdata);

        public Task<IntradeResponse> RequestEntrustCountAsync(string account, EntrustType entrust_type)
            => RequestTableAsync(account, IntradeRequestType.EntrustInfo, EntrustQuery(entrust_type), IntradeConst.GET_ITEM_COUNT, -1, -1, null, false);

        public Task<IntradeResponse> RequestEntrustInfoAsync(string account, EntrustType entrust_type, int begin, int end, List<IntradeField> fields, string cmd = IntradeConst.GET_ITEM_INFO, bool isrefreshdata = false)
            => RequestTableAsync(account, IntradeRequestType.EntrustInfo, EntrustQuery(entrust_type), cmd, begin, end, fields, isrefreshdata);

        public Task<IntradeResponse> RequestDealCountAsync(string account)
            => RequestTableAsync(account, IntradeRequestType.DealInfo, IntradeConst.QUERY_CHENGJIAO, IntradeConst.GET_ITEM_COUNT, -1, -1, null, false);

        public Task<IntradeResponse> RequestDealInfoAsync(string account, int begin, int end, List<IntradeField> fields, string cmd = IntradeConst.GET_ITEM_INFO, bool isrefreshdata = false)
            => RequestTableAsync(account, IntradeRequestType.DealInfo, IntradeConst.QUERY_CHENGJIAO, cmd, begin, end, fields, isrefreshdata);

        /// <summary>How many new issues the account can subscribe to today (the new-issue query's count).</summary>
        public Task<IntradeResponse> RequestNewEpisodesInfoAsync(string account)
            => RequestTableAsync(account, IntradeRequestType.NewEpisodesOnly, IntradeConst.CX_XGINFO, IntradeConst.GET_ITEM_COUNT, -1, -1, null, false);

        /// <summary>
        /// Opens the order client's new-issue subscription (一键申购) window for the account: the new-issue query with
        /// the subscription unit's command.
        /// </summary>
        public Task<IntradeResponse> RequestNewEpisodesWindowAsync(string account)
            => RequestTableAsync(account, IntradeRequestType.NewEpisodesOnly, IntradeConst.CX_XGINFO, IntradeConst.UNIT_JYSG_STATUS, -1, -1, null, false);

        /// <summary>Starts, closes, locks or unlocks the in-quote trading of the signed-in account's order window.</summary>
        public Task<IntradeResponse> ChangedTradeModeAsync(IntradeMode mode)
            => SendAsync(IntradeState.Current.AccountChangedArgs.Account, new IntradeRequestData
            {
                ExtraData = new IntradeExtraData { Mode = IntradeUtility.IntradeModeToString(mode) },
            });

        /// <summary>The can-repeal entrusts are the cancel query; every other kind the entrust query.</summary>
        private static string EntrustQuery(EntrustType entrust_type)
            => entrust_type == EntrustType.ONLY_CAN_REPEAL ? IntradeConst.QUERY_CHEDAN : IntradeConst.QUERY_WEITUO;

        /// <summary>
        /// A table query: its request type, the refresh flag ("1" skips the order client's cache), the query and the
        /// command (a count, or the rows from <paramref name="begin"/> to <paramref name="end"/> with the columns
        /// of <paramref name="fields"/>).
        /// </summary>
        private Task<IntradeResponse> RequestTableAsync(string account, IntradeRequestType request_type, string query, string cmd,
            int begin, int end, List<IntradeField> fields, bool isrefreshdata)
        {
            var local = new PositionInfoLocalData();
            if (fields != null)
            {
                local.DataIds = IntradeUtility.JoinIntradeDataIds(fields, true);
                local.Begin = Math.Max(0, begin).ToString();
                local.End = Math.Max(0, end).ToString();
            }
            return SendAsync(account, new IntradeRequestData
            {
                StandardData = new IntradeStandardData { Reqtype = ((int)request_type).ToString(), Refresh = isrefreshdata ? "1" : "0" },
                ExtraData = new PositionInfoExtraData { Command = cmd, Type = query },
                LocalData = local,
            });
        }

        /// <summary>
        /// Sends one request under a new request id and waits for its reply; the response is marked when the
        /// account has no order window (bad window), the send failed or no reply came in time.
        /// </summary>
        private async Task<IntradeResponse> SendAsync(string account, IntradeRequestData data)
        {
            var request = new IntradeRequest(data) { InstanceID = Interlocked.Increment(ref last_request_id) };
            var local = data.LocalData as IntradeLocalData ?? new IntradeLocalData();
            local.RequestID = request.InstanceID.ToString();
            data.LocalData = local;
            var response = new IntradeResponse { Request = request, InstanceID = request.InstanceID };
            int hwnd = string.IsNullOrEmpty(account) ? -1 : IntradeAccountManager.Instanse.FindAcconthWnd(account);
            if (hwnd < 0)
            {
                response.IsBadHwnd = true;
                return Answer(request, response);
            }
            waiting[request.InstanceID] = request;
            var send_info = new IntradeSendDataInfo { BeforeSendDateTime = DateTime.Now };
            bool sent = send_to_window(hwnd, request.ToJsonPack());
            send_info.AfterSendDateTime = DateTime.Now;
            send_info.SendDataResult = sent ? 1 : IntradeConst.COPYDATA_SEND_ERROR;
            request.Status.SendInfo = send_info;
            if (!sent)
            {
                waiting.TryRemove(request.InstanceID, out _);
                response.IsSendFail = true;
                return Answer(request, response);
            }
            if (!await request.ResponsedEvent.WaitAsync(ReplyTimeout).ConfigureAwait(false))
            {
                waiting.TryRemove(request.InstanceID, out _);
                response.IsTimeOutResponse = true;
                request.Status.Response = response;
            }
            return request.Status.Response;
        }

        private static IntradeResponse Answer(IntradeRequest request, IntradeResponse response)
        {
            response.Request = request;
            request.Status.Response = response;
            if (request.ResponsedEvent.CurrentCount == 0)
                request.ResponsedEvent.Release();
            return response;
        }

        /// <summary>
        /// The product's sender: the JSON as one copy-data record of kind <see cref="IntradeConst.CPYDATA_YH_TRANS_DATA"/>
        /// from the main window to the order window, in the system code page as the order client writes its
        /// packets (a closing zero byte, as a C string); a send that returns 0 failed.
        /// </summary>
        public static bool SendToOrderWindow(int hwnd, string json)
        {
            byte[] text = Encoding.Default.GetBytes(json + "\0");
            IntPtr data = Marshal.AllocHGlobal(text.Length);
            try
            {
                Marshal.Copy(text, 0, data, text.Length);
                var record = new IntradeWinApi.CopyDataRecord { dwData = new IntPtr(IntradeConst.CPYDATA_YH_TRANS_DATA), cbData = text.Length, lpData = data };
                var source = new IntPtr(trader_instance.get_instance().handle_mainwindow);
                return IntradeWinApi.SendMessage(new IntPtr(hwnd), CopyData.WM_COPYDATA, source, ref record) != IntPtr.Zero;
            }
            finally
            {
                Marshal.FreeHGlobal(data);
            }
        }
    }
}
