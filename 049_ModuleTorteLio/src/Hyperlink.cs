/*
 * Declares an empty class with only a parameterless constructor and no state.
 */
namespace Module.TorteLio
{
    using System.Windows.Documents;

    internal class Hyperlink
    {
        public Hyperlink()
        {
        }
    }
}
