/*
 * Gives an implementer a Field value that can be read and replaced.
 */
using Weldalio.Core;

namespace Weldalio.Sdk
{
    /// <summary>
    /// field
    /// </summary>
    public interface IFieldSettable
    {
        Field field { get; set; }
    }
}
