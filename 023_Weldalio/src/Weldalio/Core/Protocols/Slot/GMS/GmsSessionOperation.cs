namespace Weldalio.Core.Protocols.Slot.GMS
{
    using Weldalio.Core.Protocols.Base;
    using System.Collections.Generic;
    using System.Diagnostics;

    /// <summary>
    /// This class construct a gms session operation.
    /// </summary>
    public class GmsSessionOperation : ISessionOperation
    {
        #region varibles

        /// <summary>
        /// Prepocessing operation manager for eache client.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Dictionary<string, IPreprocessingOperation> preOperations = new();
        #endregion

        #region public functions

        /// <summary>
        /// Creates a client that uses the tcp protocol; the default implementation in this class uses gms.
        /// </summary>
        public IBinaryPackClient CreateBinaryClient(string tagString)
        {
            GmsBinaryPackClient result = new GmsBinaryPackClient();
            // Tags without a registered preprocessing operation get the plain client.
            if (PreOperations.TryGetValue(tagString, out var value))
            {
                // Preprocessing runs on the new client before it is returned, so any registrations
                // it makes are in place before first use.
                value.HandlePreprocessing(tagString, result);
            }

            return result;
        }

        /// <summary>
        /// <see cref="PreOperations"/>
        /// </summary>
        public Dictionary<string, IPreprocessingOperation> PreOperations { get => preOperations; set => preOperations = value; }
        #endregion
    }
}
