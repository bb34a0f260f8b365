namespace Telerik.DependencyInjection
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;

    using Abstraction;
    using Extension;
    using Infrastructure;
    using Syntax;
    using DynamicProxy.Abstraction;

    /// <summary>
    /// The standard container implementation.
    /// </summary>
    public class Container : Disposable, IContainer
    {
        /// <summary>
        /// Specifies the property invoker used to invoke members decorated with the <see cref="InjectAttribute"/> class.
        /// </summary>
        internal const string PropertyInvokerManagerName = "propertyInvokerManager";

        /// <summary>
        /// Specifies the method invoker used to invoke members decorated with the <see cref="InjectAttribute"/> class.
        /// </summary>
        internal const string MethodInvokerManagerName = "methodInvokerManager";

        /// <summary>
        /// The container setting.
        /// </summary>
        private readonly ContainerSetting setting;

        /// <summary>
        /// List of all registered globally intereptors
        /// </summary>
        private readonly ICollection<IInterceptor> interceptors;

        /// <summary>
        /// Known scopes cache
        /// </summary>
        private static readonly IDictionary<RuntimeTypeHandle, Func<IScope>> knownScoperFactories = BuildKnownScopeFactories();

        /// <summary>
        /// Instance of the current container parent.
        /// </summary>
        private readonly Container parent;

        /// <summary>
        /// List of all sub containers.
        /// </summary>
        private readonly Stack<Container> children;

        /// <summary>
        /// Initializes a new instance of the <see cref="Container"/> class.
        /// </summary>
        public Container() : this(null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Container"/> class.
        /// </summary>
        /// <param name="parent">Container's parent.</param>
        protected Container(Container parent) : this(parent, new ServiceCatalog(), InvokerManagerFactory.Create())
        {
        }

        /// <summary>
        /// Creates an instance for the inherited implemenations from the current class.
        /// </summary>
        /// <param name="parent">Container's parent.</param>
        /// <param name="catalog">Instance of <see cref="IServiceCatalog"/> which the container will use to store it's dependencies.</param>
        /// <param name="factory">Instance of <see cref="IInvokerManagerFactory"/> which the container uses to create it's invokers.</param>
        protected Container(Container parent, IServiceCatalog catalog, IInvokerManagerFactory factory)
        {
            // Null checks come before any member is set, so a bad argument leaves no partly built
            // container and nothing is registered.
            Invariant.IsNotNull(catalog, "catalog");
            Invariant.IsNotNull(factory, "factory");

            this.Catalog = catalog;
            // Each container builds its own invoker managers from the factory, so a child caches
            // invokers apart from its parent even when it resolves through the parent.
            this.ConstructorInvokerManager = factory.CreateConstructorInvokerManager();
            this.PropertyInvokerManager = factory.CreatePropertyInvokerManager();
            this.MethodInvokerManager = factory.CreateMethodInvokerManager();

            // The setting object is private and mutable; the Setting builder made below writes
            // into this same instance, so later configuration changes the scope applied by
            // RegisterCore.
            this.setting = new ContainerSetting();
            this.interceptors = new List<IInterceptor>();
            this.children = new Stack<Container>();

            // A root container has no parent and keeps the default scope type; a child copies the
            // parent's scope type once, here, so later changes to the parent's setting do not
            // reach an existing child.
            if (parent != null) 
            {
                this.parent = parent;
                this.setting.ScopeType = parent.setting.ScopeType;
            }

            // RegisterInternalTypes runs last because RegisterCore reads this.setting.ScopeType
            // and the invoker managers and catalog must already be assigned before they are
            // registered as services.
            this.Setting = new ContainerSettingBuilder(this.setting);
            this.RegisterInternalTypes();
        }

        /// <summary>
        /// Gets the container setting for configuration.
        /// </summary>
        public ContainerSettingBuilder Setting { get; private set; }

        /// <summary>
        /// Gets a collection of all globabaly registered interceptors.
        /// </summary>
        public virtual ICollection<IInterceptor> Interceptors { get { return this.interceptors; } }

        /// <summary>
        /// Gets the current container children containers.
        /// </summary>
        protected IEnumerable<Container> Children { get { return this.children; } }

        /// <summary>
        /// Gets an instance of the container parent if exists, otherwise returns null.
        /// </summary>
        protected Container Parent { get { return this.parent; } }
        
        /// <summary>
        /// Gets an instance of <see cref="IServiceCatalog"/> which the container use to store it's dependencies.
        /// </summary>
        protected IServiceCatalog Catalog { get; private set; }

        /// <summary>
        /// Gets an instance of <see cref="IConstructorInvokerManager"/> which the container uses to cerate it's dependencies.
        /// </summary>
        protected IConstructorInvokerManager ConstructorInvokerManager { get; private set; }

        /// <summary>
        /// Gets an instance of <see cref="IMemberInvokerManager"/> which the container uses for properties invocation.
        /// </summary>
        protected IMemberInvokerManager PropertyInvokerManager { get; private set; }

        /// <summary>
        /// Gets an instance of <see cref="IMemberInvokerManager"/> which the container uses for methods invocation.
        /// </summary>
        protected IMemberInvokerManager MethodInvokerManager { get; private set; }

        #region IContainer Members

        /// <summary>
        /// Load all modules located within the calling assembly using a <see cref="IModuleScanner"/>.
        /// </summary>
        /// <param name="scannerCallback">The <see cref="IModuleScanner"/> implementation which is used to load all modules.</param>
        public void LoadAll(Action<ModuleScannerBuilder> scannerCallback)
        {
            Invariant.IsNotNull(scannerCallback, "scannerCallback");

            this.LoadAll<DefaultModuleScanner>(scannerCallback);
        }

        /// <summary>
        /// Load all modules located within the calling assembly using a <typeparamref name="TScanner"/> scanner.
        /// </summary>
        /// <typeparam name="TScanner">The <see cref="IModuleScanner"/> implementation which is used to load all modules.</typeparam>
        /// <param name="scannerCallback">The <see cref="IModuleScanner"/> implementation which is used to load all modules.</param>
        public void LoadAll<TScanner>(Action<ModuleScannerBuilder> scannerCallback) where TScanner : IModuleScanner
        {
            Invariant.IsNotNull(scannerCallback, "scannerCallback");

            this.InternalLoadAll<TScanner>(scannerCallback);
        }

        /// <summary>
        /// Load the specified modules.
        /// </summary>
        /// <param name="modules">The array of modules to load.</param>
        public void Load(params IModule[] modules)
        {
            Invariant.IsNotNull(modules, "modules");

            // An empty array is allowed and does nothing; only a null array throws.
            if (!modules.IsEmpty())
            {
                modules.Each(module => module.Load(this));
            }
        }

        /// <summary>
        /// Register all types located within the calling assembly using the default <see cref="ITypeScanner"/>.
        /// </summary>
        /// <param name="scannerCallback">The <see cref="ITypeScanner"/> implementation which is used to load all modules.</param>
        public void RegisterAll(Action<TypeScannerBuilder> scannerCallback)
        {
            Invariant.IsNotNull(scannerCallback, "scannerCallback");

            this.RegisterAll<DefaultTypeScanner>(scannerCallback);
        }

        /// <summary>
        /// Register all types located within the calling assembly using a <typeparamref name="TScanner" /> scanner.
        /// </summary>
        /// <typeparam name="TScanner">The <see cref="ITypeScanner"/> implementation which is used to load all modules.</typeparam>
        /// <param name="scannerCallback">The <see cref="ITypeScanner"/> implementation which is used to load all modules.</param>
        public void RegisterAll<TScanner>(Action<TypeScannerBuilder> scannerCallback) where TScanner : ITypeScanner
        {
            Invariant.IsNotNull(scannerCallback, "scannerCallback");

            this.InternalRegisterAll<TScanner>(scannerCallback);
        }

        /// <summary>
        /// Register the specified <typeparamref name="TService"/> type using a delegate that acts as a factory.
        /// </summary>
        /// <typeparam name="TService">The service type that is registered with the container.</typeparam>
        /// <param name="factory">The delegate that returns the implementation of the registered type.</param>
        /// <returns>A fluent API for specifying additional details about the service registration.</returns>
        public DelegateBasedServiceRegistrationBuilder<TService> Register<TService>(Func<IServiceResolver, TService> factory)
        {
            Invariant.IsNotNull(factory, "factory");

            // The typed factory is wrapped as an object-returning delegate so one registration
            // type can store factories of any service type.
            Func<IServiceResolver, object> internalFactory = c => factory(c);
            var serviceRegistration = this.InternalRegister<TService>(internalFactory);

            return new DelegateBasedServiceRegistrationBuilder<TService>(serviceRegistration);
        }

        /// <summary>
        /// Register the specified <typeparamref name="TService"/> to the container.
        /// </summary>
        /// <typeparam name="TService">The service type that is registered with the container.</typeparam>
        /// <typeparam name="TImplementation">The <typeparamref name="TImplementation"/> type that implements the registered <typeparamref name="TService"/>.</typeparam>
        /// <returns>A fluent API for specifying additional details about the service registration.</returns>
        public ReflectionServiceRegistrationBuilder Register<TService, TImplementation>()
            where TImplementation : TService
        {
            var serviceRegistration = this.InternalRegister(typeof(TService), typeof(TImplementation));

            return new ReflectionServiceRegistrationBuilder(serviceRegistration);
        }

        /// <summary>
        /// Register the specified <paramref name="serviceType"/> to the container.
        /// </summary>
        /// <param name="serviceType">The service type that is registered with the container.</param>
        /// <param name="implementationType">The implementation type that implements the registered <paramref name="serviceType"/>.</param>
        /// <returns>A fluent API for specifying additional details about the service registration.</returns>
        public ReflectionServiceRegistrationBuilder Register(Type serviceType, Type implementationType)
        {
            Invariant.IsNotInvalidMapping(serviceType, implementationType, "serviceType", "implementationType");

            var serviceRegistration = this.InternalRegister(serviceType, implementationType);

            return new ReflectionServiceRegistrationBuilder(serviceRegistration);
        }

        /// <summary>
        /// Register the specified <typeparamref name="TImplementation"/> with the container.
        /// </summary>
        /// <typeparam name="TImplementation">The <typeparamref name="TImplementation"/> to register.</typeparam>
        /// <returns>A fluent API for specifying additional details about the service registration.</returns>
        public ReflectionServiceRegistrationBuilder Register<TImplementation>()
        {
            return this.Register(typeof(TImplementation));
        }

        /// <summary>
        /// Register the specified <paramref name="implementationType"/> with the container.
        /// </summary>
        /// <param name="implementationType">The <paramref name="implementationType"/> to register.</param>
        /// <returns>A fluent API for specifying additional details about the service registration.</returns>
        public ReflectionServiceRegistrationBuilder Register(Type implementationType)
        {
            Invariant.IsNotInvalidImplementation(implementationType, "implementationType");

            var serviceRegistration = this.InternalRegister(implementationType, implementationType);

            return new ReflectionServiceRegistrationBuilder(serviceRegistration);
        }

        /// <summary>
        /// Register the specified service register the specified <paramref name="instance"/> of <typeparamref name="TService"/>.
        /// </summary>
        /// <typeparam name="TService">The service type which is being registered.</typeparam>
        /// <param name="instance">The instance which is being registered.</param>
        /// <returns>A fluent API for specifying additional details about the service registration.</returns>
        public ExternallyCreatedServiceRegistrationBuilder Register<TService>(TService instance)
        {
            // A null instance is rejected, so an externally created registration always holds an
            // object.
            Invariant.IsNotNull(instance, "instance");

            var serviceRegistration = this.InternalRegister(typeof(TService), instance);
            return new ExternallyCreatedServiceRegistrationBuilder(serviceRegistration);
        }

        /// <summary>
        /// Register the specified service register the specified <paramref name="instance"/> of <paramref name="serviceType"/>.
        /// </summary>
        /// <param name="serviceType">The service type which is being registered.</param>
        /// <param name="instance">The instance which is being registered.</param>
        /// <returns>A fluent API for specifying additional details about the service registration.</returns>
        public ExternallyCreatedServiceRegistrationBuilder Register(Type serviceType, object instance)
        {
            Invariant.IsNotNull(instance, "instance");
            // The mapping is checked against the runtime type of the instance, not the static type
            // of the argument, so a base-typed variable holding a matching subtype passes.
            Invariant.IsNotInvalidMapping(serviceType, instance.GetType(), "serviceType", "instance");

            var serviceRegistration = this.InternalRegister(serviceType, instance);
            return new ExternallyCreatedServiceRegistrationBuilder(serviceRegistration);
        }

        /// <summary>
        /// Returns a service object of the specified <paramref name="serviceType" /> type and the specified structural <paramref name="name"/>.
        /// </summary>
        /// <param name="serviceType">An object that specifies the type of service object to get.</param>
        /// <param name="name">The name of the service.</param>
        /// <returns>
        /// A service object of type <paramref name="serviceType" />.-or- null if there is no service object of type <paramref name="serviceType" />.
        /// </returns>
        /// <exception cref="ArgumentNullException">The <paramref name="serviceType" /> argument is null.</exception>
        /// <exception cref="ArgumentNullException">The <paramref name="name" /> argument is null.</exception>
        /// <exception cref="ResolveException">Failed to resolve.</exception>
        public object Resolve(Type serviceType, string name)
        {
            Invariant.IsNotNull(serviceType, "serviceType");
            // Named lookups reject a blank name; the unnamed overloads pass null down instead, and
            // the catalog treats that as the unnamed registration.
            Invariant.IsNotBlank(name, "name");

            return this.InternalResolve(serviceType, name);
        }

        /// <summary>
        /// Returns a service object of the specified <paramref name="serviceType" /> type.
        /// </summary>
        /// <param name="serviceType">An object that specifies the type of service object to get.</param>
        /// <returns>
        /// A service object of type <paramref name="serviceType" />.-or- null if there is no service object of type <paramref name="serviceType" />.
        /// </returns>
        /// <exception cref="ArgumentNullException">The <paramref name="serviceType" /> argument is null.</exception>
        /// <exception cref="ResolveException">Failed to resolve.</exception>
        public object Resolve(Type serviceType)
        {
            Invariant.IsNotNull(serviceType, "serviceType");

            return this.InternalResolve(serviceType, null);
        }

        /// <summary>
        /// Returns a service object of the specified <typeparamref name="TService" /> type and the specified structural <paramref name="name"/>.
        /// </summary>
        /// <typeparam name="TService">An object that specifies the type of service object to get.</typeparam>
        /// <param name="name">The name of the service.</param>
        /// <returns>
        /// A service object of type <typeparamref name="TService" />.-or- null if there is no service object of type <typeparamref name="TService" />.
        /// </returns>
        /// <exception cref="ArgumentNullException">The <paramref name="name" /> argument is null.</exception>
        /// <exception cref="ResolveException">Failed to resolve.</exception>
        public TService Resolve<TService>(string name)
        {
            Invariant.IsNotBlank(name, "name");

            // The cast runs after InternalResolve; that method throws ResolveException rather than
            // returning null when nothing is found, so the cast does not see a missing service.
            return (TService)this.InternalResolve(typeof(TService), name);
        }

        /// <summary>
        /// Returns a service object of the specified <typeparamref name="TService" /> type.
        /// </summary>
        /// <typeparam name="TService">An object that specifies the type of service object to get.</typeparam>
        /// <returns>
        /// A service object of type <typeparamref name="TService" />.-or- null if there is no service object of type <typeparamref name="TService" />.
        /// </returns>
        /// <exception cref="ResolveException">Failed to resolve.</exception>
        public TService Resolve<TService>()
        {
            return (TService)this.InternalResolve(typeof(TService), null);
        }

        /// <summary>
        /// Resolves all instances of a specific service type.
        /// </summary>
        /// <param name="serviceType">An object that specifies the type of service object to get.</param>
        /// <returns>A list of instances of a specific service type.</returns>
        /// <exception cref="ArgumentNullException">Thrown whenever the serviceType argument is null.</exception>
        public IEnumerable<object> ResolveAll(Type serviceType)
        {
            Invariant.IsNotNull(serviceType, "serviceType");

            // The matches are copied into a list first, because resolving a reflection-based
            // registration can remove it from the catalog and that would disturb an enumeration
            // still running over it.
            var records = new List<ServiceRegistration>();
            this.Catalog.FindAll(serviceType).Each(records.Add);

            // Each service is resolved once, here, so enumerating the result again neither
            // creates nor registers anything; only this container's catalog is searched, never
            // the parent.
            return records.Select(item => this.InternalResolve(item)).ToList();
        }

        /// <summary>
        /// Resolves all instances of specific service type.
        /// </summary>
        /// <typeparam name="TService">The service type.</typeparam>
        /// <returns>A list of instances of a specific service type.</returns>
        public IEnumerable<TService> ResolveAll<TService>()
        {
            return this.ResolveAll(typeof(TService)).Cast<TService>();
        }

        /// <summary>
        /// Injects registered dependencies to the specified object.
        /// </summary>
        /// <param name="instance">The object whose properties will be injected.</param>
        public void Inject(object instance)
        {
            // A null instance is ignored without an error.
            if (instance != null)
            {
                // The invokers are cached per runtime type, so the set of injectable properties is
                // worked out against the registrations present the first time a type is injected.
                var invokers = this.PropertyInvokerManager.GetInvokers(instance.GetType(), this);
                invokers.Each(invoker => invoker.Invoke(this, instance));
            }
        }

        /// <summary>
        /// Determines whether the container can create an instance of a specific service type.
        /// </summary>
        /// <param name="serviceType">The service type, which must be resolved.</param>
        /// <param name="name">The service name, whish must be resolved.</param>
        /// <returns>True if the instance could be created, otherwise false.</returns>
        public bool CanResolve(Type serviceType, string name)
        {
            Invariant.IsNotNull(serviceType, "serviceType");
            Invariant.IsNotBlank(name, "name");

            return this.InternalCanResolve(serviceType, name);
        }

        /// <summary>
        /// Determines whether the container can create an instance of a specific service type.
        /// </summary>
        /// <param name="serviceType">The service type, which must be resolved.</param>
        /// <returns>True if the instance could be created, otherwise false.</returns>
        public bool CanResolve(Type serviceType)
        {
            Invariant.IsNotNull(serviceType, "serviceType");

            return this.InternalCanResolve(serviceType, null);
        }

        /// <summary>
        /// Determines whether the container can create an instance of a specific service type.
        /// </summary>
        /// <param name="name">The service name, whish must be resolved.</param>
        /// <typeparam name="TService">The service type, which must be resolved</typeparam>
        /// <returns>True if the instance could be created, otherwise false.</returns>
        public bool CanResolve<TService>(string name)
        {
            return this.CanResolve(typeof(TService), name);
        }

        /// <summary>
        /// Determines whether the container can create an instance of a specific service type.
        /// </summary>
        /// <returns>True if the instance could be created, otherwise false.</returns>
        /// <typeparam name="TService">The service type, which must be resolved</typeparam>
        public bool CanResolve<TService>()
        {
            return this.CanResolve(typeof(TService));
        }

        /// <summary>
        /// Indicates whether that registration for the specific service type has already been registered anywhere in the container hierarchy.
        /// </summary>
        /// <param name="serviceType">The service type.</param>
        /// <param name="name">The service registration name.</param>
        /// <returns>True if the service type is registered, otherwise false.</returns>
        public bool IsRegistered(Type serviceType, string name)
        {
            Invariant.IsNotNull(serviceType, "serviceType");
            Invariant.IsNotBlank(name, "name");

            return this.InternalIsRegistered(serviceType, name);
        }

        /// <summary>
        /// Indicates whether that registration for the specific service type has already been registered anywhere in the container hierarchy.
        /// </summary>
        /// <param name="serviceType">The service type.</param>
        /// <returns>True if the service type is registered, otherwise false.</returns>
        public bool IsRegistered(Type serviceType)
        {
            Invariant.IsNotNull(serviceType, "serviceType");

            return this.InternalIsRegistered(serviceType, null);
        }

        /// <summary>
        /// Indicates whether that registration for the specific service type has already been registered anywhere in the container hierarchy.
        /// </summary>
        /// <typeparam name="TService">The service type.</typeparam>
        /// <param name="name">The service registration name.</param>
        /// <returns>True if the service type is registered, otherwise false.</returns>
        public bool IsRegistered<TService>(string name)
        {
            return this.IsRegistered(typeof(TService), name);
        }

        /// <summary>
        /// Indicates whether that registration for the specific service type has already been registered anywhere in the container hierarchy.
        /// </summary>
        /// <typeparam name="TService">The service type.</typeparam>
        /// <returns>True if the service type is registered, otherwise false.</returns>
        public bool IsRegistered<TService>()
        {
            return this.IsRegistered(typeof(TService));
        }

        /// <summary>
        /// Create containers that share the same underlying service catalog as the parent container.
        /// </summary>
        /// <returns>An instance of <see cref="IContainer" /> which is a child container of the current container.</returns>
        public IContainer CreateChild()
        {
            return this.InternalCreateChild();
        }

        /// <summary>
        /// Specifies an interceptor to be used for interception for all registrations, for the current container.
        /// </summary>
        /// <typeparam name="TInterceptor">The interceptor type which will be used to intercept registrations.</typeparam>
        /// <param name="configure">The configure callback which builds an instance of the <typeparamref name="TInterceptor"/>.</param>
        public virtual void Intercept<TInterceptor>(Func<IServiceResolver, TInterceptor> configure)
            where TInterceptor : IInterceptor
        {
            Invariant.IsNotNull(configure, "configure");

            // The callback runs at once with this container as resolver, so anything it resolves
            // must already be registered.
            var interceptor = configure(this);
            this.Interceptors.Add(interceptor);
        }
        #endregion

        #region IEnumerable Members

        /// <summary>
        /// Returns an enumerator that iterates through the <see cref="Telerik.DependencyInjection.Infrastructure.ServiceCatalog" />.
        /// IEnumerator[ServiceRegistration]
        /// </summary>
        /// <returns>An enumerator that iterates through the <see cref="Telerik.DependencyInjection.Infrastructure.ServiceCatalog" />.</returns>
        IEnumerator<ServiceRegistration> IEnumerable<ServiceRegistration>.GetEnumerator()
        {
            return this.Catalog.GetEnumerator();
        }

        /// <summary>
        /// Returns an enumerator that iterates through the <see cref="Telerik.DependencyInjection.Infrastructure.ServiceCatalog" />.
        /// </summary>
        /// <returns>An enumerator that iterates through the <see cref="Telerik.DependencyInjection.Infrastructure.ServiceCatalog" />.</returns>
	    IEnumerator IEnumerable.GetEnumerator()
	    {
	        return this.Catalog.GetEnumerator();
	    }

        #endregion

        #region IServiceProvider Members

        /// <summary>
        /// Gets the service object of the specified type.
        /// </summary>
        /// <param name="serviceType">An object that specifies the type of service object to get.</param>
        /// <returns>
        /// A service object of type serviceType.-or- null if there is no service object of type serviceType.
        /// </returns>
        object IServiceProvider.GetService(Type serviceType)
        {
            // This goes through the throwing Resolve, so GetService raises ResolveException for an
            // unknown type instead of returning null.
            return this.Resolve(serviceType);
        }

        #endregion

        /// <summary>
        /// Gets the runtime type of the current instance.
        /// </summary>
        /// <returns>The exact runtime type of the current instance.</returns>
        Type IFluentSyntax.GetType()
        {
            return this.GetType();
        }

        /// <summary>
        /// Load all modules form the calling assembly using <typeparamref name="TScanner"/>.
        /// </summary>
        /// <typeparam name="TScanner">The <see cref="IModuleScanner"/> implementation which is used to load all modules.</typeparam>
        /// <param name="scannerCallback">The <see cref="IModuleScanner"/> implementation which is used to load all modules.</param>
        protected virtual void InternalLoadAll<TScanner>(Action<ModuleScannerBuilder> scannerCallback)
            where TScanner : IModuleScanner
        {
            IModuleScanner scanner;
            // The default scanner is built directly; any other scanner type is created through
            // ObjectFactory with this container passed as the constructor argument.
            if (typeof(TScanner) == KnownTypes.DefaultModuleScannerType)
            {
                scanner = new DefaultModuleScanner(this);
            }
            else
            {
                scanner = ObjectFactory.CreateInstance<IModuleScanner>(typeof(TScanner), this);
            }

            // The builder wraps the scanner, and the scan happens only through whatever the
            // callback calls on it.
            scannerCallback(new ModuleScannerBuilder(scanner));
        }

        /// <summary>
        /// Register all types from the calling assembly using <typeparamref name="TScanner"/>.
        /// </summary>
        /// <typeparam name="TScanner">The <see cref="ITypeScanner"/> implementation which is used to load all modules.</typeparam>
        /// <param name="scannerCallback">The <see cref="ITypeScanner"/> implementation which is used to load all modules.</param>
        protected virtual void InternalRegisterAll<TScanner>(Action<TypeScannerBuilder> scannerCallback)
            where TScanner : ITypeScanner
        {
            ITypeScanner scanner;
            // This follows the same rule as module loading: the default type scanner is built
            // directly, any other through ObjectFactory with this container.
            if (typeof(TScanner) == KnownTypes.DefaultTypeScannerType)
            {
                scanner = new DefaultTypeScanner(this);
            }
            else
            {
                scanner = ObjectFactory.CreateInstance<ITypeScanner>(typeof(TScanner), this);
            }

            scannerCallback(new TypeScannerBuilder(scanner));
        }

        /// <summary>
        /// Creates service registration entry for the specified service type and factory.
        /// </summary>
        /// <param name="serviceType">The service type of the service. This cannot be null.</param>
        /// <param name="factory">The factory which creates the service implementation instance.</param>
        /// <returns>An instance of the created service registration.</returns>
        protected virtual DelegateBasedServiceRegistration InternalRegister(Type serviceType, Func<IServiceResolver, object> factory)
        {
            var serivceRegistration = new DelegateBasedServiceRegistration(serviceType, factory);
            this.RegisterCore(serivceRegistration);

            return serivceRegistration;
        }

        /// <summary>
        /// Creates service registration entry for the specified service type and factory.
        /// </summary>
        /// <param name="factory">The factory which creates the service implementation instance.</param>
        /// <typeparam name="TService">The service type of the service.</typeparam>
        /// <returns>An instance of the created service registration.</returns>
        protected virtual DelegateBasedServiceRegistration<TService> InternalRegister<TService>(Func<IServiceResolver, object> factory)
        {
            var serivceRegistration = new DelegateBasedServiceRegistration<TService>(factory);
            this.RegisterCore(serivceRegistration);

            return serivceRegistration;
        }

        /// <summary>
        /// Creates service registration entry for the specified service type and name.
        /// </summary>
        /// <param name="serviceType">The service type of the service. This cannot be null.</param>
        /// <param name="implementationType">The implementation type of the the service. This cannot be null.</param>
        /// <returns>An instance of the created service registration.</returns>
        protected virtual ReflectionBasedServiceRegistration InternalRegister(Type serviceType, Type implementationType)
        {
            var serivceRegistration = new ReflectionBasedServiceRegistration(serviceType, implementationType);
            this.RegisterCore(serivceRegistration);

            return serivceRegistration;
        }

        /// <summary>
        /// Creates service registration entry for the specified service type and instance.
        /// </summary>
        /// <param name="serviceType">The service type of the service. This cannot be null.</param>
        /// <param name="instance">The service implementation type instance.</param>
        /// <returns>An instance of the created service registration.</returns>
        protected virtual ExternallyCreatedServiceRegistration InternalRegister(Type serviceType, object instance)
        {
            var serivceRegistration = new ExternallyCreatedServiceRegistration(serviceType, instance);
            this.RegisterCore(serivceRegistration);

            return serivceRegistration;
        }

        /// <summary>
        /// Gets a service object of the specified serviceType and name.
        /// </summary>
        /// <param name="serviceType">An object that specifies the type of service object to get.</param>
        /// <param name="name">The name of the service object to get.</param>
        /// <returns>
        /// A service object of type serviceType.-or- null if there is no service object of type serviceType.
        /// </returns>
        protected virtual object InternalResolve(Type serviceType, string name)
        {
            // Lookup order is own catalog, then the direct parent's catalog, then the parent's own
            // lookup for a registration further up, then creating an unregistered concrete type.
            var service = this.Catalog.Find(serviceType, name);
            var useParent = false;

            if (service == null && this.Parent != null)
            {
                service = this.Parent.Catalog.Find(serviceType, name);
                // useParent records that the registration belongs to the parent, so the instance
                // is later built with the parent as resolver and its dependencies come from the
                // parent.
                useParent = service != null;
            }

            if (service == null && this.Parent != null && this.Parent.InternalIsRegistered(serviceType, name))
            {
                return this.Parent.InternalResolve(serviceType, name);
            }

            if (service == null)
            {
                // Only types that CanCreate accepts are built without a registration; anything
                // else stays null and ends in ResolveException.
                if (serviceType.CanCreate())
                {
                    // ResolveUnregistered registers the created factory in this catalog, so the
                    // next resolve of the same type and name finds it directly.
                    service = this.ResolveUnregistered(name, serviceType, ref useParent);
                }
            }
            else 
            {
                var reflectionBasedItem = service as ReflectionBasedServiceRegistration;
                if (reflectionBasedItem != null)
                {
                    // A reflection-based registration is turned into a delegate-based one here;
                    // for a closed generic request, the open implementation is closed with the
                    // requested type's arguments.
                    service = this.ResolveReflection(serviceType, useParent, reflectionBasedItem);
                }
            }

            // A null service, whether unregistered or with no constructor invoker found, always
            // throws here, so the method never returns null.
            ThrowWhenNotFound(service, serviceType, name);

            return this.GetInstance(service, useParent);
        }

        /// <summary>
        /// Gets a service object of the <paramref name="service"/> specified.
        /// </summary>
        /// <param name="service">An object that specifies the service registration of the service object to get.</param>
        /// <returns>Returns the service object to get.</returns>
        protected virtual object InternalResolve(ServiceRegistration service)
        {
            var reflectionBasedRegistration = service as ReflectionBasedServiceRegistration;
            if (reflectionBasedRegistration != null)
            {
                var constructedService = this.ResolveReflection(
                    service.ServiceType, 
                    useParent: false, 
                    reflectionBasedItem: reflectionBasedRegistration);

                // ThrowWhenNotFound already does nothing for a non-null value, so this check only
                // avoids the call.
                if (constructedService == null)
                {
                    ThrowWhenNotFound(constructedService, service.ServiceType, service.Name);
                }

                service = constructedService;
            }

            // Registrations come only from this container's catalog, so the instance is always
            // built against this container and never the parent.
            return this.GetInstance(service, false);
        }

        /// <summary>
        /// Determines whether the container can create an instance of a specific service type.
        /// </summary>
        /// <param name="serviceType">The service type, which must be resolved.</param>
        /// <param name="name">The service name, whish must be resolved.</param>
        /// <returns>True if the instance could be created, otherwise false.</returns>
        protected virtual bool InternalCanResolve(Type serviceType, string name)
        {
            // An unregistered type that CanCreate accepts counts as resolvable even though no
            // constructor invoker has been checked yet.
            var canResolve = this.Catalog.Contains(serviceType, name) || serviceType.CanCreate();

            if (!canResolve && this.Parent != null)
            {
                // This recurses up the whole parent chain, as InternalResolve does.
                canResolve = this.Parent.InternalCanResolve(serviceType, name);
            }

            return canResolve;
        }

        /// <summary>
        /// Indicates whether that registration for the specific service type has already been registered anywhere in the container hierarchy.
        /// </summary>
        /// <param name="serviceType">The service type.</param>
        /// <param name="name">The service registration name.</param>
        /// <returns>True if the service type is registered, otherwise false.</returns>
        protected virtual bool InternalIsRegistered(Type serviceType, string name)
        {
            // Only a catalog entry counts here; creatable unregistered types do not. The check
            // walks every ancestor.
            var isRegisted = this.Catalog.Contains(serviceType, name);

            if (!isRegisted && this.Parent != null)
            {
                isRegisted = this.Parent.InternalIsRegistered(serviceType, name);
            }

            return isRegisted;
        }

        /// <summary>
        /// Create containers that share the same underlying service catalog as the parent container.
        /// </summary>
        /// <returns>An instance of <see cref="Container" /> which is a child container of the current container.</returns>
        protected virtual Container InternalCreateChild()
        {
            var container = new Container(this);
            // Children are kept so that disposing this container disposes them as well.
            this.children.Push(container);

            return container;
        }
      
        /// <summary>
        /// Disposed the instance of the current object.
        /// </summary>
        protected override void DisposeCore()
        {
            // Children are disposed first, most recent first, before the shared managers and
            // catalog they may still resolve through.
            while (children.Count > 0)
            {
                children.Pop().Dispose();
            }

            this.MethodInvokerManager.Dispose();
            this.PropertyInvokerManager.Dispose();
            this.ConstructorInvokerManager.Dispose();
            // The catalog is disposed last, after the invoker managers.
            this.Catalog.Dispose();
        }
        
        /// <summary>
        /// Builds <see cref="IScope"/> instances factory collection.
        /// </summary>
        /// <returns>Instance of <see cref="IDictionary{TKey,TValue}"/> wich the factories of the known scopes.</returns>
        private static IDictionary<RuntimeTypeHandle, Func<IScope>> BuildKnownScopeFactories()
        {
            // Built-in scopes map to direct constructor delegates keyed by type handle, so no
            // reflection is needed for them; other scope types fall back to ObjectFactory.
            return new Dictionary<RuntimeTypeHandle, Func<IScope>>
            {
                { KnownTypes.TransientTypeHandle, () => new Transient() },
                { KnownTypes.SingletonTypeHandle, () => new Singleton() },
                { KnownTypes.PerThreadTypeHandle, () => new PerThread() },
                { KnownTypes.PerWebRequestTypeHandle, () => new PerWebRequest() },
                { KnownTypes.HybridTypeHandle, () => new Hybrid() }
            };
        }

        /// <summary>
        /// Creates a new instance of <see cref="IScope"/>.
        /// </summary>
        /// <param name="type">The scope type.</param>
        /// <returns>A new instance of <see cref="IScope"/>.</returns>
        private static IScope CreateScope(Type type)
        {
            Func<IScope> factory;
            // Any scope type not in the table is created by reflection and must be constructible
            // by ObjectFactory.
            if (!knownScoperFactories.TryGetValue(type.TypeHandle, out factory))
            {
                return ObjectFactory.CreateInstance<IScope>(type);
            }

            return factory();
        }

        /// <summary>
        /// Throws an <see cref="ResolveException"/> whenver the specified service is <c>null</c>.
        /// </summary>
        /// <param name="service">The evailuted object.</param>
        /// <param name="serviceType">The service type.</param>
        /// <param name="name">The service name.</param>
        private static void ThrowWhenNotFound(ServiceRegistration service, Type serviceType, string name)
        {
            if (service == null)
            {
                // A null or empty name gives the unnamed form of the exception.
                if (name.IsEmpty())
                {
                    throw new ResolveException(serviceType);
                }

                throw new ResolveException(serviceType, name);
            }
        }

        /// <summary>
        /// Gets an instance of <see cref="IServiceRegistration" /> using the specified container.
        /// </summary>
        /// <param name="service">The service registration instance which will be used.</param>
        /// <param name="useParent">An indicator whether the parent container should be used.</param>
        /// <returns>An instance of the requested service</returns>
        /// <exception cref="ResolveException">Whenever the requested service could not be created.</exception>
        private object GetInstance(ServiceRegistration service, bool useParent)
        {
            try
            {
                // With useParent the parent container is the resolver, so the instance's
                // dependencies are resolved there and not in this child.
                return service.GetInstance(useParent ? this.Parent : this);
            }
            catch (Exception e)
            {
                if (service.Name.IsEmpty())
                {
                    throw new ResolveException(service.ServiceType, e);
                }

                throw new ResolveException(service.ServiceType, service.Name, e);
            }
        }

        /// <summary>
        /// Registers all internal types.
        /// </summary>
        private void RegisterInternalTypes()
        {
            // The container registers itself, its catalog and its managers as services. The
            // property and method managers share the IMemberInvokerManager type, so they get names
            // to tell them apart.
            this.Register<IContainer>(this);
            this.Register(this.Catalog);
            this.Register(this.ConstructorInvokerManager);
            this.Register(this.PropertyInvokerManager).Named(PropertyInvokerManagerName);
            this.Register(this.MethodInvokerManager).Named(MethodInvokerManagerName);
        }

        /// <summary>
        /// Resolvesthe unregistered service using it's constructor.
        /// </summary>
        /// <param name="name">The registration name.</param>
        /// <param name="serviceType">The service type.</param>
        /// <param name="useParent">Determind whether the service comes from the parent container.</param>
        /// <returns>An instance of <see cref="DelegateBasedServiceRegistration"/> or <c>null</c>.</returns>
        private DelegateBasedServiceRegistration ResolveUnregistered(string name, Type serviceType, ref bool useParent)
        {
            // No constructor arguments are passed, so the invoker has to satisfy the constructor
            // entirely from registrations.
            var factory = this.ConstructorInvokerManager.GetInvoker(serviceType, null, this);
            if (factory == null && this.Parent != null)
            {
                // When the parent builds the factory, the parent is also passed as the resolver,
                // so dependencies missing here are looked up in the parent.
                factory = this.Parent.ConstructorInvokerManager.GetInvoker(serviceType, null, this.Parent);
                if (factory != null)
                {
                    useParent = true;
                }
            }

            DelegateBasedServiceRegistration constructedService = null;
            if (factory != null)
            {
                // The new registration goes into this catalog even when the factory comes from the
                // parent, and it receives the default scope from RegisterCore.
                constructedService = this.InternalRegister(serviceType, factory);
                if (!name.IsEmpty())
                {
                    constructedService.Name = name;  
                }
            }

            return constructedService;
        }

        /// <summary>
        /// Resolvesthe unregistered service using it's constructor.
        /// </summary>
        /// <param name="serviceType">The service type.</param>
        /// <param name="useParent">Determind whether the service comes from the parent container.</param>
        /// <param name="reflectionBasedItem">An instance of <see cref="ReflectionBasedServiceRegistration"/> which is going to be constructed.</param>
        /// <returns>An instance of <see cref="DelegateBasedServiceRegistration"/> or <c>null</c>.</returns>
        private DelegateBasedServiceRegistration ResolveReflection(
            Type serviceType, 
            bool useParent, 
            ReflectionBasedServiceRegistration reflectionBasedItem)
        {
            Type implementationType;
            if (reflectionBasedItem.ServiceType.IsGenericTypeDefinition && reflectionBasedItem.ImplementationType.IsGenericTypeDefinition)
            {
                // For an open generic registration, the implementation is closed with the
                // requested type's arguments. For example, a registration from IRepo<> to Repo<>
                // with a request for IRepo<int> builds Repo<int>.
                implementationType = reflectionBasedItem.ImplementationType.MakeGenericType(serviceType.GetGenericArguments());
            }
            else
            {
                implementationType = reflectionBasedItem.ImplementationType;
            }

            // The parent's manager and the parent as resolver are used when the registration came
            // from the parent.
            var factory = useParent 
                ? this.Parent.ConstructorInvokerManager.GetInvoker(
                    implementationType, 
                    reflectionBasedItem.ConstructorArguments, 
                    this.parent)
                : this.ConstructorInvokerManager.GetInvoker(
                        implementationType, 
                        reflectionBasedItem.ConstructorArguments, 
                        this);

            DelegateBasedServiceRegistration constructedService = null;
            if (factory != null)
            {
                constructedService = this.InternalRegister(serviceType, factory);

                // Non-generic registrations in this catalog are swapped for the delegate-based
                // one, so they are built only once. Open generic ones stay, because each closed
                // type needs its own, and parent entries are left untouched. The replaced one is
                // taken out before its name is copied, since the catalog refuses a name twice.
                if (!useParent && !reflectionBasedItem.ServiceType.IsGenericTypeDefinition)
                {
                    this.Catalog.Remove(reflectionBasedItem);
                }

                if (reflectionBasedItem.Scope != null)
                {
                    // A fresh scope of the same type is created instead of sharing the
                    // registration's scope object, so the replacement keeps its own cached
                    // instances.
                    constructedService.Scope = CreateScope(reflectionBasedItem.Scope.GetType()); 
                }

                constructedService.CreateCallback = reflectionBasedItem.CreateCallback;
                constructedService.ActivateCallback = reflectionBasedItem.ActivateCallback;

                // IsDefault takes priority; a name is copied only for a registration that is not
                // the default.
                if (reflectionBasedItem.IsDefault)
                {
                    constructedService.IsDefault = true;
                }
                else if (!reflectionBasedItem.Name.IsEmpty())
                {
                    constructedService.Name = reflectionBasedItem.Name;
                }
            }

            return constructedService;
        }

        /// <summary>
        /// Registers the specified service to the current container's catalog.
        /// </summary>
        /// <param name="service">The instance of <see cref="ServiceRegistration"/> which is going to be registered.</param>
        private void RegisterCore(ServiceRegistration service)
        {
            var supportsScopeItem = service as ISupportsScope;
            if (supportsScopeItem != null && supportsScopeItem.Scope == null)
            {
                // A registration without an explicit scope gets a new scope of the container's
                // current scope type at the moment it is registered.
                supportsScopeItem.Scope = CreateScope(this.setting.ScopeType);
            }

            this.Catalog.Register(service);
        }
    }
}
