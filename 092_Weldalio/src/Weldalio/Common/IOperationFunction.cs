/*
 * Takes a security and a money amount through set_function.
 */
using Weldalio.Core;

namespace Weldalio.Common
{
    public interface IOperationFunction
    {
        void set_function(Security security,double money);
    }
}
