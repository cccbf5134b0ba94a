/*
 * Holds one table block's settings as plain mutable properties: identity, securities, header
 * scheme, sort choice and menu switches, with no logic of its own.
 */
using System.Collections.Generic;

namespace Weldalio.Table
{
    internal class ConfigurationModel
    {
        public int BlockId { get; set; }
        public string BlockName { get; set; }
        public List<string> LocalSecurities { get; set; }
        public string LinkSecurity { get; set; }
        public TableGridIdentity HeaderSchemeIdentity { get; set; }
        public uint SortField { get; set; }
        public List<uint> UnSurportSorIds { get; set; }
        /// <summary>
        /// Gives the direction applied to SortField.
        /// </summary>
        public bool IsDescending { get; set; }
        public string ContextMenuConfig { get; set; }
        public bool EnableHeaderMenu { get; set; }
        public bool EnableHeaderSwitch { get; set; }
    }
}
