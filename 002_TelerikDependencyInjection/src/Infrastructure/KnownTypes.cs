/*
 * Holds static Type objects and RuntimeTypeHandle values for the container's scope types, marker
 * attributes and collection types, which the reflection code reads, such as the attribute checks
 * in Scope and ConstructorInvokerManager.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Telerik.DependencyInjection.Abstraction;

namespace Telerik.DependencyInjection.Infrastructure
{
    internal static class KnownTypes
    {
        public static readonly Type DefaultTypeScannerType = typeof(DefaultTypeScanner);
        public static readonly Type DefaultModuleScannerType = typeof(DefaultModuleScanner);
        
        public static readonly Type ScopeInterfaceType = typeof(IScope);
        public static readonly Type TransientType = typeof(Transient);
        public static readonly Type SingletonType = typeof(Singleton);
        public static readonly Type PerThreadType = typeof(PerThread);

        /// <summary>
        /// Type handles of the built-in scopes, which compare cheaply as value types.
        /// </summary>
        public static readonly RuntimeTypeHandle TransientTypeHandle = TransientType.TypeHandle;
        public static readonly RuntimeTypeHandle SingletonTypeHandle = SingletonType.TypeHandle;
        public static readonly RuntimeTypeHandle PerThreadTypeHandle = PerThreadType.TypeHandle;
        
        public static readonly Type PerWebRequestType = typeof(PerWebRequest);
        public static readonly Type HybridType = typeof(Hybrid);

        public static readonly RuntimeTypeHandle PerWebRequestTypeHandle = PerWebRequestType.TypeHandle;
        public static readonly RuntimeTypeHandle HybridTypeHandle = HybridType.TypeHandle;

        public static readonly Type VoidType = typeof(void);
        public static readonly Type ObjectType = typeof(object);
        public static readonly Type StringType = typeof(string);
        
        /// <summary>
        /// Holds the IServiceResolver interface type.
        /// </summary>
        public static readonly Type TypeResolverType = typeof(IServiceResolver);
        public static readonly Type ModuleType = typeof(IModule);
        
        /// <summary>
        /// UseAttributeType marks the constructor that ConstructorInvokerManager prefers.
        /// InjectAttributeType and IgnoreInjectionAttributeType decide which properties Scope
        /// injects, and ExecuteAttributeType marks the methods it runs after injection.
        /// </summary>
        public static readonly Type UseAttributeType = typeof(UseAttribute);
        public static readonly Type ExecuteAttributeType = typeof(ExecuteAttribute);
        public static readonly Type InjectAttributeType = typeof(InjectAttribute);
        public static readonly Type IgnoreInjectionAttributeType = typeof(IgnoreInjectionAttribute);

        /// <summary>
        /// EnumerableType is the static System.Linq.Enumerable class, while EnumerableInterfaceType
        /// is the non-generic IEnumerable interface. The open generic types stand for the
        /// IEnumerable&lt;T&gt;, ICollection&lt;T&gt; and IList&lt;T&gt; shapes.
        /// </summary>
        public static readonly Type EnumerableInterfaceType = typeof(IEnumerable);
        public static readonly Type EnumerableType = typeof(Enumerable);
        public static readonly Type OpenGenericEnumerableType = typeof(IEnumerable<>);
        public static readonly Type OpenGenericCollectionType = typeof(ICollection<>);
        public static readonly Type OpenGenericListType = typeof(IList<>);
    }
}
