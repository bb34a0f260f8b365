/*
 * Factory shortcuts for the built-in scopes; each call returns a new object, so two registrations
 * given Scopes.Singleton() each cache their own instance.
 */
namespace Telerik.DependencyInjection
{
    using Telerik.DependencyInjection.Abstraction;

    public static class Scopes
    {
        public static IScope Transient()
        {
            return new Transient();
        }

        public static IScope Singleton()
        {
            return new Singleton();
        }

        public static IScope PerThread()
        {
            return new PerThread();
        }

        public static IScope PerWebRequest()
        {
            return new PerWebRequest();
        }

        public static IScope Hybrid()
        {
            return new Hybrid();
        }
    }
}
