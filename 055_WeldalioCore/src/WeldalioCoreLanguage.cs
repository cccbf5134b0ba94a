/*
 * Holds the process-wide current language, starting at En_Us. Every assignment, even of the same
 * value, invokes LanguageChanged with the new key as sender and empty event args.
 */
using System;

namespace Weldalio.Core
{
    /// <summary>
    /// Weldalio core 中，全局语言设置
    /// </summary>
    public static class WeldalioCoreLanguage{
        public static EventHandler LanguageChanged;
        private static LanguageKey _current = LanguageKey.En_Us;
        public static LanguageKey Current {
            get {
                return _current;
            }
            set {
                _current = value;
                if (LanguageChanged != null)
                {
                    LanguageChanged(value, EventArgs.Empty);
                }
            }
        }
    }
}
