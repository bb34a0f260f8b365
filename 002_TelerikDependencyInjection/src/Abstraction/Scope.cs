/*
 * Base for lifetime scopes. The concrete scope decides through GetInstanceCore when an instance is
 * made or reused. CreateInstance builds one from Factory, injects its marked properties, runs its
 * marked methods and then calls CreateCallback. GetInstance wraps GetInstanceCore and calls
 * ActivateCallback on every returned instance. Two static caches, shared by all scopes, remember
 * per type whether any inject properties or execute methods exist, so the invoker managers are
 * resolved only for types that need them.
 */
using System;
using System.Linq;
using System.Reflection;
using Telerik.DependencyInjection.Extension;
using Telerik.DependencyInjection.Infrastructure;

namespace Telerik.DependencyInjection.Abstraction
{
    public abstract class Scope : Disposable, IScope
    {
        #region Static Fields and Constants

        /// <summary>
        /// allowNonpublic is read from ReflectionPermissionChecker once, when these static fields
        /// initialise, so a later set or Reset of the checker does not change what these caches
        /// scan.
        /// </summary>
        private static readonly DecoratedInjectAttributeCache injectCache = new DecoratedInjectAttributeCache(ReflectionPermissionChecker.CanAccessRestrictedMember);
        private static readonly DecoratedExecuteAttributeCache executeCache = new DecoratedExecuteAttributeCache(ReflectionPermissionChecker.CanAccessRestrictedMember);

        #endregion

        /// <summary>
        /// Receives the container. CreateInstance calls it without a null check, so it must be set
        /// before the first creation.
        /// </summary>
        public Func<IServiceResolver, object> Factory { get; set; }

        public Action<IContainer, object> CreateCallback { get; set; }

        public Action<IContainer, object> ActivateCallback { get; set; }

        public object GetInstance(IContainer container)
        {
            Invariant.IsNotNull("container", "container");

            var instance = this.GetInstanceCore(container);

            // Runs on every GetInstance call, so a scope that hands back a reused instance
            // activates it again each time, whereas CreateCallback runs only inside
            // CreateInstance.
            if (this.ActivateCallback != null)
            {
                this.ActivateCallback(container, instance);
            }

            return instance;
        }

        protected virtual object CreateInstance(IContainer container)
        {
            Invariant.IsNotNull("container", "container");
            var instance = this.Factory(container);

            if (instance != null)
            {
                var instanceType = instance.GetType();
                var containsProperty = injectCache.HasDecoratedProperty(instanceType);
                var containsMethod = executeCache.HasDecoratedMethod(instanceType);

                // Properties are injected before decorated methods run, so an execute method can
                // rely on injected properties. Each manager is resolved by name from the container
                // and returns invokers for the instance's runtime type, not the registered service
                // type.
                if (containsProperty || containsMethod)
                {
                    if (containsProperty)
                    {
                        var invokers = container.Resolve<IMemberInvokerManager>(Container.PropertyInvokerManagerName).GetInvokers(instanceType, container);
                        invokers.Each(invoker => invoker(container, instance));
                    }

                    if (containsMethod)
                    {
                        var invokers = container.Resolve<IMemberInvokerManager>(Container.MethodInvokerManagerName).GetInvokers(instanceType, container);
                        invokers.Each(invoker => invoker(container, instance));
                    }
                }
            }

            // Runs even when Factory returned null, and then receives null as the instance.
            if (this.CreateCallback != null)
            {
                this.CreateCallback(container, instance);
            }

            return instance;
        }

        protected abstract object GetInstanceCore(IContainer container);

        /// <summary>
        /// Caches per type handle whether the type has at least one writable property that carries
        /// the inject attribute and not the ignore attribute, counting inherited attributes.
        /// </summary>
        private sealed class DecoratedInjectAttributeCache : CacheBase<RuntimeTypeHandle, bool>
        {
            private readonly bool allowNonpublic;
            
            public DecoratedInjectAttributeCache(bool allowNonpublic)
            {
                this.allowNonpublic = allowNonpublic;
            }

            public bool HasDecoratedProperty(Type type)
            {
                return this.GetOrCreate(type.TypeHandle, () => Get(type));
            }

            private bool Get(IReflect type)
            {
                var bindingFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.SetProperty;

                if (this.allowNonpublic)
                {
                    bindingFlags |= BindingFlags.NonPublic;
                }

                return type.GetProperties(bindingFlags).Any(property => 
                    property.HasSet() &&
                    !property.IsDefined(KnownTypes.IgnoreInjectionAttributeType, true) &&
                    property.IsDefined(KnownTypes.InjectAttributeType, true));
            }
        }

        private sealed class DecoratedExecuteAttributeCache : CacheBase<RuntimeTypeHandle, bool>
        {
            private readonly bool allowNonpublic;

            public DecoratedExecuteAttributeCache(bool allowNonpublic)
            {
                this.allowNonpublic = allowNonpublic;
            }

            public bool HasDecoratedMethod(Type type)
            {
                return this.GetOrCreate(type.TypeHandle, () => Get(type));
            }

            private bool Get(IReflect type)
            {
                var bindingFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.InvokeMethod;

                if (this.allowNonpublic)
                {
                    bindingFlags |= BindingFlags.NonPublic;
                }

                return type.GetMethods(bindingFlags).Any(method => method.IsDefined(KnownTypes.ExecuteAttributeType, true));
            }
        }
    }
}
