/*
 * Stores service registrations per service type handle, each type holding an ordered list of
 * unnamed registrations and a name-keyed dictionary of named ones. Lookups fall back from a closed
 * generic type to its open definition, and an unnamed lookup prefers the last default
 * registration. The catalog subscribes to each registration's name events so a rename moves it
 * between stores, and it disposes registrations on removal and on its own disposal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telerik.DependencyInjection.Abstraction;
using Telerik.DependencyInjection.Extension;

namespace Telerik.DependencyInjection.Infrastructure
{
    public class ServiceCatalog : Disposable, IServiceCatalog
    {
        /// <summary>
        /// One entry per type handle; a closed generic type and its open definition are separate
        /// keys.
        /// </summary>
        private readonly IDictionary<RuntimeTypeHandle, CatelogItem> storage =
            new Dictionary<RuntimeTypeHandle, CatelogItem>();

        public void Register(ServiceRegistration service)
        {
            Invariant.IsNotNull(service, "service");

            // A named registration whose name is already used for the same service type throws
            // InvalidOperationException.
            InternalRegister(service, true);
        }

        public void Remove(ServiceRegistration service)
        {
            Invariant.IsNotNull(service, "service");

            // Disposes the registration even when it was not found in the catalog.
            InternalRemove(service, true);
        }

        public bool Contains(Type serviceType)
        {
            return Contains(serviceType, null);
        }

        public bool Contains(Type serviceType, string name)
        {
            Invariant.IsNotNull(serviceType, "serviceType");

            var contains = InternalContains(serviceType, name);

            // A miss on a closed generic retries with its definition, so IRepository<User> is
            // found through a registration for IRepository<>.
            if (!contains && serviceType.IsGenericType)
                contains = InternalContains(serviceType.GetGenericTypeDefinition(), name);

            return contains;
        }

        public ServiceRegistration Find(Type serviceType)
        {
            return Find(serviceType, null);
        }

        public ServiceRegistration Find(Type serviceType, string name)
        {
            Invariant.IsNotNull(serviceType, "serviceType");

            var item = InternalFind(serviceType, name);

            if (item == null && serviceType.IsGenericType)
            {
                serviceType = serviceType.GetGenericTypeDefinition();
                item = InternalFind(serviceType, name);
            }

            return item;
        }

        public IEnumerable<ServiceRegistration> FindAll(Type serviceType)
        {
            Invariant.IsNotNull(serviceType, "serviceType");

            CatelogItem item;

            // No open-generic fallback here; Union lists unnamed registrations before named ones
            // and drops repeated registration objects.
            if (!storage.TryGetValue(serviceType.TypeHandle, out item))
                return Enumerable.Empty<ServiceRegistration>();

            return item.UnnamedItems.Union(item.NamedItems.Values);
        }

        public IEnumerator<ServiceRegistration> GetEnumerator()
        {
            // Types come in dictionary order; within a type, unnamed registrations in insertion
            // order precede named ones, and repeats are kept.
            foreach (var item in storage.Values)
            {
                foreach (var serviceRegistration in item.UnnamedItems)
                    yield return serviceRegistration;

                foreach (var serviceRegistration in item.NamedItems.Values)
                    yield return serviceRegistration;
            }
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        protected override void DisposeCore()
        {
            // Each registration is unsubscribed and disposed before the stores and the map are
            // cleared.
            foreach (var item in storage.Values)
            {
                item.UnnamedItems.Each(DisposeItem);
                item.NamedItems.Values.Each(DisposeItem);

                item.NamedItems.Clear();
                item.UnnamedItems.Clear();
            }

            storage.Clear();
        }

        private void InternalRegister(ServiceRegistration service, bool subscribeEvents)
        {
            CatelogItem item;

            var handle = service.ServiceType.TypeHandle;

            if (!storage.TryGetValue(handle, out item))
            {
                item = new CatelogItem();
                storage.Add(handle, item);
            }

            // Unnamed registrations accumulate so later ones can win lookups; named ones must be
            // unique per service type.
            if (service.Name.IsEmpty())
            {
                item.UnnamedItems.Add(service);
            }
            else
            {
                if (item.NamedItems.ContainsKey(service.Name))
                    throw new InvalidOperationException(Messages.DuplicateServiceName.FormatWith(service.Name));

                item.NamedItems.Add(service.Name, service);
            }

            // Re-registration after a rename passes false because the handlers are still attached;
            // subscribing again would run each later rename twice.
            if (!subscribeEvents)
                return;

            service.NameChanging += OnNameChanging;
            service.NameChanged += OnNameChanged;
        }

        private bool InternalContains(Type serviceType, string name)
        {
            CatelogItem item;

            var contains = storage.TryGetValue(serviceType.TypeHandle, out item);

            // Type entries stay in storage after their lists empty, so finding the handle alone
            // does not mean a registration exists.
            if (contains)
                contains = name.IsEmpty() ? !item.UnnamedItems.IsEmpty() : item.NamedItems.ContainsKey(name);

            return contains;
        }

        private ServiceRegistration InternalFind(Type serviceType, string name)
        {
            ServiceRegistration serviceRegistration = null;

            CatelogItem item;

            if (storage.TryGetValue(serviceType.TypeHandle, out item))
            {
                if (name.IsEmpty())
                {
                    var count = item.UnnamedItems.Count;

                    // Takes the last registration marked IsDefault, else the last added: [A,
                    // B(default), C] gives B, [A, B, C] gives C, [A] gives A.
                    if (count > 0)
                        serviceRegistration = (count != 1)
                            ? (item.UnnamedItems.LastOrDefault(x => x.IsDefault) ?? item.UnnamedItems[item.UnnamedItems.Count - 1])
                            : item.UnnamedItems[0];
                }
                else
                {
                    item.NamedItems.TryGetValue(name, out serviceRegistration);
                }
            }

            return serviceRegistration;
        }

        private void InternalRemove(ServiceRegistration service, bool shouldDispose)
        {
            CatelogItem item;

            if (storage.TryGetValue(service.ServiceType.TypeHandle, out item))
            {
                // Unnamed entries are removed by reference, first occurrence only; named entries
                // by their current name.
                if (service.Name.IsEmpty())
                {
                    if (item.UnnamedItems.Contains(service))
                        item.UnnamedItems.Remove(service);
                }
                else
                {
                    if (item.NamedItems.ContainsKey(service.Name))
                        item.NamedItems.Remove(service.Name);
                }
            }

            if (shouldDispose)
                DisposeItem(service);
        }

        /// <summary>
        /// Takes the registration out under the name it has when the event is raised, without
        /// disposing it.
        /// </summary>
        private void OnNameChanging(object sender, EventArgs e)
        {
            var item = sender as ServiceRegistration;

            if (item != null)
                InternalRemove(item, false);
        }

        /// <summary>
        /// Files the registration under its name at this point, appending it to the unnamed list
        /// when that name is empty; a name already taken throws.
        /// </summary>
        private void OnNameChanged(object sender, EventArgs e)
        {
            var item = sender as ServiceRegistration;

            if (item != null)
                InternalRegister(item, false);
        }

        private void DisposeItem(ServiceRegistration service)
        {
            service.NameChanging -= OnNameChanging;
            service.NameChanged -= OnNameChanged;

            service.Dispose();
        }

        private sealed class CatelogItem
        {
            public readonly List<ServiceRegistration> UnnamedItems = new List<ServiceRegistration>();
            public readonly Dictionary<string, ServiceRegistration> NamedItems = new Dictionary<string, ServiceRegistration>();
        }
    }
}
