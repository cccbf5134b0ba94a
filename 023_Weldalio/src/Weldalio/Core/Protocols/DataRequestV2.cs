/*
 * Represents a version 2 request whose parameters travel in the ampersand-separated string handled
 * by RequestStringV2Codec. Its instance id, request type and binary form are all read from
 * Parameters.
 */
using System;
using System.Collections.Generic;
using App.Text;
using DataProtocolHandlers;

namespace Weldalio.Core.Protocols
{
    public class DataRequestV2 : DataRequest
    {
        public override string RequestString
        {
            get
            {
                return RequestStringV2Codec.Serialize(this.Parameters);
            }
            set
            {
                this.Parameters.Clear();
                // Parse returns unique keys and Parameters has just been cleared, so each Add
                // meets a new key.
                var pair = RequestStringV2Codec.Parse(value, StringTable.CachedString945());
                foreach (var item in pair)
                {
                    ((ICollection<KeyValuePair<string, string>>)this.Parameters).Add(item);
                }
            }
        }

        public override IBinaryPack ToBinaryPack()
        {
            return RequestStringV2Codec.ToBinaryPack(Parameters);
        }
        /// <summary>
        /// Throws if the type key is missing or its value is not a valid unsigned integer.
        /// </summary>
        public RequestTypeV2 RequestType { get { return new RequestTypeV2(Convert.ToUInt32(this.Parameters[StringTable.Text276()])); } }
        public override int InstanceID
        {
            get
            {
                return Convert.ToInt32(this.Parameters[StringTable.GetString611()]);
            }
            set
            {
                this.Parameters[StringTable.GetString611()] = value.ToString();
            }
        }
    }
}
