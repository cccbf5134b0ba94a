/*
 * Relays the static Theme.ThemeColorChanged event to weakly held listeners, so subscribing
 * controls are not kept alive by the theme. Listeners register through the static AddListener with
 * Theme.current as source. theme_changed delivers every notification with that object as sender,
 * and the base manager hands events only to listeners registered for that source.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using Weldalio.UI;

namespace Weldalio.Sdk
{
    /// <summary>
    /// ThemeColorEventManager 是枚举系统消息，并通知给关心它的对象
    /// 使用此类的前提是 对象具有 IWeakEventListener 接口，绑定到 ThemeColorChangedEventHandler 指定的方法
    /// </summary>
    public class ThemeColorEventMananger : WeakEventManager
    {

        /// <summary>
        /// 提前需要通知的方法 仿照 WeakEventManager.AddListener而来，如果他不是派生类，我们无法访问其protect method
        /// </summary>
        /// <param name="source">事件提交者</param>
        /// <param name="e">需要关心的实现了 IWeakEventListener 的类</param>
        public static void AddListener ( object source, IWeakEventListener e )
        {
            CurrentManager.ProtectedAddListener ( source, e );

        }
        public static void RemoveListener ( object source, IWeakEventListener e )
        {
            CurrentManager.ProtectedRemoveListener ( source, e );
        }

        public static ThemeColorEventMananger CurrentManager
        {
            get
            {
                // Looks up the per-type manager and creates and registers one on first use, so
                // every caller shares a single instance.
                ThemeColorEventMananger manager = GetCurrentManager ( typeof ( ThemeColorEventMananger ) ) as ThemeColorEventMananger;
                if ( manager == null )
                {
                    manager = new ThemeColorEventMananger ();
                    WeakEventManager.SetCurrentManager ( typeof ( ThemeColorEventMananger ), manager );
                }
                return manager;
            }
        }
        /// <summary>
        /// The source is ignored; the base class calls this when listening starts, and it hooks the
        /// static theme event.
        /// </summary>
        protected override void StartListening ( object source )
        {
            Theme.ThemeColorChanged += new Theme.ThemeColorChangedEventHandler ( theme_changed );
        }

        protected override void StopListening ( object source )
        {
            Theme.ThemeColorChanged -= new Theme.ThemeColorChangedEventHandler ( theme_changed );
        }
        public void theme_changed ( object o, EventArgs e )
        {
            DeliverEvent ( Theme.current, e );
        }

    }
}
