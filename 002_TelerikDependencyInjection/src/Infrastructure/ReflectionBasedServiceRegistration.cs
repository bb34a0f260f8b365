namespace Telerik.DependencyInjection.Infrastructure
{
    using System;
    using System.Collections.Generic;
    using Telerik.DependencyInjection.Abstraction;

    /// <summary>
    /// Provides the infromation how to create an instance by using the reflection API.
    /// </summary>
    public class ReflectionBasedServiceRegistration : ContainerCreatedServiceRegistration
    {
        private readonly IDictionary<string, object> constructorArguments;

        public ReflectionBasedServiceRegistration(System.Type serviceType, System.Type implementationType)
            : base(serviceType)
        {
            Invariant.IsNotNull(implementationType, "implementationType");

            this.ImplementationType = implementationType;
            this.constructorArguments = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Gets the type of the what to be instantiated.
        /// </summary>
        public Type ImplementationType { get; private set; }

        /// <summary>
        /// Gets the arguments to be passed to the constructor.
        /// </summary>
        public virtual IDictionary<string, object> ConstructorArguments
        {
            get { return this.constructorArguments; }
        }

        /// <summary>
        /// This registration only describes the type to build; resolving through it always throws,
        /// so it must be swapped for a factory-based registration before use.
        /// </summary>
        public override object GetInstance(IContainer container)
        {
            throw new NotSupportedException(Messages.ReflectionItemIsPlaceholderTheContainerIsSupposeToReplaceItWithAFactoryItem);
        }

        /// <summary>
        /// Empty on purpose: no scope is disposed here, unlike the base class.
        /// </summary>
        protected override void DisposeCore()
        {
        }
    }
}
