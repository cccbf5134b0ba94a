using Weldalio.Core.DataModel;
using Weldalio.Core.DataModel.Protocols;
using Weldalio.Core.DataModel.Protocols.Request;
using Weldalio.Core.Interfaces.DataAccess.DataProviders;
using Weldalio.Core.Interfaces.Interface.DataAccess;
using Weldalio.Core.Interfaces.Interface.DataAccess.Request;
using Weldalio.Core.Interfaces.Interface.Models;
using Weldalio.Core.Protocols;
using Weldalio.Core.PublicRequest;
using Weldalio.Core.Serialization;
using Weldalio.Core.Serialization.Stream;
using Weldalio.Core.Validators;

namespace Weldalio.Api.Quotes.Protocols.Api
{
    /// <summary>
    /// Supplies the shared tool instances: a single converter for the whole object, and a JSON
    /// provider.
    /// </summary>
    class ToolsProviders : IToolsProviders
    {
        private IDataCovertProvider covertProvider = new Core.Interfaces.DataAccess.DataProviders.DataConverProvider();

        /// <summary>
        /// Each read of this property returns a new JsonProvider instance.
        /// </summary>
        public IJsonProvider JsonProvider { get => new JsonProvider(); }


        public IDataCovertProvider CovertProvider
        {
            get { return covertProvider; }
        }
    }
}
