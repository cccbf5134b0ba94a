using System.Collections.ObjectModel;
using Weldalio.Core;

namespace Weldalio.Sdk.AutoImportWatchList
{
    /// <summary>
    /// One watch list found in another program installed on this computer, offered for import: the
    /// program, the account the list belongs to, and its securities.
    /// </summary>
    public class AutoImportSecurityData
    {
        public AutoImportSecurityData(string programName, string userName, ObservableCollection<Security> securities)
        {
            ProgramName = programName;
            UserName = userName;
            Securities = securities;
        }

        public string ProgramName { get; }

        public string UserName { get; }

        public ObservableCollection<Security> Securities { get; }
    }
}
