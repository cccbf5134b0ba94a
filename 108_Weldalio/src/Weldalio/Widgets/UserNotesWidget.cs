/*
 * Hosts a StickNoteGroup as a widget and passes the security it is set to down to that group. This
 * widget has no live data, so the data-feed and market hooks do nothing.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Weldalio.UI.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk;
using Weldalio.UI;
using Weldalio.Context;
using Weldalio.Sdk.Util;
using Weldalio.Core;
using Weldalio.Sdk.ContentSecurity;
using ISecuritySettable = Weldalio.Sdk.ModuleModel.ISecuritySettable;

namespace Weldalio.Widgets
{
	public class UserNotesWidget : Widget, ISecuritySettable
	{
		public UserNotesWidget(ViewableModule parent_module) : base(parent_module)
		{
			// _stickNoteGroup is set by its field initializer, which runs before this constructor
			// body, so it already exists when CreateDefaultLayout wraps it.
			Child = this.CreateDefaultLayout();
		}
		
		Security _security = Security.BadSecurity;
		public Security Security
		{
			get => this._security;
			set
			{
				this._security = value;
				// The group swaps a bad or null security for its fallback, so this widget's own
				// field and the group's can differ.
				this._stickNoteGroup.security = value;
			}
		}

		public override bool isLogicSealMember
		{
			get => false;
			set { }
		}
		readonly StickNoteGroup _stickNoteGroup = new StickNoteGroup();

		/// <summary>
		/// Wraps the group in a new UserControl so the default widget font settings are applied to
		/// the whole editor.
		/// </summary>
		public UserControl CreateDefaultLayout()
		{
			var user_control = new UserControl
			{
				Content = this._stickNoteGroup
			};
			WidgetExtension.SetDefaultFontConfig(user_control);
			return user_control;
		}

		#region IMarkable Members
		public override void MarketChanged(string market)
		{
		}
		#endregion

		#region Overrides of Widget

		/// <summary>
		/// The notes are read when the group loads, not from a feed, so there is nothing to start
		/// or stop.
		/// </summary>
		public override void StartDataFeed()
		{
		}

		public override void StopDataFeed()
		{
		}

		#endregion
    }
}
