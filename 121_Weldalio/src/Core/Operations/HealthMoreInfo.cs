using Weldalio.Core.DataModel;
using Weldalio.Api.Quotes.Protocols.Events;
using Weldalio.Core.Operations;
using System.Collections.Concurrent;
using System.Net.NetworkInformation;
using Weldalio.Api.Quotes.Protocols;
using System.Net.Http;
using Weldalio.Api.Quotes.Protocols.Api;

namespace Weldalio.Core.Operations
{
    /// <summary>
    /// Display and user details sent with health data. Every field defaults to an empty string,
    /// never null, when the default constructor is used.
    /// </summary>
    public class HealthMoreInfo
    {
        public string Dpi = "";
        public string Resolution = "";
        public string WindowsVersionName = "";
        public string BRATENORString = "";
        public string IsTestUser="";
        public HealthMoreInfo() { }

        /// <summary>
        /// The arguments are stored in the order dpi, resolution, Windows name, BRATENOR and test user.
        /// Fields given null stay null.
        /// </summary>
        public HealthMoreInfo(string sDpi, string sResolution, string WindowsName, string BRATENOR,string test_user)
        {
            Dpi = sDpi;
            Resolution = sResolution;
            WindowsVersionName = WindowsName;
            BRATENORString = BRATENOR;
            IsTestUser = test_user;
        }
    }
}
