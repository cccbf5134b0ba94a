/*
 * Wraps XML save and load of a BlockList, running the security conversion steps around the shared
 * Utility serializer. Failures are logged and not thrown.
 */
namespace Product.B2B
{
    using Weldalio.Core.Protocols;

    public static class BlockListSerialization
    {
        public static void Serialize(BlockList blockList, string filePath, bool isSerialSecurity = true)
        {
            try
            {
                // When false, SecurityNodes is written as it stands, without being rebuilt from
                // Securities.
                if (isSerialSecurity)
                {
                    blockList.BeforSerializePrepare();
                }
                Utility.Instance.SerializeWithXML(typeof(BlockList), blockList, filePath);
            }
            catch { Logger.Error("[自选板块]板块数据, 序列化失败, " + filePath, true); }
        }

        public static BlockList Deserialize(string filePath)
        {
            try
            {
                var blockList = Utility.Instance.DeserializeWithXML(typeof(BlockList), filePath) as BlockList;
                if (blockList != null)
                {
                    blockList.AfterDeserializeInitialize();
                }
                return blockList;
            }
            catch { Logger.Error("[自选板块]板块数据, 反序列化失败, " + filePath, true); }
            // Reached after a logged exception. A file whose content is not a BlockList also gives
            // null.
            return null;
        }
    }
}
