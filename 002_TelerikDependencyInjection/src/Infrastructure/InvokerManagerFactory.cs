/*
 * Builds the constructor, property and method invoker managers, handing each the same
 * restricted-member-access flag and a fresh sub-factory from the shared IInvokerFactory. Nothing
 * is cached here, so each Create call returns a new manager.
 */
namespace Telerik.DependencyInjection.Infrastructure
{
    using Telerik.DependencyInjection.Abstraction;

    public class InvokerManagerFactory : IInvokerManagerFactory
    {
        private readonly bool restrictedMemberAccessAllowed;

        private readonly IInvokerFactory invokerFactory;

        public InvokerManagerFactory(bool restrictedMemberAccessAllowed, IInvokerFactory invokerFactory)
        {
            Invariant.IsNotNull(invokerFactory, "invokerFactory");

            this.restrictedMemberAccessAllowed = restrictedMemberAccessAllowed;
            this.invokerFactory = invokerFactory;
        }

        public IConstructorInvokerManager CreateConstructorInvokerManager()
        {
            return new ConstructorInvokerManager(this.restrictedMemberAccessAllowed, this.invokerFactory.CreateConstructorInvokerFactory());
        }

        public IMemberInvokerManager CreatePropertyInvokerManager()
        {
            return new PropertyInvokerManager(this.restrictedMemberAccessAllowed, this.invokerFactory.CreatePropertyInvokerFactory());
        }

        public IMemberInvokerManager CreateMethodInvokerManager()
        {
            return new MethodInvokerManager(this.restrictedMemberAccessAllowed, this.invokerFactory.CreateMethodInvokerFactory());
        }

        /// <summary>
        /// The access flag is read from ReflectionPermissionChecker.CanAccessRestrictedMember once,
        /// when this runs, and copied into a readonly field, so later changes to that value don't
        /// reach managers this factory builds.
        /// </summary>
        internal static IInvokerManagerFactory Create()
        {
            var restrictedMemberAccessAllowed = ReflectionPermissionChecker.CanAccessRestrictedMember;
            var invokerFactory = new InvokerFactory(true);

            return new InvokerManagerFactory(restrictedMemberAccessAllowed, invokerFactory);
        }
    }
}
