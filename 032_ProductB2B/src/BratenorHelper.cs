/*
 * Collects models raised by WeldalioBratenor.Current.ToMe, keeps only those whose Id is in a fixed
 * list, and uploads them in batches over HTTP. Initialize must run first. It builds the four
 * endpoint URLs from the server address, starts a repeating timer at 30 seconds, asks the server
 * for another interval in the background, and subscribes the filter handler. The handler and the
 * timer share one concurrent queue. Each tick drains the queue and turns each model into three
 * form posts built from EventModel, ActivityLogModel and ClientDataModel, which copy the model's
 * id and time plus session, account and machine details into JSON fields.
 */
using Weldalio.Core.Protocols;
using Weldalio.Sdk;
using static Weldalio.Sdk.NewProtocol;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Timers;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace Product.B2B
{
    public class BratenorHelper
    {
        public static string UploadServer { get; set; }
        /// <summary>
        /// Before Initialize runs, UploadServer is null and string concatenation treats null as
        /// empty, so each of these four URLs holds only its path, such as "/cbasums/ums/postEvent";
        /// Initialize rebuilds all four from the given server.
        /// </summary>
        public static string EventUploadUrl { get; set; } = UploadServer + "/cbasums/ums/postEvent";
        public static string ClientDataUploadUrl { get; set; } = UploadServer + "/cbasums/ums/postClientData";
        public static string ActivityLogUploadUrl { get; set; } = UploadServer + "/cbasums/ums/postActivityLog";
        public static string OnlineConfigurationUrl { get; set; } = UploadServer + "/cbasums/ums/getOnlineConfiguration";

        /// <summary>
        /// One HttpClient is shared by every request this class sends, both from timer ticks and
        /// from the interval lookup.
        /// </summary>
        private static HttpClient httpClient { get; set; } = new HttpClient();
        /// <summary>
        /// Read once, when the class is first used; later changes to the config value are not seen
        /// here.
        /// </summary>
        private static string AppKey { get; set; } = B2BProduct.Config.BratenorOrExceptionAppKey;

        /// <summary>
        /// Codes the server returns in the "flag" field; CheckPostStatusAsync compares only against
        /// success, so any other value, listed here or not, counts as failure.
        /// </summary>
        enum BratenorSerStatus
        {
            success = 1,
            contentIsEmpty = -3,
            JsonParFailed = -4,
            appkeyIsEmpty = -5
        }
        /// <summary>
        /// Ids whose models get queued for upload; BratenorToMe drops any other id. A value listed
        /// twice, such as 25029, changes nothing because only Contains is used.
        /// </summary>
        private static List<int> Filter_list = new List<int> { 24578, 25059, 24844, 25036, 25040, 25866, 24836, 24840, 24841, 25047, 25029, 25004, 24916, 25017, 24905, 24971, 24945, 24970, 24890, 24986, 24980, 24985, 25006, 25039, 25029, 24941, 24955, 25003, 25042, 24874, 24874, 25018, 24989, 24925 };
        private static List<string> Filter_Path_List = new List<string> { };
        /// <summary>
        /// Shared between BratenorToMe, which adds, and SendAsync, which drains on each tick; the
        /// concurrent queue lets both run on different threads.
        /// </summary>
        private static ConcurrentQueue<BratenorModel> B2cBratenorSafeQueue { get; set; } = new ConcurrentQueue<BratenorModel>();

        /// <summary>
        /// Replaced, not reconfigured, each time SendBratenorTimeInterval is set; the value is in
        /// milliseconds, so 30000 means one tick every 30 seconds.
        /// </summary>
        private static Timer UploadBratenorTimer = null;
        private static int SendBratenorTimeInterval
        {
            set
            {
                // Timer throws for zero, negative, or out-of-range intervals, so a bad server
                // value ends up in GetBratenorTimeInterval's catch and the current timer is left as it
                // was.
                Timer newTimer = new Timer(value);
                // The old timer is stopped and disposed so that only one timer keeps raising
                // SendAsync after an interval change.
                if (UploadBratenorTimer != null)
                {
                    UploadBratenorTimer.Stop();
                    UploadBratenorTimer.Dispose();
                }
                UploadBratenorTimer = newTimer;
                // System.Timers.Timer repeats by default and raises Elapsed on a pool thread, so a
                // slow upload can overlap the next tick; both handlers then drain the same queue.
                UploadBratenorTimer.Elapsed += SendAsync;
                UploadBratenorTimer.Start();
            }
        }
        /// <summary>
        /// get timeinterval
        /// send bratenor timer
        /// </summary>
        public static void Initialize(string url)
        {
            // The URLs are set before the timer starts, so the first tick already posts to full
            // addresses.
            UploadServer = url;
            EventUploadUrl = UploadServer + "/cbasums/ums/postEvent";
            ClientDataUploadUrl = UploadServer + "/cbasums/ums/postClientData";
            ActivityLogUploadUrl = UploadServer + "/cbasums/ums/postActivityLog";
            OnlineConfigurationUrl = UploadServer + "/cbasums/ums/getOnlineConfiguration";

            SendBratenorTimeInterval = 30000;

            // Runs in the background after the 30000 default is set, so the server value replaces
            // the default.
            Task.Factory.StartNew(() =>
            {
                // The lookup blocks this pool thread while it waits for its response; its failures
                // are swallowed, leaving the 30-second timer running.
                GetBratenorTimeInterval();
            });

            // Call Initialize once: each call adds another subscription, so a model would be
            // queued once per call.
            WeldalioBratenor.Current.ToMe += BratenorToMe;
        }

        /// <summary>
        /// Converts the Id to int before the lookup. "Uploaded" only means queued; the upload
        /// happens on the next timer tick, and a filtered model is never sent.
        /// </summary>
        public static string BratenorToMe(BratenorModel BratenorModelB2C)
        {
            if (Filter_list.Contains(System.Convert.ToInt32(BratenorModelB2C.Id)))
            {
                B2cBratenorSafeQueue.Enqueue(BratenorModelB2C);
                return "Result: Uploaded";
            }
            else
            {
                return "Result: Filtered";
            }
        }

        internal static async void SendAsync(object obj, ElapsedEventArgs arg)
        {
            BratenorModel BratenorObj = new BratenorModel();
            try
            {
                // Every post is started before any is awaited, so n queued models give 3n
                // concurrent requests, e.g. 2 models give 6.
                List<Task> T_Task_Array = new List<Task>();
                // A concurrent dequeue can empty the queue between Any and TryDequeue; BratenorObj is
                // then null and building the models throws into the catch.
                while (B2cBratenorSafeQueue.Any())
                {
                    B2cBratenorSafeQueue.TryDequeue(out BratenorObj);

                    T_Task_Array.Add(
                        httpClient.PostAsync(EventUploadUrl, getPostContent(new EventModel(BratenorObj, AppKey)))
                    );

                    T_Task_Array.Add(
                        httpClient.PostAsync(ActivityLogUploadUrl, getPostContent(new ActivityLogModel(BratenorObj, AppKey)))
                    );

                    T_Task_Array.Add(
                        httpClient.PostAsync(ClientDataUploadUrl, getPostContent(new ClientDataModel(BratenorObj, AppKey)))
                    );
                }
                // If any request fails, WhenAll throws and the error is logged; models already
                // dequeued are not put back, so they are not sent again.
                await Task.WhenAll(T_Task_Array);
            }
            catch (Exception e)
            {
                Logger.Error(Utility.Instance.GetStackTopXMethodName(5) + e.ToString(), true);
            }
        }

        private static async Task GetBratenorTimeInterval()
        {
            try
            {
                // Unlike getPostContent, this JSON is written by hand and not URL-encoded.
                ByteArrayContent content = new ByteArrayContent
                    (Encoding.UTF8.GetBytes("content={\"appkey\":\"" + AppKey + "\"}"));
                content.Headers.ContentType =
                    MediaTypeHeaderValue.Parse("application/x-www-form-urlencoded");
                Task<HttpResponseMessage> getTime = httpClient.PostAsync(OnlineConfigurationUrl, content);
                if (getTime != null)
                {
                    // Blocks on Result instead of awaiting. The body must be JSON with a
                    // "timeinterval" value in milliseconds; e.g. {"timeinterval":"60000"} gives
                    // one tick per minute.
                    string rspcontent = getTime.Result.Content.ReadAsStringAsync().Result;
                    JObject test = JObject.Parse(rspcontent);
                    // A missing key gives null and a non-numeric value fails Convert.ToInt32; both
                    // end in the catch below and keep the current interval.
                    int time = Convert.ToInt32(test["timeinterval"].ToString().Trim());
                    SendBratenorTimeInterval = time;
                }
            }
            catch (Exception)
            {
                // ignored
            }
        }

        /// <summary>
        /// judge if post success
        /// </summary>
        private static async Task<bool> CheckPostStatusAsync(HttpResponseMessage rsp)
        {
            // Returns true only for a non-null response with a success status code whose JSON body
            // has "flag" equal to "1"; each failing case is logged with its reason.
            if (rsp == null)
            {
                Logger.Error(Utility.Instance.GetStackTopXMethodName(5) + "rsp == null", true);
                return false;
            }
            else if (!rsp.IsSuccessStatusCode)
            {
                Logger.Error(Utility.Instance.GetStackTopXMethodName(5) + "StatusCode:" + rsp.StatusCode, true);
                return false;
            }
            else
            {
                // A body that is not JSON, or that lacks "flag" or "msg", throws out of this
                // method instead of returning false.
                JObject rspOb = JObject.Parse(await rsp.Content.ReadAsStringAsync());
                string flag = rspOb["flag"].ToString().Trim();
                string msg = rspOb["msg"].ToString().Trim();

                // The flag is compared as text; e.g. a body {"flag":-4,"msg":"..."} gives "-4",
                // which is not "1", so the post counts as failed.
                if (flag != ((int)BratenorSerStatus.success).ToString())
                {
                    Logger.Error(Utility.Instance.GetStackTopXMethodName(5) + "flag:" + flag + " msg:" + msg, true);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Serializes the model to JSON and sends it as the form value content=&lt;json&gt;.
        /// The JSON is URL-encoded, so '&amp;' or '+' in any field reach a form parser intact.
        /// </summary>
        private static ByteArrayContent getPostContent<T>(T type)
        {
            string jsonStr = JsonConvert.SerializeObject(type);
            // Example: the JSON {"a":"x&y"} is sent as content=%7B%22a%22%3A%22x%26y%22%7D.
            var bytes = Encoding.UTF8.GetBytes("content=" + System.Net.WebUtility.UrlEncode(jsonStr));
            ByteArrayContent content;
            content = new ByteArrayContent(bytes);
            content.Headers.ContentType =
                MediaTypeHeaderValue.Parse("application/x-www-form-urlencoded");
            return content;
        }
    }

    /// <summary>
    /// Form payload for the event endpoint; the property names become the JSON keys, and every
    /// value is a string.
    /// </summary>
    public class EventModel
    {
        public string appkey { get; set; }
        public string event_identifier { get; set; }
        public string event_name { get; set; }
        public string time { get; set; }
        public string activity { get; set; }
        public string label { get; set; }
        public string acc { get; set; }
        public string version { get; set; }
        public string account { get; set; }
        public string mobileNumber { get; set; }
        public string deviceid { get; set; }
        public string session_id { get; set; }
        public string ext_args { get; set; }

        public EventModel()
        {
        }
        public EventModel(BratenorModel BratenorModelB2C, string AppKey)
        {
            appkey = AppKey;
            event_identifier = BratenorModelB2C.Id.ToString();
            event_name = BratenorModelB2C.Id.ToString();

            TimeZone ot = TimeZone.CurrentTimeZone;
            // OpTime is taken as seconds since 1970-01-01, at 10,000,000 ticks per second. For
            // OpTime 86400 the result is 1970-01-02 00:00:00, which ToLocalTime shifts from UTC to
            // the machine's zone, e.g. 08:00:00 at UTC+8.
            long t = (BratenorModelB2C.OpTime) * 10000000L;
            DateTime OpDateTime = new DateTime(1970, 1, 1, 0, 0, 0, 0);
            DateTime LuserTime = ot.ToLocalTime(new DateTime(t + OpDateTime.Ticks));

            time = LuserTime.ToString("yyyy-MM-dd HH:mm:ss");
            activity = BratenorData.GetCurrentPath();
            label = "";
            acc = "";
            version = Helpers.GetExeVersion();
            // Both the WT_Account passport value and Info.Account are sent as empty strings when
            // they equal "guest".
            account = CurrentToken.AuthPassport.PassportValueDictionary["WT_Account"] == "guest" ? "" : CurrentToken.AuthPassport.PassportValueDictionary["WT_Account"];
            mobileNumber = CurrentToken.Info.Account == "guest" ? "" : CurrentToken.Info.Account;
            deviceid = Utility.Instance.GetMacAddress("-");
            session_id = CurrentToken.Info.SessionID;
            ext_args = "";
        }
    }

    /// <summary>
    /// Form payload for the activity-log endpoint, filled from the same model, session and time
    /// conversion as EventModel.
    /// </summary>
    public class ActivityLogModel
    {
        public string appkey { get; set; }
        public string session_id { get; set; }
        public string start_millis { get; set; }
        public string end_millis { get; set; }
        public string activities { get; set; }
        public string duration { get; set; }
        public string version { get; set; }
        public string deviceid { get; set; }
        public string ext_args { get; set; }
        public ActivityLogModel()
        {
        }
        public ActivityLogModel(BratenorModel BratenorModelB2C, string AppKey)
        {
            appkey = AppKey;
            session_id = CurrentToken.Info.SessionID;

            TimeZone ot = TimeZone.CurrentTimeZone;
            long t = (BratenorModelB2C.OpTime) * 10000000L;
            DateTime OpDateTime = new DateTime(1970, 1, 1, 0, 0, 0, 0);
            DateTime LuserTime = ot.ToLocalTime(new DateTime(t + OpDateTime.Ticks));

            // start_millis gets the same formatted local time string as EventModel.time, e.g.
            // "1970-01-02 08:00:00", not a count of milliseconds; end_millis and duration stay
            // empty.
            start_millis = LuserTime.ToString("yyyy-MM-dd HH:mm:ss");
            end_millis = "";
            activities = BratenorData.GetCurrentPath();
            duration = "";
            version = Helpers.GetExeVersion();
            deviceid = Utility.Instance.GetMacAddress("-");
            ext_args = "";
        }
    }

    /// <summary>
    /// Form payload for the client-data endpoint; most fields are fixed constants or empty strings,
    /// and only the OS version, device values, version, user, time and account vary.
    /// </summary>
    public class ClientDataModel
    {
        public string appkey { get; set; }
        public string platform { get; set; }
        public string os_version { get; set; }
        public string language { get; set; }
        public string deviceid { get; set; }
        public string resolution { get; set; }
        public bool ismobiledevice { get; set; }
        public string devicename { get; set; }
        public string defaultbrowser { get; set; }
        public string javasupport { get; set; }
        public string flashversion { get; set; }
        public string modulename { get; set; }
        public string imei { get; set; }
        public string imsi { get; set; }
        public string salt { get; set; }
        public bool havegps { get; set; }
        public bool havebt { get; set; }
        public bool havewifi { get; set; }
        public bool havegravity { get; set; }
        public string wifimac { get; set; }
        public string version { get; set; }
        public string network { get; set; }
        public string latitude { get; set; }
        public string longitude { get; set; }
        public string isjailbroken { get; set; }
        public string userid { get; set; }
        public string time { get; set; }
        public string mccmnc { get; set; }
        public string account { get; set; }

        public ClientDataModel()
        {
        }
        public ClientDataModel(BratenorModel BratenorModelB2C, string AppKey)
        {
            appkey = AppKey;
            platform = "PC";
            os_version = BratenorModelB2C.OsVersion;
            language = "Chinese";
            deviceid = Utility.Instance.GetMacAddress("-");
            resolution = "";
            ismobiledevice = false;
            // Joins the processor id and the baseboard type with an underscore.
            devicename = Utility.Instance.GetProcessorId() + "_" + Utility.Instance.GetBaseboardType();
            defaultbrowser = "";
            javasupport = "";
            flashversion = "";
            modulename = "";
            imei = "";
            imsi = "";
            salt = "";
            havegps = false;
            havebt = false;
            havewifi = false;
            havegravity = false;
            wifimac = "";
            version = Helpers.GetExeVersion();
            network = "";
            latitude = "";
            longitude = "";
            isjailbroken = "";
            // userid comes from Info.Account, while account below comes from the WT_Account
            // passport value; each becomes empty for "guest".
            userid = CurrentToken.Info.Account == "guest" ? "" : CurrentToken.Info.Account;

            TimeZone ot = TimeZone.CurrentTimeZone;
            long t = (BratenorModelB2C.OpTime) * 10000000L;
            DateTime OpDateTime = new DateTime(1970, 1, 1, 0, 0, 0, 0);
            DateTime LuserTime = ot.ToLocalTime(new DateTime(t + OpDateTime.Ticks));

            time = LuserTime.ToString("yyyy-MM-dd HH:mm:ss");
            mccmnc = "";
            account = CurrentToken.AuthPassport.PassportValueDictionary["WT_Account"] == "guest" ? "" : CurrentToken.AuthPassport.PassportValueDictionary["WT_Account"];
        }
    }
}
