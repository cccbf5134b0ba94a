/*
 * Supplies the tool providers: each JsonProvider read builds a fresh JsonDeserializer, while
 * CovertProvider always returns the one ObjectToDoubleConverter created with this object.
 */
using App.Parsing;
using Weldalio.Core.Interfaces.DataAccess.DataProviders;
using Weldalio.Core.Interfaces.Interface.DataAccess;
using Weldalio.Core.Interfaces.Interface.Dispatcher;

namespace Snapshots
{
    internal class ToolsProviders : IToolsProviders
    {
        public IJsonProvider JsonProvider => new JsonDeserializer();


        private readonly IDataCovertProvider _covertProvider = new ObjectToDoubleConverter();
        public IDataCovertProvider CovertProvider => _covertProvider;

    }
}
