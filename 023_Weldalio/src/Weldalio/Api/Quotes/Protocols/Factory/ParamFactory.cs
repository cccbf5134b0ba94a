using Api.Quotes.OrdersLevel;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Interfaces.Interface.Factory;

namespace Weldalio.Api.Quotes.Protocols.Factory
{
    /// <summary>
    /// The request-parameter factories that the quotes code builds its parameters with (time ranges,
    /// realtime and trend parameters), taken from one shared <see cref="DataParameterFactory"/>.
    /// </summary>
    public static class ParamFactory
    {
        private static readonly IDataParameterFactory Factory = new DataParameterFactory();

        public static IBuildersFactory Builders => Factory.Builders;

        public static IRealtimeParameterFactory Realtime => Factory.Realtime;

        public static ITrendParameterFactory Trend => Factory.Trend;
    }
}
