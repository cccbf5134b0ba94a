/*
 * Holds one key each for Zh_Cn, Zh_Tw, En_Us and Ja_Jp, each read into a static readonly field.
 */
namespace Weldalio.Core{
    namespace Data
    {
        /// <summary>
        /// Language keys are strings read from the string table, compared with
        /// WeldalioCoreLanguage.Current.
        /// </summary>
        public static class LanguageKey
        {
            /// <summary>
            /// Static readonly values are read when the class is first initialized, so later string
            /// table changes do not reach these keys.
            /// </summary>
            private static readonly string _zh_cn = Resources.StringTable.GetString16();
            public static string Zh_Cn
            {
                get { return _zh_cn; }
            }

            private static readonly string _zh_tw = Resources.StringTable.GetString17();
            public static string Zh_Tw
            {
                get { return _zh_tw; }
            }

            private static readonly string _en_US = Resources.StringTable.GetString15();
            public static string En_Us
            {
                get { return _en_US; }
            }

            private static readonly string _ja_jp = Resources.StringTable.GetString18();
            public static string Ja_Jp
            {
                get { return _ja_jp; }
            }
        }
    }
}
