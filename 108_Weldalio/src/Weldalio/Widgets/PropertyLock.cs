/*
 * Wraps one reference under a ReaderWriterLockSlim: reads of Value and the IsBad null check share
 * the read lock while writes take the write lock, so many readers proceed together and a writer
 * excludes them all.
 */
using System.Threading;

namespace Weldalio.Widgets
{
    public class PropertyLock<T> where T:class
    {
        ReaderWriterLockSlim locker = new ReaderWriterLockSlim();
        private T _value;

        public T Value
        {
            get
            {
                locker.EnterReadLock();
                try
                {
                    return _value;
                }
                finally
                {
                    locker.ExitReadLock();
                }
            }
            set
            {
                locker.EnterWriteLock();
                _value = value;
                locker.ExitWriteLock();
            }
        }

        public bool IsBad
        {
            get
            {
                locker.EnterReadLock();
                try
                {
                    return _value == null;
                }
                finally
                {
                    locker.ExitReadLock();
                }
            }
        }

        public void ToNull()
        {
            // Goes through the Value setter so clearing also takes the write lock.
            Value = default(T);
        }

        public PropertyLock()
        {

        }

        public PropertyLock(T value)
        {
            // Sets the field directly, bypassing the lock.
            _value=value;
        }
    }
}
