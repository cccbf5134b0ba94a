/*
 * Delegates for connect failure and login success, both taking a session string array, and for
 * requests being made, made and pushed. The file also holds a data tag enum whose members carry
 * Description strings and, in a second namespace, the verify type codes.
 */
using Weldalio.Core.Interfaces.Dispatcher;
using Weldalio.Core.Protocols;
using System.Threading.Tasks;

namespace Weldalio.Core.Protocols
{
    public delegate void ConnectFailedResult(string[] session);
    public delegate void LoginSuccessResult(string[] session);

    public delegate void RequestedEventHandler(DataRequest data_request);
    /// <summary>
    /// Generic over the response type, so push handlers receive a typed response together with its
    /// push job.
    /// </summary>
    public delegate void PushedEventHandler<DataResponseT>(DataPushJob pushJob, DataResponseT data_response);
    public delegate void RequestingEventHandler(DataRequest data_request);

    /// <summary>
    /// Base, History and Realtime take 0, 1 and 2 from declaration order, so reordering them
    /// changes their values; each also carries a lowercase text form in its Description attribute.
    /// </summary>
    public enum StockNameDataTag
    {
        /// <summary>
        /// 基础数据
        /// </summary>
        [System.ComponentModel.Description("base")]
        Base,

        /// <summary>
        /// 历史数据
        /// </summary>
        [System.ComponentModel.Description("history")]
        History,

        /// <summary>
        /// 实时数据
        /// </summary>
        [System.ComponentModel.Description("real")]
        Realtime
    }
}

namespace Weldalio.Core.Auth.V1
{
    /// <summary>
    /// Verify types are string constants, not enum members, so they compare as text. C# copies
    /// const values into calling assemblies at compile time, so changing one requires rebuilding
    /// those callers.
    /// </summary>
    public static class VerifyType
    {
        public const string Quote = "1";
        public const string Download = "2";
        public const string Info = "3";
    }
}
