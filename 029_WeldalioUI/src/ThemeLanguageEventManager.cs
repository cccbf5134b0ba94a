/*
 * A weak event manager that passes Theme.Languages.LanguageChanged on to IWeakEventListener
 * objects without the event keeping them alive. The static AddListener and RemoveListener calls go
 * to a single registered instance. The base class calls StartListening when a source gets its
 * first listener, which subscribes to the language event. Each change wraps the language id in
 * ThemeLanguageEventArgs and delivers it with Theme.ColorSchemes as the source.
 */
using System.Windows;

namespace Weldalio.UI
{
    /// <summary>
    /// 实现一个事件管理器（WeakEventManager） <para/>      ref: https://msdn.microsoft.com/en-us/library/ms752288(v=vs.110).aspx
    /// </summary>
	public class ThemeLanguageEventManager : WeakEventManager
    {
        #region Public (static) Methods

        public static void AddListener(object source, IWeakEventListener e)
        {
            CurrentManager.ProtectedAddListener(source, e);
        }

        public static void RemoveListener(object source, IWeakEventListener e)
        {
            CurrentManager.ProtectedRemoveListener(source, e);
        }

        #endregion Public (static) Methods

        #region Private Properties

        internal static ThemeLanguageEventManager CurrentManager
        {
            get
            {
                // Looks up the instance registered for this type and creates and registers one on
                // first use. Later calls then reuse it.
                ThemeLanguageEventManager manager =
                    GetCurrentManager(typeof(ThemeLanguageEventManager)) as ThemeLanguageEventManager;

                if (manager == null)
                {
                    manager = new ThemeLanguageEventManager();
                    SetCurrentManager(typeof(ThemeLanguageEventManager), manager);
                }

                return manager;
            }
        }

        #endregion Private Properties

        #region Override

        /// <summary>
        /// Subscribes to Theme.Languages.LanguageChanged whatever the source is, so the source
        /// only decides which listeners are matched on delivery.
        /// </summary>
        protected override void StartListening(object source)
        {
            Theme.Languages.LanguageChanged += language_changed;

        }

        protected override void StopListening(object source)
        {
            // The base class calls this once a source has no listeners left; it detaches the
            // handler that StartListening added.
            Theme.Languages.LanguageChanged -= language_changed;
        }

        #endregion Override


        /// <summary>
        /// 事件回调
        /// </summary>
        /// <param name="lang_id"></param>
        internal void language_changed(string lang_id)
        {
            ThemeLanguageEventArgs e = new ThemeLanguageEventArgs()
            {
                LanguageId = lang_id
            };
            // DeliverEvent reaches only listeners that were added with Theme.ColorSchemes as their
            // source. Listeners added with any other object receive nothing.
            DeliverEvent(Theme.ColorSchemes, e);
        }
    }
}
