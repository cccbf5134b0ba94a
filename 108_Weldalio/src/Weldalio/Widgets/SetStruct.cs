/*
 * Pairs a module id with an IntallType value for passing together.
 */
namespace Weldalio.Widgets
{
    public class SetStruct
    {
        public IntallType intallType { get; set; }
        public string IndexID { get; set; }
    }
}
