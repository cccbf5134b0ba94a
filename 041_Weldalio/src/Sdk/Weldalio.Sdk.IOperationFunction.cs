/*
 * Single-method contract that passes a security and a money amount to set_function.
 */
using Weldalio.Core;

namespace Weldalio.Sdk
{
    public interface IOperationFunction
    {
        void set_function(Security security, double money);
    }
}
