using Weldalio.Core;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Weldalio.Sdk.AutoImportWatchList
{
    /// <summary>
    /// Converts securities to and from a file format, using separate extensions for export and
    /// import.
    /// </summary>
    public interface ISecurityToFormatFileTransformer
    {
        string ExportExtension { get; }
        string ImportExtension { get; }

        /// <summary>
        /// Writes the securities to filePath asynchronously.
        /// </summary>
        Task TransToFileAsync(IEnumerable<Security> securities, string filePath);

        /// <summary>
        /// Reads filePath back into a list synchronously.
        /// </summary>
        List<Security> TransToSecurities(string filePath);
    }
}
