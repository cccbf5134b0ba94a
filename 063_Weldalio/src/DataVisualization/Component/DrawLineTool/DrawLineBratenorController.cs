/*
 * Forwards the draw-line tool's tracking calls to BratenorControl. Click actions and show events
 * are sent to a page, while status events go through the global-page variant. In every call the
 * page argument passed in is replaced by one fixed id.
 */
using System.Windows.Input;
using Weldalio.DataVisualization.Interface;
using Weldalio.Bratenor;
using Weldalio.Sdk;
using Weldalio.UI.Controls;
using Weldalio.Context.Misc;
using BratenorKeyInput = Weldalio.Bratenor.BratenorKeyInput;
using BratenorMouseInput = Weldalio.Bratenor.BratenorMouseInput;
using BratenorBurying = Weldalio.Bratenor.BratenorBurying;

namespace Weldalio.DataVisualization.Component.DrawLineTool
{
    /// <summary>
    /// Sends the drawing tool's tracking events to BratenorControl, always tagged with the draw-line
    /// page id whatever page is passed in.
    /// </summary>
    internal class DrawLineBratenorController : IBratenorController
    {
        private const int DrawLinePageId = 25032;

        /// <summary>
        /// The key and mouse arguments are ignored, so every action is recorded as a
        /// left-button-down with no key.
        /// </summary>
        public void SendActionHandler(IBratenorController.ActionPage actionPage, KeyEventArgs keyEventArgs, IBratenorController.MouseType mouseType, params string[] action)
        {
            BratenorControl.SendActionInPage(DrawLinePageId, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, action);
        }

        public void SendShowHandler(IBratenorController.ActionPage actionPage, string[] action)
        {
            BratenorControl.SendActionInPage(DrawLinePageId, BratenorBurying.show, action);
        }

        public void SendStatusHandler(IBratenorController.ActionPage actionPage, params string[] action)
        {
            // Status events are sent with the global page name and a null argument ahead of the
            // action strings.
            BratenorControl.SendActionAnywhere(DrawLinePageId,
                PageNames.GlobalPage,
                BratenorKeyInput.NoneKey,
                BratenorMouseInput.NoneMouse,
                BratenorBurying.status, null, action);
        }
    }
}
