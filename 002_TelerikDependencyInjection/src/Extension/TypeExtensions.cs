namespace Telerik.DependencyInjection.Extension
{
    #region Using Directives

    using System;
    using System.Diagnostics;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.CompilerServices;

    using Telerik.DependencyInjection.Infrastructure;

    #endregion

    /// <summary>
    ///     Contains helper methods for <see cref="Type" /> class.
    /// </summary>
    internal static class TypeExtensions
    {
        #region Static Fields

        /// <summary>
        ///     Contains all prefixes (in descending precedence order) that should be trimmed from the interface type name in order
        ///     to convert it to the concrete implementation name.
        /// </summary>
        private static readonly string[] interfaceServiceTypePrefix = BuildInterfaceServiceTypePrefix();

        /// <summary>
        ///     Contains all suffixes (in descending precedence order) that should be trimmed from the interface type name in order
        ///     to convert it to the concrete named service name.
        /// </summary>
        private static readonly string[] interfaceServiceTypeSuffix = BuildInterfaceServiceTypeSuffix();

        /// <summary>
        ///     Contains all prefixes (in descending precedence order) that should be trimmed from the base type name in order to
        ///     convert it to the concrete implementation name.
        /// </summary>
        private static readonly string[] baseClassImplementationTypePrefix = BuildBaseClassImplementationTypePrfix();

        /// <summary>
        ///     Contains all suffixes (in descending precedence order) that should be trimmed from the base type name in order to
        ///     convert it to the concrete named service name.
        /// </summary>
        private static readonly string[] baseClassImplementationTypeSuffix = BuildBaseClassImplementationTypeSuffix();

        /// <summary>
        ///     Contains all prefixes (in descending precedence order) that should be trimmed from the base type name in order to
        ///     convert it to the concrete implementation name.
        /// </summary>
        private static readonly string[] baseClassServiceTypePrefix = BuildBaseClassServiceTypePrefix();

        /// <summary>
        ///     Contains all suffixes (in descending precedence order) that should be trimmed from the base type name in order to
        ///     convert it to the concrete named service name.
        /// </summary>
        private static readonly string[] baseClassServiceTypeSuffix = BuildBaseClassServiceTypeSuffix();

        #endregion

        #region Extension Methods

        /// <summary>
        ///     Determines whether an instance of the current type can be created by Telerik DependencyInjection.
        /// </summary>
        /// <param name="instance">The type to check.</param>
        /// <returns>
        ///     <c>True</c> if the type is instantiatable; <c>False</c> otherwise.
        /// </returns>
        [DebuggerStepThrough]
        public static bool CanCreate(this Type instance)
        {
            // The abstract check also rejects static classes, which are abstract and sealed.
            // Constructors are not checked here.
            return instance.IsAccessible() && !instance.IsAbstract && !instance.IsInterface
                   && !instance.IsValueOrStringType();
        }

        /// <summary>
        ///     Determines whether the type has default constructor.
        /// </summary>
        /// <param name="instance">The type to check.</param>
        /// <returns>
        ///     <c>True</c> if the type has default constructor; <c>False</c> otherwise.
        /// </returns>
        [DebuggerStepThrough]
        public static bool HasDefaultConstructor(this Type instance)
        {
            // Only instance constructors are searched, so a static constructor never counts as a
            // default constructor.
            var exclusionFlags = BindingFlags.Instance | BindingFlags.Public;

            // Non-public constructors are considered only when restricted members may be accessed;
            // otherwise a private parameterless constructor is ignored.
            if (ReflectionPermissionChecker.CanAccessRestrictedMember)
            {
                exclusionFlags = exclusionFlags | BindingFlags.NonPublic;
            }

            // Reflection does not report the implicit parameterless constructor of a struct, so a
            // struct without an explicit one returns false.
            return instance.GetConstructors(exclusionFlags).Any(ctor => ctor.GetParameters().IsEmpty());
        }

        /// <summary>
        ///     Determines whether the current type is publicly visible outside of the defining assembly or
        ///     if the type is not public visible Telerik DependencyInjection can access it (security check).
        /// </summary>
        /// <param name="instance">The instance.</param>
        /// <returns>
        ///     <c>True</c> if the type is accessible; <c>False</c> otherwise.
        /// </returns>
        [DebuggerStepThrough]
        public static bool IsAccessible(this Type instance)
        {
            // A non-public type is still accessible whenever restricted members may be accessed.
            return IsPublic(instance) || ReflectionPermissionChecker.CanAccessRestrictedMember;
        }

        /// <summary>
        ///     Determines whether the current type is reference type.
        /// </summary>
        /// <param name="instance">The instance.</param>
        /// <returns>
        ///     <c>True</c> if the type is reference type; <c>False</c> otherwise.
        /// </returns>
        [DebuggerStepThrough]
        public static bool IsReference(this Type instance)
        {
            // IsClass is false for interfaces, so they are tested separately. Delegates and arrays
            // count as classes.
            return instance.IsInterface || instance.IsClass;
        }

        /// <summary>
        ///     Determines whether the current type is static (can be found only if it is surrounded with abstract and sealed class
        ///     modifiers).
        /// </summary>
        /// <param name="instance">The instance.</param>
        /// <returns>
        ///     <c>True</c> if the type is static; <c>False</c> otherwise.
        /// </returns>
        [DebuggerStepThrough]
        public static bool IsStatic(this Type instance)
        {
            // A C# static class is emitted as abstract and sealed, which is the only way
            // reflection exposes it.
            return instance.IsAbstract && instance.IsSealed;
        }

        /// <summary>
        ///     Determines whether the current type is anonymous.
        /// </summary>
        /// <param name="instance">The instance.</param>
        /// <returns>
        ///     <c>True</c> if the type is anonymous; <c>False</c> otherwise.
        /// </returns>
        [DebuggerStepThrough]
        public static bool IsAnonymous(this Type instance)
        {
            // The attribute is looked up without inheritance. Anonymous types carry it and have no
            // namespace; both must hold, so an ordinary class outside any namespace does not count.
            return instance.IsDefined(typeof(CompilerGeneratedAttribute), false) && instance.Namespace.IsEmpty();
        }

        /// <summary>
        ///     Determines whether the current instance maps to primitive value (such as integer, double, string etc.), absent
        ///     value (such as struct) or value type (such as enum).
        /// </summary>
        /// <param name="instance">The instance.</param>
        /// <returns>
        ///     <c>True</c> if the current instance maps to primitive value or absent value; <c>False</c> otherwise.
        /// </returns>
        [DebuggerStepThrough]
        public static bool IsValueOrStringType(this Type instance)
        {
            // Enums, structs and Nullable<T> are all value types and are treated alike.
            return instance.IsValueType || KnownTypes.StringType.IsAssignableFrom(instance);
        }

        /// <summary>
        ///     Determines whether the current type is generic list or collection.
        /// </summary>
        /// <param name="instance">The instance.</param>
        /// <param name="elementType">The element type.</param>
        /// <returns>
        ///     <c>True</c> if the type is generic list or collection; <c>False</c> otherwise.
        /// </returns>
        [DebuggerStepThrough]
        public static bool IsGenericListOrCollection(this Type instance, Type elementType)
        {
            // Each check closes the open type over elementType exactly. elementType must satisfy
            // the open type's constraints, or MakeGenericType throws.
            return
                KnownTypes.OpenGenericListType.MakeGenericType(elementType).IsAssignableFrom(instance)
                || KnownTypes.OpenGenericCollectionType.MakeGenericType(elementType).IsAssignableFrom(instance);
        }

        /// <summary>
        ///     Tries to get array or generic enumerable element type for a given type.
        /// </summary>
        /// <param name="instance">The instance.</param>
        /// <returns>
        ///     If the given type is not array or generic IEnumerable returns null. If it succeed in detecting element type
        ///     from it returns that element type.
        /// </returns>
        [DebuggerStepThrough]
        public static Type TryGetEnumerableElementType(this Type instance)
        {
            // Arrays are tested first because their element type comes from GetElementType; a
            // multi-dimensional array such as int[,] yields int.
            return instance.IsArray ? instance.GetElementType() : GetGenericEnumerableElementType(instance);
        }

        /// <summary>
        ///     Determines whether the specified name is default name for the given interface type name.
        ///     Default naming rules :
        ///     |INTERFACENAME |CLASSNAME |
        ///     |--------------- |-------------- |
        ///     |INamingService |NamingService |
        ///     |INamingService |DefaultNamingService |
        ///     |INamingService |NamingServiceImpl |
        ///     |INamingServices |NamingServices |
        ///     |INamingServices |DefaultNamingServices |
        ///     |INamingServices |NamingServicesImpl |
        ///     |INamingServices |NamingServicesWrapper |
        ///     |INamingServices |NamingServicesAdapter |
        ///     |IRepository`1 |Repository`1 |
        ///     |IRepository`1 |DefaultRepository`1 |
        ///     |IRepository`1 |RepositoryImpl`1 |
        ///     |IRepository`1 |RepositoryWrapper`1 |
        ///     |IRepository`1 |RepositoryAdapter`1 |
        ///     |IRepository`1 |SimpleStringRepository |
        ///     |IRepository`1 |DefaultSimpleStringRepository |
        ///     |IRepository`1 |SimpleStringRepositoryImpl |
        ///     |IRepository`1 |SimpleStringRepositoryWrapper |
        ///     |IRepository`1 |SimpleStringRepositoryAdapter |
        /// </summary>
        /// <param name="instance">The type.</param>
        /// <param name="implementationType">Concrete named service name.</param>
        /// <returns>
        ///     <c>True</c> if a match is made to the default naming rules; <c>False</c> otherwise.
        /// </returns>
        public static bool IsDefaultImplementer(this Type instance, Type implementationType)
        {
            // Any name starting with "I" or "i" loses its first character, whether or not it is an
            // interface, so "Index" becomes "ndex".
            Func<Type, string> getTypeName = type =>
            {
                return type.Name.StartsWith("I", StringComparison.OrdinalIgnoreCase)
                           ? type.Name.Substring(1)
                           : type.Name;
            };

            // For an open or generic-to-generic pair both names keep their "`n" mark.
            // "IRepository`1" becomes "Repository`1" and matches only an implementation with the
            // same arity, such as "Repository`1".
            var interfacename = getTypeName(instance);

            // A closed generic service with a non-generic implementation is matched by prefixing
            // the type argument's name. For example, IRepository<SimpleString> gives
            // "SimpleStringRepository".
            if (instance.IsGenericType && !implementationType.IsGenericType)
            {
                Type[] instanceTypes = instance.GetGenericArguments();

                // Only single-argument generics are supported here; any other arity never matches
                // a non-generic implementation.
                if (instanceTypes.Length != 1)
                {
                    return false;
                }

                Type generictypeargument = instanceTypes[0];
                Type interfacetype = instance.GetGenericTypeDefinition();

                interfacename = generictypeargument.Name + getTypeName(interfacetype);
                // The mark is cut at the first backtick of the combined name. If the argument is
                // itself generic, everything after it is lost: "List`1" + "Repository`1" yields
                // "List".
                interfacename = RemoveGenericNotation(interfacename);
            }

            string implementationTypeName = implementationType.Name;

            // Because the prefix list contains an empty string, an exact name match
            // ("NamingService" for "INamingService") also counts. All comparisons ignore case.
            return IsMatchedByServiceTypePrefix(interfaceServiceTypePrefix, interfacename, implementationTypeName)
                   || IsMatchedByServiceTypeSuffix(interfaceServiceTypeSuffix, interfacename, implementationTypeName);
        }

        /// <summary>
        ///     Determines whether the specified inheritor type name is default name for the current type name.
        ///     Default naming rules :
        ///     |BASECLASS |INHERITOR |
        ///     |----------- |----------- |
        ///     |Handler |HandlerBase |
        ///     |Handler |AbstractHandler |
        ///     |Handler |BaseHandler |
        ///     |Handler |DefaultHandler |
        ///     |Handler |HandlerWrapper |
        ///     |Handler |HandlerAdapter |
        /// </summary>
        /// <param name="instance">The type.</param>
        /// <param name="inheritorType">Inheritor type.</param>
        /// <returns>
        ///     <c>True</c> if a match is made to the default naming rules; <c>False</c> otherwise.
        /// </returns>
        public static bool IsDefaultInheritor(this Type instance, Type inheritorType)
        {
            string inheritorTypeName = inheritorType.Name;
            string baseClassTypeName;

            if (instance.IsGenericType)
            {
                // When both types are generic, the arity marks are dropped from both names, so
                // "Handler`1" matches "HandlerWrapper`2" even though the arities differ.
                if (inheritorType.IsGenericType)
                {
                    Type baseclasstype = instance.GetGenericTypeDefinition();

                    baseClassTypeName = RemoveGenericNotation(baseclasstype.Name);
                    inheritorTypeName = RemoveGenericNotation(inheritorTypeName);
                }
                else
                {
                    Type[] baseclasstypes = instance.GetGenericArguments();

                    if (baseclasstypes.Length != 1)
                    {
                        return false;
                    }

                    Type generictypeargument = baseclasstypes[0];
                    Type baseclassgenetictype = instance.GetGenericTypeDefinition();

                    // The base name becomes the type argument's name followed by the definition's
                    // name, with the arity mark removed afterwards. For example, Handler<String>
                    // becomes "String" + "Handler`1", which gives "StringHandler".
                    baseClassTypeName = RemoveGenericNotation(generictypeargument.Name + baseclassgenetictype.Name);
                }
            }
            else
            {
                // A non-generic base keeps a plain name, but a generic inheritor keeps its "`n"
                // mark here, so such a pair never matches.
                baseClassTypeName = instance.Name;
            }

            // The first two checks match when the base name equals the inheritor name plus a
            // suffix or prefix: base "HandlerBase", "BaseHandler" or "AbstractHandler" with
            // inheritor "Handler". The last two match the other way round: base "Handler" with
            // inheritor "DefaultHandler", "HandlerWrapper" or "HandlerAdapter".
            return
                IsMatchedByImplementationTypeSuffix(
                    baseClassImplementationTypeSuffix, baseClassTypeName, inheritorTypeName)
                || IsMatchedByImplementationTypePrefix(
                    baseClassImplementationTypePrefix, baseClassTypeName, inheritorTypeName)
                || IsMatchedByServiceTypePrefix(baseClassServiceTypePrefix, baseClassTypeName, inheritorTypeName)
                || IsMatchedByServiceTypeSuffix(baseClassServiceTypeSuffix, baseClassTypeName, inheritorTypeName);
        }

        #endregion

        #region Methods

        /// <summary>
        ///     Determines whether the definition of the current System.Type is declared with the public modifier.
        /// </summary>
        /// <param name="instance">The type.</param>
        /// <returns>
        ///     <c>True</c> if the type is declared public; <c>False</c> otherwise.
        /// </returns>
        [DebuggerStepThrough]
        private static bool IsPublic(Type instance)
        {
            // IsPublic is false for every nested type, so IsNestedPublic is needed for public
            // nested types. IsVisible then rejects a public nested type whose enclosing type is
            // not public, and a generic type closed over a non-visible argument.
            return (instance.IsPublic || instance.IsNestedPublic) && instance.IsVisible;
        }

        /// <summary>
        ///     Tries to get generic IEnumerable element type for a given type.
        /// </summary>
        /// <param name="instance">The instance.</param>
        /// <returns>
        ///     If the given type is not generic IEnumerable returns null. If it succeed in detecting element type from it returns
        ///     that element type.
        /// </returns>
        [DebuggerStepThrough]
        private static Type GetGenericEnumerableElementType(Type instance)
        {
            // Anything not assignable to the non-generic enumerable interface returns null at
            // once, without scanning interfaces.
            if (!KnownTypes.EnumerableInterfaceType.IsAssignableFrom(instance))
            {
                return null;
            }

            // GetInterfaces on an interface type does not return that interface itself, so a type
            // that is the generic enumerable interface has to be caught here before the interface
            // scan.
            if (instance.IsGenericType
                && instance.GetGenericTypeDefinition() == KnownTypes.OpenGenericEnumerableType)
            {
                return
                    instance.GetGenericArguments()
                        .First();
            }

            // If several generic enumerable interfaces are implemented, the first one returned by
            // GetInterfaces wins, and reflection does not define that order. The result is null
            // when only the non-generic interface is present.
            return
                instance.GetInterfaces()
                    .Where(interfaceType => interfaceType.IsGenericType
                                            && interfaceType.GetGenericTypeDefinition() ==
                                            KnownTypes.OpenGenericEnumerableType)
                    .SelectMany(interfaceType => interfaceType.GetGenericArguments())
                    .FirstOrDefault();
        }

        /// <summary>
        ///     Determines whether one of the service type name prefixes forms a string matching the concrete implementation type name.
        /// </summary>
        /// <param name="prefixList">
        ///     List with prefixes (prefixes should be listed in the list in descending precedence order).
        /// </param>
        /// <param name="serviceTypeName">Name of the service type.</param>
        /// <param name="implementationTypeName">Concrete named service name.</param>
        /// <returns>
        ///     True if one of the prefixes forms a string matching the implementation type name: service type prefix + service type
        ///     name = implementation type name; false otherwise.
        /// </returns>
        [DebuggerStepThrough]
        private static bool IsMatchedByServiceTypePrefix(
            System.Collections.Generic.IEnumerable<string> prefixList, string serviceTypeName, string implementationTypeName)
        {
            // Any stops at the first match, so list order affects only speed, not the result.
            return prefixList.Any(prefix => (prefix + serviceTypeName).Equals(
                implementationTypeName, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        ///     Determines whether one of the service type name suffixes forms a string matching the concrete implementation type name.
        /// </summary>
        /// <param name="suffixList">
        ///     List with suffixes (suffixes should be listed in the list in descending precedence order).
        /// </param>
        /// <param name="serviceTypeName">Name of the service type.</param>
        /// <param name="implementationTypeName">Concrete named service name.</param>
        /// <returns>
        ///     True if one of the suffixes forms a string matching the implementation type name: service type name + service type
        ///     suffix = implementation type name; false otherwise.
        /// </returns>
        [DebuggerStepThrough]
        private static bool IsMatchedByServiceTypeSuffix(
            System.Collections.Generic.IEnumerable<string> suffixList, string serviceTypeName, string implementationTypeName)
        {
            return suffixList.Any(suffix => (serviceTypeName + suffix).Equals(
                implementationTypeName, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        ///     Determines whether one of the implementation type name suffixes forms a string matching the service type name.
        /// </summary>
        /// <param name="suffixList">
        ///     List with suffixes (suffixes should be listed in the list in descending precedence order).
        /// </param>
        /// <param name="serviceTypeName">Name of the service type.</param>
        /// <param name="implementationTypeName">Concrete named service name.</param>
        /// <returns>
        ///     True if one of the suffixes forms a string matching the service type name: implementation type name + suffix =
        ///     service type name; false otherwise.
        /// </returns>
        [DebuggerStepThrough]
        private static bool IsMatchedByImplementationTypeSuffix(
            System.Collections.Generic.IEnumerable<string> suffixList, string serviceTypeName, string implementationTypeName)
        {
            // This compares in the reverse direction: the inheritor name plus the suffix must
            // equal the base name.
            return suffixList.Any(
                suffix => serviceTypeName.Equals(implementationTypeName + suffix, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        ///     Determines whether one of the implementation type name prefixes forms a string matching the service type name.
        /// </summary>
        /// <param name="prefixList">
        ///     List with prefixes (prefixes should be listed in the list in descending precedence order).
        /// </param>
        /// <param name="serviceTypeName">Name of the service type.</param>
        /// <param name="implementationTypeName">Concrete named service name.</param>
        /// <returns>
        ///     True if one of the prefixes forms a string matching the service type name: prefix + implementation type = service
        ///     type name; false otherwise.
        /// </returns>
        [DebuggerStepThrough]
        private static bool IsMatchedByImplementationTypePrefix(
            System.Collections.Generic.IEnumerable<string> prefixList, string serviceTypeName, string implementationTypeName)
        {
            return
                prefixList.Any(prefix => serviceTypeName.Equals(prefix + implementationTypeName, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        ///     Builds list of prefixes that should be trimmed from the interface type name in order to convert it
        ///     to the concrete implementation name.
        /// </summary>
        /// <returns>List containing the prefixes.</returns>
        [DebuggerStepThrough]
        private static string[] BuildInterfaceServiceTypePrefix()
        {
            // The empty prefix allows an implementation named exactly after the interface without
            // its "I".
            return new[]
            {
                string.Empty,
                "Default"
            };
        }

        /// <summary>
        ///     Builds list of suffixes that should be trimmed from the interface type name in order to convert it
        ///     to the concrete named service name.
        /// </summary>
        /// <returns>List containing the suffixes.</returns>
        [DebuggerStepThrough]
        private static string[] BuildInterfaceServiceTypeSuffix()
        {
            // "Impl" applies only to interfaces; the base-class service suffixes omit it.
            return new[]
            {
                "Impl",
                "Wrapper",
                "Adapter"
            };
        }

        /// <summary>
        ///     Builds list with suffixes that should be trimmed from the base type name in order to convert it
        ///     to the concrete named service name.
        /// </summary>
        /// <returns>List containing the suffixes.</returns>
        [DebuggerStepThrough]
        private static string[] BuildBaseClassImplementationTypeSuffix()
        {
            return new[]
                   {
                       "Base"
                   };
        }

        /// <summary>
        ///     Builds list with prefixes that should be trimmed from the base type name in order to convert it
        ///     to the concrete implementation name.
        /// </summary>
        /// <returns>List containing the prefixes.</returns>
        [DebuggerStepThrough]
        private static string[] BuildBaseClassImplementationTypePrfix()
        {
            return new[]
                   {
                       "Base",
                       "Abstract"
                   };
        }

        /// <summary>
        ///     Builds list with prefixes that should be trimmed from the base type name in order to convert it
        ///     to the concrete named service name.
        /// </summary>
        /// <returns>List containing the prefixes.</returns>
        [DebuggerStepThrough]
        private static string[] BuildBaseClassServiceTypePrefix()
        {
            return new[]
            {
                "Default"
            };
        }

        /// <summary>
        ///     Builds list with suffixes that should be trimmed from the base type name in order to convert it
        ///     to the concrete implementation name.
        /// </summary>
        /// <returns>List containing the suffixes.</returns>
        [DebuggerStepThrough]
        private static string[] BuildBaseClassServiceTypeSuffix()
        {
            return new[]
                   {
                       "Wrapper",
                       "Adapter"
                   };
        }

        /// <summary>
        ///     Removes the generic notation from the specified type name by trimming everything after
        ///     a "`" character (including it).
        /// </summary>
        /// <param name="name">The type name.</param>
        /// <returns>Type name without the generic notation.</returns>
        [DebuggerStepThrough]
        private static string RemoveGenericNotation(string name)
        {
            int backTickIndex = name.IndexOf("`", StringComparison.Ordinal);

            // An index of -1 means there is no mark. An index of 0 would leave an empty name, so a
            // leading backtick also returns the name unchanged.
            if (backTickIndex <= 0)
            {
                return name;
            }

            return name.Substring(0, backTickIndex);
        }

        #endregion
    }
}
