/*
 * Lets a component be given a collection of Fields.
 */
using System.Collections.Generic;
using Field = Weldalio.Core.Field;

namespace Weldalio.Context
{
    public interface IFieldsSettable
    {
        ICollection<Field> Fields { get; set; }
    }
}
