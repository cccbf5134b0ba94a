using System;
using System.IO;

namespace Product.B2B
{
    /// <summary>
    /// The operation pictures and status bar items the broker's server hands out (the login and
    /// exit pictures, the status bar adverts): the operation requests fill Info and raise
    /// OnUpdated; the login box and the status bar read them.
    /// </summary>
    public class OperationInfoHelper
    {
        /// <summary>
        /// The folder, under the product's cache folder, where the pictures are kept; it ends
        /// with a separator.
        /// </summary>
        public static string ImgCacheFloder => Path.Combine(B2BProduct.Config.CachePath, "OperationImg") + Path.DirectorySeparatorChar;

        public QuerationInfo Info { get; } = new QuerationInfo();

        /// <summary>
        /// Called once the operation info was fetched and saved.
        /// </summary>
        public EventHandler OnUpdated;
    }
}
