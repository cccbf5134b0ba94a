/*
 * Identifies a V2 request type by a numeric id, with equality and hashing on that id so it can
 * serve as a dictionary key. Info looks up the type's descriptor in the shared
 * RequestTypeV2Dictionary. GeneratePushKey uses that descriptor to build the shared key and the
 * per-parameter counters for shared push subscriptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Weldalio.Core.Protocols
{
    public struct RequestTypeV2
    {
        public readonly uint RequestID;

        public RequestTypeV2Info Info
        {
            get
            {
                RequestTypeV2Info info;
                // TryGetValue leaves info null when the id is not registered, so Info can be null.
                Weldalio.Core.Data.Constants.RequestTypeV2Dictionary.TryGetValue(this, out info);

                return info;
            }
        }

        public RequestTypeV2(uint request_id)
        {
            this.RequestID = request_id;
        }

        public override string ToString()
        {
            return Weldalio.Api.Quotes.Protocols.Api.ProtocolDefine.RequestID + "_" + RequestID;
        }

        public DataPushKey GeneratePushKey(IDictionary<string, string> param_dict)
        {
            if (!this.Info.IsSharedPush)
                return null;

            // "id" must be present in param_dict, or the indexer throws. For example, id 2001 with
            // SharedParamName "code" and code=600000 gives "v2_push_2001_code_600000". If the
            // shared parameter is missing, the key ends in an underscore.
            var id_code = param_dict["id"];
            var shared_param_name = Info.SharedParamName;
            var shared_param_value = param_dict.ContainsKey(Info.SharedParamName) ? param_dict[Info.SharedParamName] : string.Empty;
            var key_result = new DataPushKey()
            {

                SharedKey = "v2_push_" + id_code + "_" + shared_param_name + "_" + shared_param_value
            };

            // split param to counter
            foreach (var count_param_key in Info.CountParamKeys)
            {
                if (param_dict.ContainsKey(count_param_key))
                {
                    // For example, "B,A,,C" becomes [A, B, C]. Empty entries are dropped, and the
                    // sort gives a fixed order regardless of how the codes were listed.
                    var count_list = param_dict[count_param_key].Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList(); //将多股的股票代码拆出来
                    count_list.Sort(); //后面用于取股票代码后的强化计数功能
                    key_result.CounterDictionary[count_param_key] = count_list;
                }
            }

            return key_result;
        }

        public override bool Equals(object obj)
        {
            var id = ((RequestTypeV2)obj).RequestID;
            return this.RequestID == id;
        }

        public static bool operator ==(RequestTypeV2 left, RequestTypeV2 right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(RequestTypeV2 left, RequestTypeV2 right)
        {
            return !left.Equals(right);
        }

        public override int GetHashCode()
        {
            return this.RequestID.GetHashCode();
        }
    }
}
