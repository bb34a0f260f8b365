/*
 * Base for registrations whose instances the container builds: the registration holds an IScope
 * that decides instance lifetime, plus create and activate callbacks that subclasses copy onto
 * that scope through UpdateScope. Replacing the scope disposes the old one, and disposing the
 * registration disposes the current scope.
 */
namespace Telerik.DependencyInjection.Abstraction
{
    using System;

    public abstract class ContainerCreatedServiceRegistration : ServiceRegistration, ISupportsScope
    {
        private IScope scope;

        protected ContainerCreatedServiceRegistration(System.Type serviceType)
            : base(serviceType)
        {
        }

        public IScope Scope
        {
            get { return this.scope; }
            set
            {
                Invariant.IsNotNull(value, "value");

                // Assigning the scope already held returns early; without this check the setter
                // would dispose the very scope it keeps.
                if (this.scope == value)
                {
                    return;
                }

                if (this.scope != null)
                {
                    this.scope.Dispose();
                }

                this.scope = value;
            }
        }

        public Action<IContainer, object> CreateCallback { get; set; }

        public Action<IContainer, object> ActivateCallback { get; set; }

        protected override void DisposeCore()
        {
            if (this.Scope != null)
            {
                this.Scope.Dispose();
            }
        }

        /// <summary>
        /// Copies the callbacks each time it runs, so callbacks changed after the scope was
        /// assigned reach it the next time a subclass calls this, as
        /// DelegateBasedServiceRegistration does on each GetInstance; with no scope it does
        /// nothing.
        /// </summary>
        protected virtual void UpdateScope()
        {
            if (this.scope == null)
            {
                return;
            }

            scope.CreateCallback = this.CreateCallback;
            scope.ActivateCallback = this.ActivateCallback;
        }
    }
}
