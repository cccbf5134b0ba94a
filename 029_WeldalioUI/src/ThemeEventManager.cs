/*
 * Weak-event manager that passes global language and font-size changes to registered listeners
 * without keeping those listeners alive. A single manager is created lazily on first use. When
 * listening starts it hooks Theme.Languages and Theme.Fonts, and it delivers wrapped event args
 * with Theme.ColorSchemes as the sender.
 */
using System;
using System.Windows;

namespace Weldalio.UI
{
	public class ThemeEventManager : WeakEventManager
	{
		public static void AddListener(object source, System.Windows.IWeakEventListener e)
		{
			CurrentManager.ProtectedAddListener(source, e);
		}
		public static void RemoveListener(object source, System.Windows.IWeakEventListener e)
		{
			CurrentManager.ProtectedRemoveListener(source, e);
		}

		/// <summary>
		/// On first access it creates the manager and registers it, and later calls get that same
		/// registered instance.
		/// </summary>
		internal static ThemeEventManager CurrentManager
		{
			get
			{
				Type managerType = typeof(ThemeEventManager);
				ThemeEventManager manager = WeakEventManager.GetCurrentManager(managerType) as ThemeEventManager;

				if (manager == null)
				{
					manager = new ThemeEventManager();
					WeakEventManager.SetCurrentManager(managerType, manager);
				}
				return manager;
			}
		}

		protected override void StartListening(object source)
		{
			Theme.Languages.LanguageChanged += language_changed;
			Theme.Fonts.FontSizeChanged += fontsize_changed;
		}
		protected override void StopListening(object source)
		{
			Theme.Languages.LanguageChanged -= language_changed;
			Theme.Fonts.FontSizeChanged -= fontsize_changed;
		}
		internal void language_changed(string lang_id)
		{
			ThemeLanguageEventArgs eventArgs = new ThemeLanguageEventArgs
			{
				Lang_Id = lang_id
			};
			// DeliverEvent reaches only listeners registered against Theme.ColorSchemes as source,
			// so callers must pass that object to AddListener.
			base.DeliverEvent(Theme.ColorSchemes, eventArgs);
		}
		internal void fontsize_changed(double size)
		{
			// Font family and weight are read from Theme.Fonts at delivery time rather than
			// carried by the event.
			ThemeFontEventArgs eventArgs = new ThemeFontEventArgs
			{
				FontSize = size,
				FontFamily = Theme.Fonts.DefaultFontFamily,
				FontWeight = Theme.Fonts.FontWeight
			};
			base.DeliverEvent(Theme.ColorSchemes, eventArgs);
		}
	}
}
