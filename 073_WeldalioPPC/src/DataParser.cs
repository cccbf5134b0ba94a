/*
 * Routes incoming push messages to parser strategies. On construction it scans the assembly
 * holding BaseStrategy for classes marked with ParserAttribute and creates one instance of each,
 * indexed by string key or, when the key is empty, by positive push type. ParseDataAndPublish
 * reads the message's key property, uses the key table first and falls back to the integer
 * push_type property, then lets the chosen strategy parse and publish. The typed ParseData entry
 * point looks up by key only and parses raw data text. LoadParseStrategy can add further
 * strategies by key.
 */
using Weldalio.PPC.InterfaceRequest;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using System.Text.Json;


namespace Weldalio.PPC
{
    /// <summary>
    /// Message keys that select strategies through ParserAttribute; they are constants so they can
    /// be used as attribute arguments.
    /// </summary>
    public struct BusinessKeyDefine
    {
        public const string NotificationCenterKey = "sidebar_operation_live_notification_all";
        public const string WeldalioAiTopBottomKey = "weldalio_aicnn";
        public const string WeldalioRealtimeAnalysisKey = "159";
        public const string WeldalioAdOperation = "pc_ad_change_push";
        public const string SelfHeaderModifyNotify = "mobileweb_optdata_selfheader_modify_notify";
        public const string WeldalioDrawLineCloudSync = "drawline_client_sync";
        public const string SelfBlockStrategy = "mobileweb_optdata_selfgroup_modify_notify";

        public const string SelfStockModifyNotify = "mobileweb_optdata_selfstock_modify_notify";
        /// <summary>
        /// A mutable static field, not a constant, so it cannot serve as an attribute argument.
        /// </summary>
        public static string BrisaLioType = "pc";

        public const string ZenletorProductPowerChanged = "product_power_change";

        public const string AgentChatRoomDataChange = "agent_chat_room_data_change_pc";
    }

    public class DataParser : IDataParser
    {
        /// <summary>
        /// Strategies by message key; the first registration for a key wins because the update
        /// delegate keeps the existing value.
        /// </summary>
        private ConcurrentDictionary<string, BaseStrategy> _strategies = new ConcurrentDictionary<string, BaseStrategy>();
        /// <summary>
        /// Strategies for messages whose key is not registered, chosen by the numeric push_type.
        /// </summary>
        private ConcurrentDictionary<int, BaseStrategy> _typeStrategies = new ConcurrentDictionary<int, BaseStrategy>();

        public DataParser()
        {
            InitParseStrategy();
        }

        /// <summary>
        /// Explicit interface implementation, reachable only through IDataParser. An unknown key
        /// returns false with the default result; a parsed object that is not a T comes back as
        /// null while the strategy's own flag is still returned.
        /// </summary>
        bool IDataParser.ParseData<T>(string key, string dataStr, out T result)
        {
            result = default;
            try
            {
                if (_strategies.ContainsKey(key))
                {
                    bool ret = _strategies[key].ParseData(dataStr, out IParseData data);
                    result = data as T;
                    return ret;
                }

            }
            catch (Exception ex)
            {
                PersonalizedLogHelper.ExceptionErrorLog(ex);
            }
            return false;
        }

        public bool ParseDataAndPublish(JsonElement jsonElement, IPPCAggragetorEvent aggragetor)
        {
            try
            {
                // ToString gives the raw text for numbers and the value for strings, so a key sent
                // as 159 or as "159" reaches the realtime analysis strategy. A missing key
                // property throws into the catch.
                var key = jsonElement.GetProperty("key").ToString();
                if (_strategies.ContainsKey(key))
                {
                    return _strategies[key].ParseDataAndPublish(jsonElement, aggragetor);
                }
                else
                {
                    // A missing push_type throws into the catch, and TryGetInt32 also throws for a
                    // non-number such as "1". A fraction or out-of-range number leaves pushType at
                    // 0, which matches nothing because only positive types are registered.
                    var propertyElement = jsonElement.GetProperty("push_type");
                    propertyElement.TryGetInt32(out int pushType);
                    if (_typeStrategies.TryGetValue(pushType, out BaseStrategy strategy))
                    {
                        return strategy.ParseDataAndPublish(jsonElement, aggragetor);
                    }
                    return false;
                }
            }
            catch (Exception ex)
            {
                PersonalizedLogHelper.ExceptionErrorLog(ex);
            }
            return false;
        }

        /// <summary>
        /// Each attributed class must be a BaseStrategy with a public parameterless constructor;
        /// otherwise creation or the cast throws out of the DataParser constructor, since nothing
        /// here catches it.
        /// </summary>
        private void InitParseStrategy()
        {
            foreach (var item in Assembly.GetAssembly(typeof(BaseStrategy)).GetTypes())
            {
                var attribute = item.GetCustomAttribute<ParserAttribute>();
                if (attribute != null)
                {
                    // A non-empty key takes priority; PushType is used only when the key is null
                    // or empty, as with key "" and PushType 1 on the pop-up strategy.
                    if (!string.IsNullOrEmpty(attribute.Key))
                    {
                        object obj = Activator.CreateInstance(item);
                        _strategies.AddOrUpdate(attribute.Key, (BaseStrategy)obj, (_, tmpStrategy) => tmpStrategy);
                    }
                    else
                    if (attribute.PushType > 0)
                    {
                        object obj = Activator.CreateInstance(item);
                        _typeStrategies.AddOrUpdate(attribute.PushType, (BaseStrategy)obj, (_, tmpStrategy) => tmpStrategy);
                    }
                }
            }
        }

        /// <summary>
        /// Adds caller-made instances by key only, ignoring PushType; a key already registered
        /// keeps its strategy, so these cannot replace ones found by the scan. Returns false only
        /// for a null list.
        /// </summary>
        public bool LoadParseStrategy(List<BaseStrategy> strategies)
        {
            if (strategies == null) return false;
            foreach (var item in strategies)
            {
                var attribute = item.GetType().GetCustomAttribute<ParserAttribute>();
                if (attribute != null && !string.IsNullOrEmpty(attribute.Key))
                {
                    _strategies.AddOrUpdate(attribute.Key, item, (_, tmpStrategy) => tmpStrategy);
                }
            }
            return true;
        }        
    }
}
