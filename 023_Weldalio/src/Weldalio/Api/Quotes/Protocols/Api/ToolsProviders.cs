/*
 * Supplies the JSON and conversion helpers. JsonProvider returns a new JsonProvider on every get,
 * while CovertProvider always returns the single DataConverProvider created along with this
 * instance.
 */
using Weldalio.Core.DataModel;
using Weldalio.Core.Interfaces.DataAccess.DataProviders;
using Weldalio.Core.Interfaces.Interface.DataAccess;
using Weldalio.Core.Interfaces.Interface.Models;
using Weldalio.Core.Protocols;

namespace Weldalio.Api.Quotes.Protocols.Api
{
    class ToolsProviders : IToolsProviders
    {
        private IDataCovertProvider covertProvider = new Core.Interfaces.DataAccess.DataProviders.DataConverProvider();

        public IJsonProvider JsonProvider { get => new JsonProvider(); }


        public IDataCovertProvider CovertProvider
        {
            get { return covertProvider; }
        }
    }
}
