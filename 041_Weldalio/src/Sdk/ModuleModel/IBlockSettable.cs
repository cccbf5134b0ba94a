/*
 * Holds a settable Block and a flag for sorting by the default header.
 */
using Weldalio.Core;
namespace Weldalio.Sdk.ModuleModel
{
    public interface IBlockSettable
    {
        Weldalio.Core.Block block { get; set; }

        bool is_sort_default_header { get; set; }
    }
}
