/*
 * Contract for objects that serialize themselves to XML elements and restore themselves from them.
 */
using System.Xml.Linq;

namespace Battlefield.Engine
{
    public interface BfObject
    {
        XElement ToXElement();
        void FromXElement(XElement xe);
    }
}
