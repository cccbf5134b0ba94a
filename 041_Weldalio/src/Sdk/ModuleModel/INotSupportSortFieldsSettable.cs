using System.Collections.Generic;
using Weldalio.Core;

namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// A grid whose page turns off its periodic re-sort and names the fields it may not sort by.
    /// </summary>
    public interface INotSupportSortFieldsSettable
    {
        bool IsEnableSortTimer { get; set; }

        List<Field> NotSupportSortFields { get; set; }
    }
}
