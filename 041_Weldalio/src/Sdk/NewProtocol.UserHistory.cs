using System;
using System.IO;
using Weldalio.Core;

namespace Weldalio.Sdk
{
    public static partial class NewProtocol
    {
        /// <summary>
        /// The file that <see cref="UserRecordHistory"/> is saved to (encoded by
        /// <c>UserRecordHistory.Save</c>), under the program's workspace folder beside the plain
        /// <c>UserHistory.xml</c> that the update check names.
        /// </summary>
        public static string UserHistoryMD5Path => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "workspace", "UserHistoryMD5.xml");
    }
}
