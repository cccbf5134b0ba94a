/*
 * Holds a non-null disposable value and disposes it when the garbage collector finalizes this
 * holder.
 */
using System;

namespace Weldalio.Sdk.Controls
{
    internal class Owned<T>
        where T : IDisposable
    {
        public T Value;

        public Owned(T value)
        {
            this.Value = value ?? throw new ArgumentNullException(nameof (value));
        }

        ~Owned()
        {
            this.Value?.Dispose();
        }
    }
}
