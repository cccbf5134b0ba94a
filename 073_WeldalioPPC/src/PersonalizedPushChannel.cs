using Weldalio.Custom.Personal;
using Weldalio.PPC.InterfaceRequest;
using Weldalio.PPC.PushDataModel;

namespace Weldalio.PPC
{
    /// <summary>
    /// The personalized push channel.
    /// One instance per process: it holds the event bus that push subscribers use, the client's
    /// init info and self-stock version that the strategies filter by, and the parser that reads a
    /// business key's pushed data.
    /// </summary>
    public class PersonalizedPushChannel
    {
        public static PersonalizedPushChannel Instance { get; } = new PersonalizedPushChannel();

        private IDataParser _dataParser;

        public IPPCAggragetorEvent PPCAggragetorEvent { get; } = new EventBusPersonalized();

        public PPCInitInfo InitInfo { get; } = new PPCInitInfo();

        /// <summary>
        /// The local self-stock version: pushed self-stock changes at or below it are stale.
        /// </summary>
        public long SelfStockVersion { get; set; }

        /// <summary>
        /// Called on every login whose server tags carry the personalized channel: the channel is
        /// logged in, and its subscribers (which rebuild their push subscriptions) are told so.
        /// </summary>
        public void Start()
        {
            PPCAggragetorEvent.Publish(new PersonalLoginSuccess { LoginSuccess = true });
        }

        /// <summary>
        /// Answers a strategy's question about this client: the signed-in user (the current login
        /// token's user id; null before a login) as JSON. Other questions have no answer (null).
        /// </summary>
        public string CallStrategy(CallStrategyEnmu strategy, object args)
        {
            return strategy == CallStrategyEnmu.GetPrincipalInfo
                ? System.Text.Json.JsonSerializer.Serialize(new PrincipalData { UserID = Weldalio.Sdk.NewProtocol.CurrentToken?.Info?.UserID })
                : null;
        }

        /// <summary>
        /// Parses the data of one business key with the strategy registered for it.
        /// </summary>
        public bool ParseData<T>(string key, string dataStr, out T result) where T : class
        {
            return (_dataParser ??= new DataParser()).ParseData(key, dataStr, out result);
        }
    }

    /// <summary>
    /// What the push strategies know of this client: its device id (pushes it sent itself are
    /// dropped), its product type, and the user name once it is known.
    /// </summary>
    public class PPCInitInfo
    {
        public string DeviceID { get; set; }
        public string ProType { get; set; }
        public string UName { get; set; }
    }
}
