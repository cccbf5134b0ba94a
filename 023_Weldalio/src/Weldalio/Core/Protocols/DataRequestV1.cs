/*
 * Represents a version 1 request whose parameters are carried in the newline-separated text
 * handled by LegacyRequestCodec. Setting RequestString replaces every parameter with the parsed
 * pairs. Reading it serializes them back, which can add an instance id to Parameters as a side
 * effect. The method name comes from the parameters or, failing that, from the head's sub type.
 * ToBinaryPack chooses between head-based framing and JSON-body framing.
 */
using Weldalio.Core.Common;
using Weldalio.Core.DataModel;
using System;
using App.Text;
using DataProtocolHandlers;

namespace Weldalio.Core.Protocols
{
    public class DataRequestV1 : DataRequest
    {
        public DataRequestV1()
        {

        }
        public override string RequestString
        {
            get { return LegacyRequestCodec.Serialize(this.Parameters); }
            set
            {
                // Clearing first stops keys that are absent from the new text from lingering from
                // an earlier value.
                this.Parameters.Clear();
                var pair = LegacyRequestCodec.Parse(value);
                foreach (var item in pair)
                {
                    this.Parameters[item.Key] = item.Value;
                }
            }
        }

        internal DataRequestV1(string strRequest)
        {
            this.RequestString = strRequest;
        }

        public string method_name
        {
            get
            {
                string strname;
                if (Parameters.TryGetValue(StringTable.GetString565(), out strname))
                {
                    return strname.ToString();
                }
                else if (ApiParameters.TryGetValue(StringTable.Text322(), out var obj))
                {
                    UltiDataHead head = (UltiDataHead)obj;
                    switch (head.nSubType)
                    {
                        case 2:
                            strname = StringTable.MethodNameForSubType2();
                            break;
                        case 9:
                            strname = StringTable.MethodNameForSubType9();
                            break;
                        case 15:
                            strname = StringTable.MethodNameForSubType15();
                            break;
                        case 1:
                            strname = StringTable.MethodNameForSubType1();
                            break;
                        default:
                            strname = StringTable.DefaultMethodName();
                            break;
                    }
                }
                return strname;
            }
        }
        public int instid
        {
            get
            {
                string sid;
                if (this.Parameters.TryGetValue(StringTable.GetString593(), out sid))
                {
                    // Unlike InstanceID, a missing id yields 0 rather than an exception. A value
                    // that is not numeric still throws FormatException.
                    return Convert.ToInt32(sid);
                }
                else
                    return 0;
            }
        }

        public override IBinaryPack ToBinaryPack()
        {
            // Without JSON, the head stored in ApiParameters is required, and the lookup throws if
            // that entry is missing. With JSON, the body is length-prefixed and placed after the
            // parameter text.
            if (string.IsNullOrEmpty(this.JsonString))
            {
                UltiDataHead head = (UltiDataHead)ApiParameters[StringTable.Text322()];
                return LegacyRequestCodec.ToBinaryPack(this.Parameters, head);
            }
            else
            {
                return LegacyRequestCodec.ToBinaryPackWithBody(this.Parameters, this.JsonString);
            }
        }

        internal string GetMethodNameValue()
        {
            return this.Parameters[StringTable.GetString565()].ToString();
        }

        public override int InstanceID
        {
            get
            {
                return Convert.ToInt32(this.Parameters[StringTable.GetString593()]);
            }
            set
            {
                this.Parameters[StringTable.GetString593()] = value.ToString();
            }
        }
    }
}
