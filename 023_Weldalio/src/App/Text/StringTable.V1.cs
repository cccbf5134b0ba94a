namespace App.Text
{
    /// <summary>
    /// Entries of this table that the V1 reply (DataResponseV1) reads: the keys, formats and texts of its
    /// field dictionary, XML and push keys. Each reads only its own cache slot, because the table's bytes
    /// were not shipped; no offset, length or text is known, and nothing is decoded here.
    /// </summary>
    internal partial class StringTable
    {
        public static string GroupIdFieldKey() => CachedStrings[1359];
        public static string TimeFieldKey() => CachedStrings[1360];
        public static string XmlHead() => CachedStrings[1361];
        public static string XmlTail() => CachedStrings[1362];
        public static string MissingCodeMessage() => CachedStrings[1363];
        public static string DefaultPushKey() => CachedStrings[1364];
        public static string GroupPushKeyFormat() => CachedStrings[1365];
        public static string RetIdTimeFormat() => CachedStrings[1366];
    }
}
