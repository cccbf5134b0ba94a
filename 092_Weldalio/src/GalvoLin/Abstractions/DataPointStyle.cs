/*
 * An abstract base with no members, which only derived classes can construct.
 */
using System.Windows;

namespace GalvoLin.Abstractions
{
    public abstract class DataPointStyle
    {
        protected DataPointStyle()
        {
        }
    }
}
