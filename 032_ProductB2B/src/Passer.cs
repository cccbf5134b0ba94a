using System.Collections.Generic;

namespace Product.B2B
{
    /// <summary>
    /// Run after the quote bar board saves its choice (the status bar reloads its indexes).
    /// </summary>
    public delegate void SaveDataHandler();

    public static class Passer
    {
        public static SaveDataHandler SaveData;
        /// <summary>
        /// Shared static list visible to every caller; nothing here clears it.
        /// </summary>
        public static List<object> RemoveList = new List<object>();
    }
}
