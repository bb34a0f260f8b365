namespace Telerik.DependencyInjection.Infrastructure
{
    using System;
    using Telerik.DependencyInjection.Abstraction;
    using Telerik.DependencyInjection.Extension;

    /// <summary>
    /// A registration of an instance that was created outside the container.
    /// </summary>
    public class ExternallyCreatedServiceRegistration : ServiceRegistration
    {
        private readonly object instance;

        private bool isOwned;

        public ExternallyCreatedServiceRegistration(Type serviceType, object instance)
            : base(serviceType)
        {
            Invariant.IsNotNull(instance, "instance");

            this.instance = instance;
        }

        /// <summary>
        /// Makes disposing the registration dispose the instance too.
        /// </summary>
        public void TakeOwnership()
        {
            this.isOwned = true;
        }

        public override object GetInstance(IContainer container)
        {
            return this.instance;
        }

        /// <summary>
        /// The instance is disposed only when the container owns it.
        /// </summary>
        protected override void DisposeCore()
        {
            if (this.isOwned)
            {
                this.instance.Dispose();
            }
        }
    }
}
