/*
 * Implements the GMS request interface for personalized push. Construction subscribes to the data
 * center's login event, which starts the push channel when the server tags include "Personalize".
 * Message and receipt bodies are forwarded to data-center requests, error and ELK logs are
 * accepted without being sent, and info logs go to the application logger.
 */
using Weldalio.Api.Quotes.Protocols.Api.Subscribe.Personal;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.PPC;
using Weldalio.PPC.InterfaceRequest;
using System.Linq;
using System.Threading.Tasks;

namespace Weldalio.Sdk.Custom.Personal
{
    public class PersonalNotification : IGMSRequest
    {
        private const string PushChannel = "Personalize";
        public PersonalNotification()
        {
            // Each constructed instance adds its own handler, so two instances would start the
            // channel twice per login.
            DataCenter.Current.LoginSuccessed += (servertags) =>
            {
                if (servertags.Contains(PushChannel))
                {
                    Logger.Info($"PersonalizedPushChannel.Instance.Start()");
                    PersonalizedPushChannel.Instance.Start();
                }
            };
        }

        public void SendElk(string elkId, string codeResult, string moduleName, string subName, string loggerString, string userId)
        {
        }

        public bool SendErrorLogRequest(string log)
        {
            return true;
        }

        /// <summary>
        /// Returns true once the request completes; a thrown exception propagates rather than
        /// producing false.
        /// </summary>
        public async Task<bool> SendMessageRequest(string body)
        {
            await DataCenter.Current.RequestPersonalRequest(body);
            return true;
        }

        public async Task SendReceiptRequest(string body)
        {
            await DataCenter.Current.RequestPersonalPushReceipt(body);
        }

        public bool SendInfoLog(string log)
        {
            Logger.Info(log);
            return true;
        }
    }
}
