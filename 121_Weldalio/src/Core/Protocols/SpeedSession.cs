/*
 * Measures how quickly a quote server answers a login-style speed-test request. Each measurement
 * connects a new BinaryPackClient, stamps the send time, sends a hand-built pack, and waits up to
 * ResponseTimeout milliseconds on a semaphore. The receive callback fills the SpeedResult and then
 * releases that semaphore. The Finished flag, guarded by ResultLock, is shared between the waiting
 * call and the callback, so a reply that arrives after the wait ends is ignored. The static
 * overloads run one new session per endpoint concurrently; most other IDataSession members throw
 * NotSupportedException or only log.
 */
using Weldalio.Core.Interfaces;
using Weldalio.Core.Protocols;
using Weldalio.Core.Protocols.Base;
using Weldalio.Util;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace Weldalio.Core.Protocols
{
    public class SpeedSession : IDataSession
    {
        public const int ResponseTimeout = 500;

        private IPEndPoint EndPoint { get; }

        private BinaryPackClient PackClient { get; set; }

        /// <summary>
        /// Starts with no signal and holds at most one, so one reply releases exactly one waiter.
        /// </summary>
        private SemaphoreSlim ResponsedEvent { get;} = new SemaphoreSlim(0,1);

        private readonly object ResultLock = new object();

        private bool Finished;
        
        /// <summary>
        /// Created once per session and reused by every SpeedAsync call, which clears its map
        /// first.
        /// </summary>
        private SpeedResult CurrentResult { get; }

        /// <summary>
        /// 单点测速
        /// </summary>
        /// <param name="endPoint"></param>
        /// <returns></returns>
        public static async Task<SpeedResult> SpeedAsync(IPEndPoint endPoint)
        {
            if (endPoint is null)
            {
                return null;
            }

            var session = new SpeedSession(endPoint);
            return await session.SpeedAsync();
        }

        /// <summary>
        /// 多点测速
        /// </summary>
        /// <param name="endPoints"></param>
        /// <returns></returns>
        public static async Task<ICollection<SpeedResult>> SpeedAsync(ICollection<IPEndPoint> endPoints)
        {
            if (endPoints is null || !endPoints.Any())
            {
                return new List<SpeedResult>();
            }

            var tasks = new List<Task<SpeedResult>>();

            foreach (var endPoint in endPoints)
            {
                tasks.Add(SpeedAsync(endPoint));
            }

            // Results come back in the order of the input endpoints. An entry is null when that
            // session's attempt threw.
            return await Task.WhenAll(tasks);
        }

        internal SpeedSession(IPEndPoint endPoint)
        {
            EndPoint = endPoint;
            CurrentResult = new SpeedResult(endPoint);
        }

        static byte[] MakeSpeedTestPackBytes()
        {
            //1 A F 一字节 消息封装号
            var af_bytes = WeldalioHelper.GbkEncoding.GetBytes("A");
            //2 N L N+L(一字节) 本地记电脑的语言环境及码表名字
            var local_name_str = "zh_CN.GBK";
            var local_name_bytes = WeldalioHelper.GbkEncoding.GetBytes(local_name_str);
            // The length is written as two bytes, low byte first. "zh_CN.GBK" is 9 bytes, so 0x09,
            // 0x00 follow the "A" byte, and a locale over 255 bytes would not fit this encoding.
            var local_name_len_bytes = new byte[] { (byte)local_name_bytes.Length, (byte)0x00 };
            var append_local_name_bytes = WeldalioHelper.CombineBytes(af_bytes, local_name_len_bytes, local_name_bytes);
            //3
            var kv_dic = new Dictionary<string, string>()
            {
                {"Ask","login" },
                {"Append","T" },
                {"CheckType","SpeedTest" }
            };

            var kv_str = WeldalioHelper.DictionaryToIniString(kv_dic, "\n");
            kv_str = kv_str.Remove(kv_str.Length - 1);
            var kv_str_bytes = WeldalioHelper.GbkEncoding.GetBytes(kv_str);
            
            // The body length must fit in 16 bits. For example, 300 bytes is 0x012C, written as
            // 0x2C then 0x01. The full layout is "A", locale length, locale, body length, body.
            var kv_len = (ushort)kv_str_bytes.Length;
            var kv_high_8 = (byte)(kv_len >> 8);
            var kv_low_8 = (byte)(kv_len);

            var user_name_len_bytes = new byte[] { kv_low_8, kv_high_8 };
            var kv_name_append_bytes = WeldalioHelper.CombineBytes(append_local_name_bytes, user_name_len_bytes, kv_str_bytes);

            return kv_name_append_bytes;
        }

        BinaryPack MakeAuthRequestPack()
        {
            var msg = MakeSpeedTestPackBytes();
            var auth_pack = new BinaryPack();
            auth_pack.FillBody(msg);
            return auth_pack;
        }

        public async Task<SpeedResult> SpeedAsync()
        {
            try
            {
                CurrentResult.Clear();
                // Reopens the session to replies before the new connection is made.
                lock (ResultLock) { Finished = false; }
                // Drains any signal left by an earlier reply, so the wait below cannot end at once
                // on a stale release.
                while (ResponsedEvent.Wait(0)) { }

                if (EndPoint is null)
                {
                    return CurrentResult;
                }

                PackClient = new BinaryPackClient();
                PackClient.Sesseion = this;
                PackClient.DataPackReceived += this.OnDataPackReceived;
                PackClient.Disconnected += this.HandlePackClientDisconnected;

                var auth_pack = MakeAuthRequestPack();
                await this.PackClient.ConnectAsync(EndPoint.Address.ToString(), EndPoint.Port);
                if (PackClient.IsConnected)
                {
                    // The send time is taken before sending, so the interval covers the send
                    // itself as well as the server's reply time.
                    CurrentResult.BeforeSendDateTime = DateTime.Now;
                    PackClient.SendPackAsync(auth_pack); //登录
                    // On timeout the result is returned with an empty map, so IsSuccess is false
                    // and IntervalSpan is TimeSpan.MaxValue.
                    if (!await ResponsedEvent.WaitAsync(ResponseTimeout))
                    {
                        //超时
                        Logger.Info("Login is not responded.");
                    }
                    return CurrentResult;
                }
                return CurrentResult;

            }
            catch (Exception ex)
            {
                Logger.Error("SpeedAsync Error " +ex.ToString());
               
            }
            finally
            {
                // Set before disconnecting, so a reply racing the shutdown is discarded by
                // OnDataPackReceived.
                lock (ResultLock) { Finished = true; }
                PackClient.ForceDisconnect();
            }
            // Reached only after an exception was logged, so the call yields null instead of a
            // result.
            return null;
        }

        void OnDataPackReceived(PackReceivedEventArgs e)
        {
            if (e.ReceivedPack is BinaryPack received_pack)
            {
                // NUL separators become line breaks, so the body splits into one key=value pair
                // per line.
                var result_string = WeldalioHelper.GbkEncoding.GetString(received_pack.FullBytes, received_pack.BodyStartIndex, received_pack.BodyLength).Replace("\0", "\r\n");
                var result_map = WeldalioHelper.ParseKeyValueString(result_string, false, new char[] { '\r', '\n' });
                
                lock (ResultLock)
                {
                    // Checked under the same lock SpeedAsync uses to end the run. Once Finished is
                    // set, no late reply changes the returned result or releases the semaphore.
                    if (Finished)
                    {
                        return;
                    }
                    CurrentResult.AfterSendDateTime = DateTime.Now;
                    CurrentResult.SetResult(result_map);

                    ResponsedEvent.Release(); // 通知发送线程已经响应
                }

                Logger.Prompt($"【{CurrentResult.EndPoint.ToString()}】行情站点测速: IsSuccess:{CurrentResult.IsSuccess},耗时:{CurrentResult.TotalMilliseconds}ms,Performance:{CurrentResult.Performance}");
            }
        }

        void HandlePackClientDisconnected(IBinaryPackClient pack)
        {
            if( pack != null )
            {
                // Detaches both handlers from the disconnected client, so it no longer calls into
                // this session.
                pack.DataPackReceived -= this.OnDataPackReceived;
                pack.Disconnected -= this.HandlePackClientDisconnected;
            }
        }

        // implement interface
        public Task<LoginResult> LogoffAndLogin(IPEndPoint end_point)
        {
            throw new NotSupportedException();
        }

        public void StopPushJob(DataPushJob data_push_job)
        {
            throw new NotSupportedException();
        }

        public void TriggerEvent(DataResponse pack)
        {
            throw new NotSupportedException();
        }

        public void SetLoginResult(LoginResult result)
        {
            CurrentResult.AfterSendDateTime = DateTime.Now;
            // The as-cast gives null when ResultMap is not a Dictionary<string,string>. SetResult
            // treats that as an empty reply, so the run reports failure.
            CurrentResult.SetResult(result.ResultMap as Dictionary<string, string>);

            ResponsedEvent.Release(); // 通知发送线程已经响应

            Logger.Prompt($"【{CurrentResult.EndPoint.ToString()}】行情站点测速: IsSuccess:{CurrentResult.IsSuccess},耗时:{CurrentResult.TotalMilliseconds}ms,Performance:{CurrentResult.Performance}");
        }

        public DataResponse ParseResonse(IBinaryPack pack)
        {
            throw new NotSupportedException();
        }

        public void NotifyPush(DataResponse pack)
        {
            Logger.Debug("speed session NotifyPush responsed");
        }

        public void NotifyResponse(DataResponse pack)
        {
            Logger.Debug("speed session NotifyResponse responsed");
        }

        public void NotifyEvent(INotifyEventArgs args)
        {
          Logger.Error("SpeedSession: please confirm whether the NotifyEvent function should been implemented!");
        }

        public void LogOff()
        {
            Logger.Error("SpeedSession: please confirm whether the LogOff function should been implemented!");
        }
        /// <summary>
        /// TagString and ConnectedEndPoint are never assigned here, so both stay null.
        /// </summary>
        public string TagString { get; }

        /// <summary>
        /// True only while a client exists and reports itself connected.
        /// </summary>
        public bool IsOnline => PackClient != null && PackClient.IsConnected;

        public IPEndPoint ConnectedEndPoint { get; }

    }

}
