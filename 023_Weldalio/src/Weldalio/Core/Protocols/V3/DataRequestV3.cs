/*
 * Gives a V3 data request a text form and a binary form built over its Parameters map, plus typed
 * reads of the method name and instance id.
 */
namespace Weldalio.Core.Protocols.V3
{
    using DataProtocolHandlers;
    using Weldalio.Core.Data;
    using Weldalio.Core.Protocols.Base;
    using System.Collections.Generic;

    public class DataRequestV3 : DataRequest
    {
        public DataRequestV3()
        {
        }

        public override string RequestString
        {
            get
            {
                return RequestParseHelper.ToRequestString(this.Parameters);
            }

            // Clearing first means keys missing from the new text don't carry over from the old
            // one. Reading the property back serializes Parameters again.
            set
            {
                this.Parameters.Clear();
                IDictionary<string, string> dict = RequestParseHelper.ToKeyValue(value);
                foreach (var kv in dict)
                {
                    this.Parameters[kv.Key] = kv.Value;
                }
            }
        }

        internal DataRequestV3(string reqString)
        {
            this.RequestString = reqString;
        }

        public string method_name
        {
            get
            {
                if (Parameters.TryGetValue(Constants.RequestMethodName, out var res))
                    return res.ToString();
                else
                    return string.Empty;
            }
        }

        /// <summary>
        /// Returns 0 when the key is absent; a value that is present but not numeric makes
        /// Convert.ToInt32 throw.
        /// </summary>
        public int instid
        {
            get
            {
                if (Parameters.TryGetValue(Constants.RequestUnifiedOrgId, out var ret))
                {
                    return System.Convert.ToInt32(ret);
                }
                return 0;
            }
        }

        public override IBinaryPack ToBinaryPack()
        {
            // A null or empty JsonString selects the path without JSON.
            if (string.IsNullOrEmpty(JsonString))
            {
                return RequestParseHelper.ToBinaryPackNoJson(this.Parameters);
            }
            else
                return RequestParseHelper.ToBinaryPack(this.Parameters, this.JsonString);
        }

        internal string RawMethodName()
        {
            return this.Parameters[Constants.RequestMethodName].ToString();
        }

        /// <summary>
        /// Unlike instid, this reads through the indexer with no fallback to 0. The setter stores
        /// the number in decimal text form.
        /// </summary>
        public override int InstanceID
        {
            get
            {
                return System.Convert.ToInt32(this.Parameters[Constants.RequestUnifiedOrgId]);
            }
            set
            {
                this.Parameters[Constants.RequestUnifiedOrgId] = value.ToString();
            }
        }
    }
}
