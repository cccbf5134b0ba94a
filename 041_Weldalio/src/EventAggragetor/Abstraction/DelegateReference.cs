using System;
using System.Reflection;

namespace Weldalio.EventAggragetor.Abstraction
{
    /// <summary>
    /// Holds a delegate either strongly or through a weak reference to its target, so a subscriber
    /// that asked not to be kept alive can still be collected.
    /// </summary>
    public sealed class DelegateReference
    {
        private readonly Delegate _delegate;
        private readonly WeakReference _target;
        private readonly MethodInfo _method;
        private readonly Type _delegateType;

        public DelegateReference(Delegate @delegate, bool keepReferenceAlive)
        {
            if (@delegate == null)
                throw new ArgumentNullException(nameof(@delegate));
            // A static method, or a closure nothing else holds, has no target worth tracking weakly.
            if (keepReferenceAlive || @delegate.Target == null)
            {
                _delegate = @delegate;
            }
            else
            {
                _target = new WeakReference(@delegate.Target);
                _method = @delegate.GetMethodInfo();
                _delegateType = @delegate.GetType();
            }
        }

        /// <summary>
        /// The delegate, or null once its target has been collected.
        /// </summary>
        public Delegate Target
        {
            get
            {
                if (_delegate != null)
                    return _delegate;
                var target = _target.Target;
                return target == null ? null : _method.CreateDelegate(_delegateType, target);
            }
        }

        public bool TargetEquals(Delegate @delegate)
        {
            if (_delegate != null)
                return _delegate == @delegate;
            if (@delegate == null)
                return !_target.IsAlive;
            return _target.Target == @delegate.Target && Equals(_method, @delegate.GetMethodInfo());
        }
    }
}
