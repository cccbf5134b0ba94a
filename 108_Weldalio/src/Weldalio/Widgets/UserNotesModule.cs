/*
 * Binds the sticky-notes widget key to this module and makes a new UserNotesWidget each time
 * CreateWidget is called.
 */
using Weldalio.Sdk.ModuleModel;

namespace Weldalio.Widgets
{
	public class UserNotesModule: ViewableModule
	{
		/// <summary>
		/// Widget Key
		/// </summary>
		public override string WidgetKey {
			get { return WidgetKeys.StickyNotes; }
		}

		public override Widget CreateWidget()
		{
			return new UserNotesWidget(this);
		}
	}
}
