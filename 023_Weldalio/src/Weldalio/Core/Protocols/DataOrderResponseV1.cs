namespace Weldalio.Core.Protocols
{
    using System.Collections.Generic;

    /// <summary>
    /// The merged reply of a V1 sort request over one or more markets: the securities of the asked
    /// window in their order and the total count they were sorted from.
    /// </summary>
    public class DataOrderResponseV1 : Interfaces.Response.IResponse
    {
        public int InstanceID { get; set; }

        /// <summary>
        /// The reply is built after the bad market replies were skipped, so it is never bad itself.
        /// </summary>
        public bool IsBad { get; }

        public IEnumerable<Security> Securities { get; set; }

        public int Total { get; set; }
    }
}
