namespace App.Text
{
    /// <summary>
    /// The named entry DataCenterExtension.4's transaction-detail request reads as its code list's
    /// format name and no file holds (Ruling 1): it reads only its own cache slot, the next free one
    /// after StringTable.V1.cs's; no offset, length or text is known, and nothing is decoded here.
    /// </summary>
    internal partial class StringTable
    {
        public static string EJ => CachedStrings[1367];
    }
}
