/*
 * Pairs a security with its row sequence number so that a list of them can be sorted into row
 * order.
 */
using Weldalio.Core;

namespace Weldalio.Widgets.NewSecurityGrid
{
    public class ComparableSecurity : System.IComparable<ComparableSecurity>
    {
        public Security Security { get; set; }
        public int LineSequenceNumber { get; set; }

        public ComparableSecurity(Security security, int lineSequenceNumber)
        {
            Security = security;
            LineSequenceNumber = lineSequenceNumber;
        }

        /// <summary>
        /// Sorts ascending by LineSequenceNumber; a null other throws NullReferenceException.
        /// </summary>
        public int CompareTo(ComparableSecurity other)
        {
            return (LineSequenceNumber).CompareTo(other.LineSequenceNumber);
        }
    }
}
