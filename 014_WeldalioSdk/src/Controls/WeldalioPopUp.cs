/*
 * A Popup that, by default, registers itself with the shared WindowsControlCenter each time it
 * opens and removes itself each time it closes. Passing false attaches no handlers, so the tracker
 * never sees it.
 */
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using Weldalio.UI;

namespace Weldalio.Sdk.Controls
{
    public class WeldalioPopUp : Popup
    {
        #region Construct
        public WeldalioPopUp() : this(true)
        {
        }

        /// <summary>
        /// With needAddToList false the popup stays off the tracker's list.
        /// </summary>
        public WeldalioPopUp(bool needAddToList)
        {
            // Handlers are attached once here, so each open and close pair adds and then removes
            // this popup.
            if (needAddToList)
            {
                this.Closed += new EventHandler(this.HandleClosed);
                this.Opened += new EventHandler(this.HandleOpend);
            }
        }
        #endregion
       
        #region Event handlers
        private void HandleOpend(object sender, EventArgs e)
        {
            WindowsControlCenter.Instance.AddPopup(this);
        }

        private void HandleClosed(object sender, EventArgs e)
        {
            WindowsControlCenter.Instance.RemovePopup(this);
        }
        #endregion
    }
}
