// Stand-in for System.Windows.Interactivity (Blend SDK): behaviours attached to one object
// directly, and detached again.
using System;
using System.Windows;

namespace System.Windows.Interactivity
{
    public abstract class Behavior : DependencyObject
    {
        private readonly Type associatedType;

        internal Behavior(Type associatedType) => this.associatedType = associatedType;

        protected DependencyObject AssociatedObject { get; private set; }

        public void Attach(DependencyObject dependencyObject)
        {
            if (dependencyObject == AssociatedObject)
            {
                return;
            }
            if (AssociatedObject != null)
            {
                throw new InvalidOperationException("The behaviour is already attached to another object.");
            }
            if (dependencyObject != null && !associatedType.IsInstanceOfType(dependencyObject))
            {
                throw new InvalidOperationException("The behaviour can only be attached to a " + associatedType.Name + ".");
            }
            AssociatedObject = dependencyObject;
            OnAttached();
        }

        public void Detach()
        {
            if (AssociatedObject != null)
            {
                OnDetaching();
                AssociatedObject = null;
            }
        }

        protected virtual void OnAttached() { }

        protected virtual void OnDetaching() { }
    }

    public abstract class Behavior<T> : Behavior where T : DependencyObject
    {
        protected Behavior() : base(typeof(T)) { }

        protected new T AssociatedObject => (T)base.AssociatedObject;
    }
}
