using System.Collections.Generic;
using Weldalio.Core;

namespace Weldalio.Core.Interfaces.Reponse
{
    /// <summary>
    /// Reads the values of one security out of a reply.
    /// </summary>
    public interface IQuerySecurityData
    {
        double GetDoubleValue(Security security, Field field);

        Dictionary<T, double> GetDoubleValues<T>(Security security, IReadOnlyCollection<T> fields) where T : Field;

        string GetStringValue(Security security, Field field);

        bool IsExists(Security security);
    }
}
