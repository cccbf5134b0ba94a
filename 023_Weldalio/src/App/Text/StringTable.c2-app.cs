namespace App.Text
{
    /// <summary>
    /// Entries of this table that the app area's request providers read: the transaction keys of the
    /// pre- and post-market trend and tick requests. Each reads only its own cache slot, because the
    /// table's bytes were not shipped; no offset, length or text is known, and nothing is decoded here.
    /// </summary>
    internal partial class StringTable
    {
        public static string MH() => CachedStrings[1353];
        public static string MI() => CachedStrings[1354];
        public static string MJ() => CachedStrings[1355];
        public static string Mj() => CachedStrings[1358];
        public static string PreMarketLayerKey() => CachedStrings[1356];
        public static string PostMarketLayerKey() => CachedStrings[1357];
    }
}
