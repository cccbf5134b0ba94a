/*
 * Exception type that carries either nothing or a message with an inner exception.
 */
using System;

namespace Thrift
{
    public class TException : Exception
    {
        public TException()
        {
        }

        public TException( string message, Exception inner ) : base(message, inner)
        {
            
        }
    }
}
