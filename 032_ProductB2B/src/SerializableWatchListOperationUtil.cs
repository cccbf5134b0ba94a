/*
 * Saves and loads a list of watch-list operations as XML at a given path through Utility.Instance.
 * Serialize calls each operation's BeforSerializePrepare before writing, and Deserialize calls
 * AfterDeserializeInitialize on each loaded item, so the two hooks bracket the file round trip.
 * Both methods log failures instead of throwing.
 */
using Weldalio.Core.Protocols;
using System.Collections.Generic;
using System.IO;

namespace Product.B2B
{
    public static class SerializableWatchListOperationUtil
    {
        /// <summary>
        /// Shared lock that keeps concurrent Serialize calls from writing at once; Deserialize does
        /// not take it.
        /// </summary>
        private static object fileLocker = new object();
        public static void Serialize(List<SerializableWatchListOperation> operations, string filePath)
        {
            try
            {
                lock(fileLocker)
                {
                    operations.ForEach(o => o.BeforSerializePrepare());

                    Utility.Instance.SerializeWithXML(typeof(List<SerializableWatchListOperation>), operations, filePath);
                }
            }
            catch (System.Exception ex)
            {
                Logger.Error(string.Format("{0},股票操作序列化失败,{1}", nameof(Serialize), ex), true);
            }
        }

        public static List<SerializableWatchListOperation> Deserialize(string filePath)
        {
            List<SerializableWatchListOperation> operations = new List<SerializableWatchListOperation>();

            try
            {
                if(File.Exists(filePath))
                {
                    // A missing file, or a result that is not the expected list type, leaves the
                    // empty list, so callers get zero operations rather than null.
                    List<SerializableWatchListOperation> temp = Utility.Instance.DeserializeWithXML(typeof(List<SerializableWatchListOperation>), filePath) as List<SerializableWatchListOperation>;
                    if(temp != null)
                    {
                        operations = temp;
                    }
                }

                operations.ForEach(b => b.AfterDeserializeInitialize());
                return operations;
            }
            catch (System.Exception ex)
            {

                Logger.Error(string.Format("{0},股票操作反序列化失败,{1}",nameof(Deserialize),ex), true);
            }

            // Reached only after an exception; any partly loaded result is discarded for a fresh
            // empty list.
            return new List<SerializableWatchListOperation>();
        }
    }
}
