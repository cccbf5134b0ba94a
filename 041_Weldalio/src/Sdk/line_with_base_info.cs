/*
 * Holds two lists of doubles, ListData and ListOtherData, both created empty.
 */
using System.Collections.Generic;

namespace Weldalio.Sdk
{
    public class line_with_base_info
    {
        public List<double> ListData = new List<double>();
        public List<double> ListOtherData = new List<double>();
    }
}
