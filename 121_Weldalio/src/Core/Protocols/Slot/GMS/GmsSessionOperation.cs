/*
 * Creates a GMS client for a tag. When PreOperations holds an entry for that exact tag, its
 * preprocessing runs on the new client before the client is returned; other tags get the client as
 * constructed.
 */
using CSharpGMS.Business.Session;
using Weldalio.Core.Protocols.Base;
using System.Collections.Generic;

namespace Weldalio.Core.Protocols.Slot.GMS
{
    public class GmsSessionOperation : ISessionOperation
    {
        public IBinaryPackClient CreateBinaryClient(string tagString)
        {
            GmsBinaryPackClient binaryPackClient = new GmsBinaryPackClient();

            if (this.PreOperations.TryGetValue(tagString, out var operation))
            {
                operation.HandlePreprocessing(tagString, binaryPackClient);
            }

            return binaryPackClient;
        }

        /// <summary>
        /// 依 tag 記錄建立用戶端後需先執行的預處理操作
        /// </summary>
        public Dictionary<string, IPreprocessingOperation> PreOperations { get; set; } = new Dictionary<string, IPreprocessingOperation>();
    }
}
