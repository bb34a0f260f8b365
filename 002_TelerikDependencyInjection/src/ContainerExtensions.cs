/*
 * Wraps IServiceResolver.Resolve and IServiceInjector.Inject in non-throwing variants. Each
 * resolve form comes as a bool overload with an out parameter, which catches ResolveException, and
 * a value overload that delegates to it and returns the out value. Resolution by service type goes
 * through the non-generic Resolve and a cast to TService, while the name-only and parameterless
 * forms call the generic Resolve<TService>.
 */
namespace Telerik.DependencyInjection
{
    using Telerik.DependencyInjection.Abstraction;

    /// <summary>
    /// Provides a set of extension methods for <see cref="IServiceResolver"/> and <see cref="IServiceInjector"/>.
    /// </summary>
    public static class ContainerExtensions
    {
        public static bool TryResolve<TService>(this IServiceResolver resolver, System.Type serviceType, string name, out TService instance)
        {
            Invariant.IsNotNull(resolver, "resolver");

            // Set before the call so the out value is default(TService) when resolution throws.
            instance = default(TService);

            try
            {
                // Only ResolveException is caught; a failed cast to TService, for example when
                // serviceType resolves to a type unrelated to TService, throws
                // InvalidCastException to the caller.
                instance = (TService)resolver.Resolve(serviceType, name);
                return true;
            }
            catch (ResolveException)
            {
                return false;
            }
        }

        /// <summary>
        /// On failure this returns default(TService), null for reference types and 0 for int, so
        /// callers that must tell failure apart use the bool overload.
        /// </summary>
        public static TService TryResolve<TService>(this IServiceResolver resolver, System.Type serviceType, string name)
        {
            resolver.TryResolve<TService>(serviceType, name, out TService instance);

            return instance;
        }

        public static bool TryResolve<TService>(this IServiceResolver resolver, System.Type serviceType, out TService instance)
        {
            Invariant.IsNotNull(resolver, "resolver");

            instance = default(TService);

            try
            {
                instance = (TService)resolver.Resolve(serviceType);
                return true;
            }
            catch (ResolveException)
            {
                return false;
            }
        }

        public static TService TryResolve<TService>(this IServiceResolver resolver, System.Type serviceType)
        {
            resolver.TryResolve<TService>(serviceType, out TService instance);

            return instance;
        }

        public static bool TryResolve<TService>(this IServiceResolver resolver, string name, out TService instance)
        {
            Invariant.IsNotNull(resolver, "resolver");

            instance = default(TService);

            try
            {
                instance = resolver.Resolve<TService>(name);
                return true;
            }
            catch (ResolveException)
            {
                return false;
            }
        }

        public static TService TryResolve<TService>(this IServiceResolver resolver, string name)
        {
            resolver.TryResolve<TService>(name, out TService instance);

            return instance;
        }

        public static bool TryResolve<TService>(this IServiceResolver resolver, out TService instance)
        {
            Invariant.IsNotNull(resolver, "resolver");

            instance = default(TService);

            try
            {
                instance = resolver.Resolve<TService>();
                return true;
            }
            catch (ResolveException)
            {
                return false;
            }
        }

        public static TService TryResolve<TService>(this IServiceResolver resolver)
        {
            resolver.TryResolve<TService>(out TService instance);

            return instance;
        }

        /// <summary>
        /// Every exception thrown by Inject is swallowed, not just ResolveException, and the void
        /// return gives the caller no sign of whether injection happened; the check on injector
        /// stays outside the try.
        /// </summary>
        public static void TryInject(this IServiceInjector injector, object instance)
        {
            Invariant.IsNotNull(injector, "injector");

            try
            {
                injector.Inject(instance);
            }
            catch
            {
            }
        }
    }
}
