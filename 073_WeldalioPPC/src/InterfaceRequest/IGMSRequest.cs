using System.Threading.Tasks;

namespace Weldalio.PPC.InterfaceRequest
{
    /// <summary>
    /// The requests the personalized push channel's host sends for it (041's
    /// PersonalNotification): its messages and push receipts, and its logs.
    /// </summary>
    public interface IGMSRequest
    {
        void SendElk(string elkId, string codeResult, string moduleName, string subName, string loggerString, string userId);

        bool SendErrorLogRequest(string log);

        Task<bool> SendMessageRequest(string body);

        Task SendReceiptRequest(string body);

        bool SendInfoLog(string log);
    }
}
