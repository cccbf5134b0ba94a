using System.Collections.Generic;
using System.Threading.Tasks;
using Weldalio.Core;

namespace Weldalio.Sdk.FuturePro
{
    /// <summary>
    /// The futures that trade at night, as the watch assistants' filters ask for them: the night
    /// blocks' securities that <see cref="NightMainContractClass"/> requests.
    /// </summary>
    public class FuturesNightClass
    {
        private static readonly FuturesNightClass _instance = new FuturesNightClass();

        public static FuturesNightClass Getinstance()
        {
            return _instance;
        }

        public Task<List<Security>> GetFuturesNightInfo()
        {
            return NightMainContractClass.RequestNightSecutiry();
        }
    }
}
