/*
 * Represents a V3 request whose state lives entirely in the inherited Parameters dictionary.
 * RequestString converts to and from newline key=value text through ProtocolV3Rules. ToBinaryPack
 * chooses the plain layout or the JSON-appended layout depending on JsonString.
 */
using System;

namespace Weldalio.Core.Protocols.V3
{
    public class DataRequestV3 : DataRequest
    {
        public DataRequestV3()
        { }

        internal DataRequestV3(string param_string)
        {
            this.RequestString = param_string;
        }

        public override string RequestString
        {
            get
            {
                // Reading this can change Parameters, because serialising adds a generated instid
                // when none is present.
                return ProtocolV3Rules.ParameterDictionaryToString(this.Parameters);
            }

            set
            {
                // Clears first, so keys absent from the new string do not survive. Parsing also
                // supplies an instid when the string has none.
                this.Parameters.Clear();
                foreach (var kv in ProtocolV3Rules.StringToParameterDictionary(value))
                {
                    this.Parameters[kv.Key] = kv.Value;
                }
            }
        }

        public string method_name
        {
            get
            {
               if( Parameters.TryGetValue("method",out var method_str) )
                {
                    return method_str.ToString();
                }
                return "V3 UnknowName";
            }
        }

        internal string Method
        {
            get
            {
                // Unlike method_name, this throws KeyNotFoundException when no method is set.
                return this.Parameters["method"].ToString();
            }
        }

        public int instid
        {
            get
            {
                if(Parameters.TryGetValue("instid",out var id_str))
                {
                    // A present but non-numeric instid throws FormatException rather than
                    // returning 0.
                    return Convert.ToInt32(id_str);
                }
                return 0;
            }
        }

        public override int InstanceID
        {
            get
            {
                return Convert.ToInt32(this.Parameters["instid"]);
            }

            set
            {
                this.Parameters["instid"] = value.ToString();
            }
        }

        public override IBinaryPack ToBinaryPack()
        {

            if (string.IsNullOrEmpty(this.JsonString))
            {
                return ProtocolV3Rules.ParameterDictionaryToBinaryPack(this.Parameters);
            }
            else
            {
                return ProtocolV3Rules.ParameterDictionaryToBinaryPackWidthJsonString(this.Parameters,this.JsonString);
            }
        }
    }
}
