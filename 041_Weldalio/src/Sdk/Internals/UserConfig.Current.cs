using System;
using System.IO;

namespace Weldalio.Sdk.Internals
{
    public partial class UserConfig
    {
        private static UserConfig _current;
        private static readonly object currentSync = new object();

        /// <summary>
        /// The config of the account signed in: users\&lt;account&gt;\user_config.xml beside the
        /// program, read on first use.
        /// </summary>
        public static UserConfig Current
        {
            get
            {
                lock (currentSync)
                {
                    return _current ?? (_current = new UserConfig(Path.Combine(AppDomain.CurrentDomain.BaseDirectory,
                        "users", NewProtocol.CurrentToken.Info.Account, "user_config.xml")));
                }
            }
        }
    }
}
