/*
 * Abstract base for managers of a group of business lines on a chart. It holds the line controller
 * that canvas adds and removals are forwarded to, along with shared UI state: a context menu, the
 * line that menu acts on, the drawing cursor and a security value. Subclasses must supply
 * requesting line info, clearing, drawing from a line info object, listing their lines and whether
 * moving is allowed. The event, subscription, drawing-complete and push hooks do nothing unless
 * overridden.
 */
using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Sdk;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;
using Weldalio.DrawLineLib;

namespace Weldalio.DataVisualization.Component
{
    public abstract class BusLineBaseManager
    {
        /// <summary>
        /// Set only by the constructor and exposed read-only through Controler.
        /// </summary>
        protected IBussinessLineControler _controler;


        public bool IsRegisteredEvent = false;

        public ContextMenu contextMenu;

        protected BusBaseLine MenuLine;

        public IBussinessLineControler Controler { get => _controler; }

        public virtual Core.Security security
        {
            get => _security;
            set => _security = value;
        }

        /// <summary>
        /// Stays BadSecurity until a caller assigns the security property.
        /// </summary>
        protected Core.Security _security = Core.Security.BadSecurity;
        
        public Cursor DrawCursor { get; set; }= HelperFunctions.DefaultCursor;

        public BusLineBaseManager(IBussinessLineControler lineControler)
        {
            _controler = lineControler;
        }
        
        /// <summary>
        /// Records the line the context menu targets; subclasses read it through MenuLine.
        /// </summary>
        public void SetMenuLine(BusBaseLine menuLine)
        {
            MenuLine = menuLine;
            
        }
        
        public void AddLineToCanvas(BusBaseLine line)
        {
            _controler.AddLine(line);
        }

        public void RemoveLineFromCanvas(BusBaseLine line)
        {
            _controler.RemoveLine(line);
        }
        
        public abstract void RequestLineInfo();

        public virtual void DrawingLineComplete(){}

        public virtual void UnSubscribe()
        {
            
        }
        public virtual void RegisterEvent()
        {
            
        }

        public virtual void UnRegisterEvent()
        {
            
        }

        public virtual void PushData()
        {
            
        }

        public abstract bool IsAllowMove
        {
            get;
        }

        public abstract void ClearLines();

        public abstract bool DrawNewLine(object lineInfo);

        public abstract List<BusBaseLine> GetBusLines();
        
    }

}
