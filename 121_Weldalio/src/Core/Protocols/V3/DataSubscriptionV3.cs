using System.Linq;

namespace Weldalio.Core.Protocols.V3
{
    /// <summary>
    /// A V3 subscription: its parameters travel as V3 request text (ProtocolV3Rules), and its push
    /// key is the one DataResponseV3 gives the pushes it asks for, so the pushes find it: for a
    /// method with a ParamKey, "method_market" (the association's method when it has one, the
    /// market of the ParamKey parameter) plus the "money" parameter; else "method_market" with
    /// the market of the first security of "codelist".
    /// </summary>
    public class DataSubscriptionV3 : DataSubscription
    {
        public override string SubscriptionString
        {
            get
            {
                return ProtocolV3Rules.ParameterDictionaryToString(ParameterDictionary);
            }
            set
            {
                ParameterDictionary = ProtocolV3Rules.StringToParameterDictionary(value);
            }
        }

        public override IBinaryPack ToBinaryPack()
        {
            return ProtocolV3Rules.ParameterDictionaryToBinaryPack(ParameterDictionary);
        }

        public override DataPushKey PushKey
        {
            get
            {
                ParameterDictionary.TryGetValue("method", out string method);
                if (method != null && Weldalio.Core.Data.Constants.RequestTypeV3Dictionary.TryGetValue(new RequestTypeV3(method), out RequestTypeV3Info info) && !string.IsNullOrEmpty(info.ParamKey))
                {
                    if (!ParameterDictionary.TryGetValue(info.ParamKey, out string market))
                    {
                        market = "UUUU";
                    }
                    string key = (string.IsNullOrEmpty(info.Associatioin) ? method : info.Associatioin) + "_" + Market.Parse(market);
                    if (ParameterDictionary.TryGetValue("money", out string money))
                    {
                        key += money;
                    }
                    return new DataPushKey() { SharedKey = key };
                }
                ParameterDictionary.TryGetValue("codelist", out string codes);
                string first = codes?.Split(',').FirstOrDefault() ?? string.Empty;
                return new DataPushKey() { SharedKey = string.Format("{0}_{1}", method, new Security(first).Market) };
            }
        }
    }
}
