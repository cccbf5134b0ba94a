/*
 * Event data that carries a date range, a link type and a period, all set through properties after
 * parameterless construction.
 */
using Weldalio.Core;
using System;

namespace Weldalio.DataVisualization.Interface
{
    public class DateLinkEventArgs : EventArgs 
    {
        public DateLinkEventArgs()
        {
        }
        public DateTime BeginDate { get; set; }
        public DateTime EndDate { get; set; }
        public DateLinkType DateLinkType { get; set; }
        public Period Period { get; set; }
    }
}
