/*
 * Turns an arbitrary object value into a double through ObjectConvertToDouble.
 */
namespace Weldalio.Core.Interfaces.DataAccess.DataProviders
{
    public interface IDataCovertProvider
    {
        double ObjectConvertToDouble(object value);
    }
}
