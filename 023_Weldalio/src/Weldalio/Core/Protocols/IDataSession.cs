/*
 * Session to a quote endpoint, identified by a tag string. It logs off and back in to a given
 * endpoint, records the login result and stops push jobs. It parses packs into responses and
 * routes them on as pushes, triggered events or responses, and it also takes notify event
 * arguments.
 */
using System.Net;
using System.Threading.Tasks;

namespace Weldalio.Core.Protocols
{
    public interface IDataSession
    {
        string TagString { get; }

        bool IsOnline { get; }

        IPEndPoint ConnectedEndPoint { get; }

        Task<LoginResult> LogoffAndLogin(IPEndPoint end_point);

        void LogOff();

        void StopPushJob(DataPushJob data_push_job);

        void SetLoginResult(LoginResult result);

        DataResponse ParseResonse(IBinaryPack pack);

        void NotifyPush(DataResponse pack);

        void TriggerEvent(DataResponse pack);

        void NotifyResponse(DataResponse pack);

        void NotifyEvent(Weldalio.Core.Interfaces.INotifyEventArgs args);
    }
}
