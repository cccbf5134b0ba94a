/*
 * Wraps a data API response and an instance number as an IResponse, and treats a missing response
 * as a bad one.
 */
using Weldalio.Core.Interfaces.DataAccess.Business;
using Weldalio.Core.Interfaces.Response;
using System.Diagnostics;

namespace Weldalio.Api.Quotes.Protocols.Api
{
    public class DataApiResponseMessage : IResponse
    {
        /// <summary>
        /// Hidden from the debugger so that only the public property appears when the object is
        /// inspected.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ITelsatixSpecificDataResponse dataApiResponse;
        public ITelsatixSpecificDataResponse DataApiResponse
        {
            get
            {
                return dataApiResponse;
            }
            set
            {
                dataApiResponse = value;
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int instanceId;
        public int InstanceID
        {
            get
            {
                return instanceId;
            }
            set
            {
                instanceId = value;
            }
        }

        /// <summary>
        /// True exactly when no response object has been set, which includes the default state of a
        /// new instance.
        /// </summary>
        public bool IsBad
        {
            get { return DataApiResponse == null; }
        }
    }
}
