namespace App.Text
{
    /// <summary>
    /// The entry DataCenterExtension.RequestsV1's transaction-detail request reads as its code list's format
    /// name. It reads only its own cache slot, because the table's bytes were not shipped; no offset,
    /// length or text is known, and nothing is decoded here.
    /// </summary>
    internal partial class StringTable
    {
        public static string EJ => CachedStrings[1367];
    }
}
