using System;
using System.Collections.Concurrent;
using System.Text.Json;
using Weldalio.Custom.Personal;
using Weldalio.PPC.InterfaceRequest;

namespace Weldalio.PPC
{
    /// <summary>
    /// The personalized push channel, written from its callers (the first commit does not hold it).
    /// One instance per process: it holds the event bus that parsed pushes are published on, the
    /// client's init info and self-stock version that the strategies filter by, and the calls the
    /// host answers for the strategies (CallStrategy). Pushes reach it through Receive once Start
    /// has opened it (on a login whose server tags carry the personalized channel).
    /// </summary>
    public class PersonalizedPushChannel
    {
        public static PersonalizedPushChannel Instance { get; } = new PersonalizedPushChannel();

        private readonly Lazy<IDataParser> _dataParser = new Lazy<IDataParser>(() => new DataParser());
        private readonly ConcurrentDictionary<CallStrategyEnmu, Func<object, object>> _strategies = new ConcurrentDictionary<CallStrategyEnmu, Func<object, object>>();

        public IPPCAggragetorEvent PPCAggragetorEvent { get; set; } = new EventBusPersonalized();

        public PPCInitInfo InitInfo { get; set; } = new PPCInitInfo();

        /// <summary>
        /// The local self-stock version: pushed self-stock changes at or below it are stale.
        /// </summary>
        public long SelfStockVersion { get; set; }

        public bool IsStarted { get; private set; }

        /// <summary>
        /// Opens the channel; it runs again on every login that carries the channel's tag.
        /// </summary>
        public void Start()
        {
            IsStarted = true;
        }

        /// <summary>
        /// Parses one push message ("key", "push_type", "data") and publishes its result on the
        /// event bus; false while the channel is not started or when no strategy takes it.
        /// </summary>
        public bool Receive(string message)
        {
            if (!IsStarted || string.IsNullOrEmpty(message)) return false;
            try
            {
                using (var document = JsonDocument.Parse(message))
                {
                    return _dataParser.Value.ParseDataAndPublish(document.RootElement, PPCAggragetorEvent);
                }
            }
            catch (Exception ex)
            {
                PersonalizedLogHelper.ExceptionErrorLog(ex);
                return false;
            }
        }

        /// <summary>
        /// Parses the data of one business key with the strategy registered for it.
        /// </summary>
        public bool ParseData<T>(string key, string dataStr, out T result) where T : class
        {
            return _dataParser.Value.ParseData(key, dataStr, out result);
        }

        /// <summary>
        /// Sets the host's answer to a strategy call.
        /// </summary>
        public void SetStrategy(CallStrategyEnmu strategy, Func<object, object> call)
        {
            _strategies[strategy] = call;
        }

        /// <summary>
        /// Asks the host; null when the host answers nothing for this call.
        /// </summary>
        public object CallStrategy(CallStrategyEnmu strategy, object args)
        {
            return _strategies.TryGetValue(strategy, out var call) ? call(args) : null;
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

    /// <summary>
    /// The calls a strategy makes to the host through PersonalizedPushChannel.CallStrategy.
    /// </summary>
    public enum CallStrategyEnmu
    {
        GetPrincipalInfo,
    }

    /// <summary>
    /// The host's answer to GetPrincipalInfo (JSON).
    /// </summary>
    public class PrincipalData
    {
        public string UserID { get; set; }
    }
}
