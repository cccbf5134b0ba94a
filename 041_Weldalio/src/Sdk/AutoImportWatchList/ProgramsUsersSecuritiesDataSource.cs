using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Weldalio.Sdk.AutoImportWatchList
{
    /// <summary>
    /// Where the import page reads the watch lists of the other programs installed on this computer:
    /// the product that knows how to find and read them hands its reader in at its start.
    /// </summary>
    public static class ProgramsUsersSecuritiesDataSource
    {
        public static Func<Task<IEnumerable<AutoImportSecurityData>>> GetDataFunc { get; set; }
    }
}
