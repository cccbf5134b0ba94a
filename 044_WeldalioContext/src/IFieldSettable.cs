/*
 * Lets a component be given a single Field to work on.
 */
using Field = Weldalio.Core.Field;
namespace Weldalio.Context
{
    public interface IFieldSettable
    {
        Field Field { get; set; }
    }
}
