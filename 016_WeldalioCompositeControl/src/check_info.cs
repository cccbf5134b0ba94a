/*
 * A plain pair of a check_type and an index.
 */
using Weldalio.UI; using Weldalio.UI.Controls;

namespace Weldalio.CompositeControl
{
    public class check_info
    {
        public check_type m_type;
        public int m_index;
    }
}
