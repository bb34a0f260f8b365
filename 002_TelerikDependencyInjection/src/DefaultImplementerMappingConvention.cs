/*
 * Maps a scanned type to each interface it implements. It adds one catalog entry per interface and
 * flags whether the type is the default implementer of that interface.
 */
using System;
using Telerik.DependencyInjection.Abstraction;
using Telerik.DependencyInjection.Extension;

namespace Telerik.DependencyInjection
{
    public class DefaultImplementerMappingConvention : IServiceMappingConvention
    {
        public void Map(Type type, IServiceMappingCatalog mappingCatalog)
        {
            Invariant.IsNotNull(type, "type");
            Invariant.IsNotNull(mappingCatalog, "mappingCatalog");

            var isGeneric = type.IsGenericType;
            var mappedType = isGeneric ? type.GetGenericTypeDefinition() : type;

            foreach (var interfaceType in type.GetInterfaces())
            {
                var isDefault = interfaceType.IsDefaultImplementer(type);
                // Open definitions are used only when both sides are generic. For example, Repo<T>
                // implementing IRepo<T> maps IRepo<> to Repo<>, while a non-generic interface on a
                // generic type is kept as is.
                var serviceType = (isGeneric && interfaceType.IsGenericType) ? interfaceType.GetGenericTypeDefinition() : interfaceType;

                mappingCatalog.Add(serviceType, mappedType, isDefault);
            }
        }
    }
}
