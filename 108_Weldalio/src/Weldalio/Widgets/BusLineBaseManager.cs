/*
 * Base for managers of the bus lines drawn on a chart overlay. Subclasses supply ClearLines and
 * LoadLines. The base keeps the overlay given at construction, a security, a drawing cursor, a
 * context menu and the line that menu acts on. Adding or removing a line updates both the line
 * itself and the overlay's BusLineList.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;

namespace Weldalio.Widgets
{
    public abstract class BusLineBaseManager
    {
        /// <summary>
        /// Defaults to true; subclasses may override to return false.
        /// </summary>
        public virtual bool IsAllowMove { get; } = true;
        public abstract void ClearLines();
        public abstract bool LoadLines(object lineInfos, bool IsDrawStatus);
        /// <summary>
        /// Holds BadSecurity until the security setter assigns another value.
        /// </summary>
        protected Weldalio.Core.Security _security = Weldalio.Core.Security.BadSecurity;
        protected ChartQuamevikPosMask quamevikPosMask;
        public ChartQuamevikPosMask QuamevikPosMask { get { return quamevikPosMask; } }
        public virtual Weldalio.Core.Security security
        {
            get { return _security; }
            set { _security = value; }
        }

        /// <summary>
        /// Starts as HelperFunctions.DefaultCursor until DrawCursor is set.
        /// </summary>
        private Cursor drawCursor = HelperFunctions.DefaultCursor;
        public Cursor DrawCursor
        {
            get
            {
                return drawCursor;
            }
            set
            {
                drawCursor = value;
            }
        }

        public ContextMenu contextMenu;
        /// <summary>
        /// Assigned only through SetMenuLine.
        /// </summary>
        protected BusBaseLine MenuLine;
        public BusLineBaseManager(ChartQuamevikPosMask chartQuamevikPosMask)
        {
            quamevikPosMask = chartQuamevikPosMask;
        }

        public void SetMenuLine(BusBaseLine menuLine)
        {
            MenuLine = menuLine;
        }

        /// <summary>
        /// Uses the quamevikPosMask argument rather than the field, so a line can be added to any
        /// overlay. The line attaches itself first, then joins that overlay's BusLineList.
        /// </summary>
        public void AddToMask(BusBaseLine line, ChartQuamevikPosMask quamevikPosMask)
        {
            line.AddToMask(quamevikPosMask);
            quamevikPosMask.BusLineList.Add(line);
        }

        /// <summary>
        /// The line detaches itself from the given overlay first, then leaves that overlay's
        /// BusLineList.
        /// </summary>
        public void RemoveFromMask(BusBaseLine line, ChartQuamevikPosMask quamevikPosMask)
        {
            line.RemoveFromMask(quamevikPosMask);
            quamevikPosMask.BusLineList.Remove(line);
        }

        /// <summary>
        /// Contains no await, so the default completes at once with false.
        /// </summary>
        public virtual async System.Threading.Tasks.Task<bool> DrawingLineComplete()
        {
            return false;
        }

        /// <summary>
        /// Does nothing by default; subclasses override it.
        /// </summary>
        public virtual void UnSubscribe()
        {

        }
    }
}
