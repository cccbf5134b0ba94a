/*
 * Input to QueryNewsConfigAsync: a business string and the CultureInfo the news configuration is
 * requested in.
 */
using System.Globalization;

namespace Weldalio.Core.Interfaces.DataAccess.Business
{
    public interface IQueryNewsConfigParameters
    {
        string Business { get; set; }

        CultureInfo CultureInfo { get; set; }
    }
}
