/*
 * Groups the JSON provider and the data-convert provider that IDataAccessor exposes through its
 * ToolsProviders property.
 */
#pragma warning disable 1591

namespace Weldalio.Core.Interfaces.Interface.DataAccess
{
    public interface IToolsProviders
    {
        Weldalio.Core.Interfaces.DataAccess.DataProviders.IJsonProvider JsonProvider { get; }

        Weldalio.Core.Interfaces.DataAccess.DataProviders.IDataCovertProvider CovertProvider { get; }
    }
}
