/*
 * Hosts a sticky-notes panel as a widget. user_notes_module builds the widget, whose constructor
 * wraps a stick_note_group in a UserControl with default font settings. The Security property
 * passes the chosen security on to that panel.
 */
using Weldalio.Sdk.ModuleModel;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.Widgets
{
    public class user_notes_Widget : Widget, ISecuritySettable
    {
        /// <summary>
        /// Starts as Core.Security.BadSecurity until a security is assigned through the property.
        /// </summary>
        public Core.Security _security = Core.Security.BadSecurity;
        #region constructions

        public user_notes_Widget(ViewableModule parent_module) : base(parent_module)
        {
            // Field initializers run before this body, so _stick_note_group already exists when
            // CreateDefaultLayout places it.
            Child = (UserControl)CreateDefaultLayout();
        }
        private stick_note_group _stick_note_group = new stick_note_group();
        #endregion
        /// <summary>
        /// ISecuritySettable's security: the setter forwards each assignment to the notes panel, so
        /// the shown notes follow the selected security. Setting the field directly skips that
        /// forwarding.
        /// </summary>
        public Core.Security Security { get { return _security; } set { _security = value; _stick_note_group.security = value; } }
        /// <summary>
        /// Always reports false, and the setter discards any assigned value.
        /// </summary>
        public override bool isLogicSealMember { get { return false; } set { } }
        public UserControl CreateDefaultLayout()
        {
            var result = new UserControl()
            {
                Content = _stick_note_group,
            };
            result.SetDefaultFontConfig();
            return result;
        }
        #region overrides
        /// <summary>
        /// The market and data-feed overrides are empty, so market changes and feed start or stop
        /// leave the notes untouched.
        /// </summary>
        public override void MarketChanged(string market)
        {
        }
        public override void StartDataFeed()
        {
        }

        public override void StopDataFeed()
        {
        }

        #endregion
    }
    public class user_notes_module : ViewableModule
    {
        public user_notes_module()
        { }
        public override string WidgetKey { get { return WidgetKeys.StickyNotes; } }
        /// <summary>
        /// Each call builds a new widget bound to this module.
        /// </summary>
        public override Widget CreateWidget()
        {
            return new user_notes_Widget(this);
        }
    }
}
