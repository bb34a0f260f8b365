/*
 * Maps a concrete type to every abstract class above it in its inheritance chain, adding one
 * catalog entry per abstract ancestor and flagging it when IsDefaultInheritor says so; only base
 * classes are walked, so interfaces are not considered.
 */
namespace Telerik.DependencyInjection
{
    using System;
    using Telerik.DependencyInjection.Abstraction;
    using Telerik.DependencyInjection.Extension;
    using Telerik.DependencyInjection.Infrastructure;

    public class DefaultInheritorMappingConvention : IServiceMappingConvention
    {
        public void Map(System.Type type, IServiceMappingCatalog mappingCatalog)
        {
            Invariant.IsNotNull(type, "type");
            Invariant.IsNotNull(mappingCatalog, "mappingCatalog");

            var isGenericType = type.IsGenericType;
            // For a generic type the open definition is registered, so Repo<int> is mapped as
            // Repo<>.
            var implementationType = isGenericType ? type.GetGenericTypeDefinition() : type;

            for (var baseType = type.BaseType; baseType != KnownTypes.ObjectType; baseType = baseType.BaseType)
            {
                // Concrete ancestors are skipped but the walk continues past them: for C : B : A
                // with only A abstract, the sole entry is A to C.
                if (baseType.IsAbstract == false)
                {
                    continue;
                }

                var isDefaultInheritor = baseType.IsDefaultInheritor(type);
                var serviceType = isGenericType && baseType.IsGenericType ? baseType.GetGenericTypeDefinition() : baseType;

                mappingCatalog.Add(serviceType, implementationType, isDefaultInheritor);
            }
        }
    }
}
