namespace Weldalio.Sdk.AutoImportWatchList
{
    /// <summary>
    /// The watch-list file format that a product adds to the import dialog: the product that has one
    /// sets <see cref="Current"/>; while none is set, the dialog reads only its own formats.
    /// </summary>
    public static class SecurityToFormatFileTransformer
    {
        public static ISecurityToFormatFileTransformer Current { get; set; }
    }
}
