/*
 * Maps each kind of table cell data to the object that handles mouse events on that kind of cell,
 * for the table's mouse-event service.
 */
using Weldalio.Table;
using Weldalio.Widgets.WeldalioTableAdapter;
using Weldalio.Widgets.WeldalioTableNuget.WeldalioTableAdapter.MouseEvent;
using System;
using System.Collections.Generic;

namespace Weldalio.Widgets
{
    internal class MouseEventWrapper : IMouseEventInterface
    {
        /// <summary>
        /// The key is the runtime Type of a cell's data. Each handler is built once with this
        /// wrapper, so one SearchHeaderHandler instance, and its popup state, serves all
        /// SearchHeaderData cells routed through this wrapper.
        /// </summary>
        public Dictionary<Type, IMouseEventHandler> DefaultMouseEventHandler
        {
            get;
            set;
        } = new Dictionary<Type, IMouseEventHandler>
        {
            { typeof(FullCodeCellData), new FullCodeMouseHander() },
            { typeof(JLRCellData), new JLRMouseHander() },
            { typeof(WencaiCellData), new IwencaiMouseHander() },
            { typeof(SecurityNameCellData), new SecurityNameHandler() },
            { typeof(SearchHeaderData), new Weldalio.Widgets.SearchHeaderHandler() },
        };
    }
}
