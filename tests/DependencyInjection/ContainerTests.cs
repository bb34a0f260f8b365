/*
 * Tests the container's public behaviour. The fixture types cover constructor choice, constructor
 * arguments, named and default registrations, collection parameters, and property injection and
 * execute methods with orders. The tests also cover scopes, ownership and disposal, child
 * containers, and the argument checks. Each test builds its own container, and several dispose it
 * explicitly to check which instances disposal reaches.
 */
namespace Telerik.Tests.DependencyInjection
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Web;
    using Telerik.DependencyInjection;
    using Telerik.DependencyInjection.Infrastructure;
    using Xunit;

    public interface IFoo
    {
    }

    public class Foo : IFoo
    {
    }

    public class OtherFoo : IFoo
    {
    }

    public class ThirdFoo : IFoo
    {
    }

    public interface IRepo<T>
    {
    }

    public class Repo<T> : IRepo<T>
    {
    }

    public class Tracked : IDisposable
    {
        public bool Disposed { get; private set; }

        public void Dispose()
        {
            this.Disposed = true;
        }
    }

    /// <summary>
    /// Has three public constructors; the one marked [Use] is taken over the parameterless and the
    /// richer one, which the tests check through Made.
    /// </summary>
    public class Consumer
    {
        public Consumer()
        {
            this.Made = "default";
        }

        public Consumer(IFoo foo, Tracked tracked)
        {
            this.Made = "richest";
        }

        [Use]
        public Consumer(IFoo foo)
        {
            this.Foo = foo;
            this.Made = "use";
        }

        public IFoo Foo { get; private set; }

        public string Made { get; private set; }
    }

    /// <summary>
    /// Mixes a parameter the container can resolve with two primitives that only constructor
    /// arguments can supply.
    /// </summary>
    public class Priced
    {
        public Priced(IFoo foo, int price, string label)
        {
            this.Foo = foo;
            this.Price = price;
            this.Label = label;
        }

        public IFoo Foo { get; private set; }

        public int Price { get; private set; }

        public string Label { get; private set; }
    }

    /// <summary>
    /// Picks named registrations in two ways: [ResolveWith] on a constructor parameter and a named
    /// [Inject] on a property.
    /// </summary>
    public class NamedConsumer
    {
        public NamedConsumer([ResolveWith("other")] IFoo foo)
        {
            this.Foo = foo;
        }

        public IFoo Foo { get; }

        [Inject("third")]
        public IFoo Injected { get; set; }
    }

    /// <summary>
    /// Takes all registrations of IFoo in three collection shapes: array, IEnumerable and IList.
    /// </summary>
    public class CollectionConsumer
    {
        public CollectionConsumer(IFoo[] array, IEnumerable<IFoo> sequence, IList<IFoo> list)
        {
            this.Array = array;
            this.Sequence = sequence.ToList();
            this.List = list;
        }

        public IFoo[] Array { get; private set; }

        public IList<IFoo> Sequence { get; private set; }

        public IList<IFoo> List { get; private set; }
    }

    /// <summary>
    /// Its constructor always throws, so any resolve of it fails.
    /// </summary>
    public class Exploding
    {
        public Exploding()
        {
            throw new InvalidOperationException("boom");
        }
    }

    /// <summary>
    /// The setters and execute methods append to Order, so a test can check the sequence of
    /// injection and execution; the getters return null.
    /// </summary>
    public class Injected
    {
        private readonly List<string> order = new List<string>();

        public IList<string> Order
        {
            get { return this.order; }
        }

        [Inject(2)]
        public IFoo Second
        {
            get { return null; }
            set { this.order.Add("Second"); }
        }

        [Inject(1)]
        public Foo First
        {
            get { return null; }
            set { this.order.Add("First"); }
        }

        /// <summary>
        /// Carries both [Inject] and [IgnoreInjection]; the test shows the property stays null.
        /// </summary>
        [Inject]
        [IgnoreInjection]
        public Foo Ignored { get; set; }

        /// <summary>
        /// Has a private setter; the test shows it is still filled.
        /// </summary>
        [Inject]
        public Foo PrivatelySet { get; private set; }

        [Execute(2)]
        public void Last()
        {
            this.order.Add("Last");
        }

        /// <summary>
        /// Has order 1 and takes a parameter; by the time it runs both properties are set, so it
        /// records "Early:2".
        /// </summary>
        [Execute(1)]
        public void Early(IFoo foo)
        {
            this.order.Add("Early:" + this.order.Count);
        }
    }

    /// <summary>
    /// Its property has no [Inject], yet Inject on an instance still tries to fill it, as the
    /// ResolveException in the test shows.
    /// </summary>
    public class WithExploding
    {
        public Exploding Exploding { get; set; }
    }

    /// <summary>
    /// Its only constructor needs IRepo&lt;string&gt;, which is never registered where it is
    /// resolved, so resolving fails with an ArgumentException naming the type.
    /// </summary>
    public class NoUsableConstructor
    {
        public NoUsableConstructor(IRepo<string> missing)
        {
        }
    }

    public class ContainerTests
    {
        [Fact]
        public void MappingIsResolvedThroughTheUseConstructorWithNamedArguments()
        {
            using (var container = new Container())
            {
                container.Register<IFoo, Foo>();
                // The anonymous object's Price matches the parameter price, so names match
                // regardless of case; IFoo is still supplied by the container.
                container.Register<Priced>().ConstructorArguments(new { Price = 5, label = "five" });

                // Consumer is never registered, yet it resolves.
                var consumer = container.Resolve<Consumer>();
                var priced = container.Resolve<Priced>();

                Assert.Equal("use", consumer.Made);
                Assert.IsType<Foo>(consumer.Foo);
                Assert.IsType<Foo>(priced.Foo);
                Assert.Equal(5, priced.Price);
                Assert.Equal("five", priced.Label);
            }
        }

        [Fact]
        public void SingletonFactoryRunsOnCreateOnceAndOnActivateOnEveryResolve()
        {
            var created = 0;
            var activated = 0;

            using (var container = new Container())
            {
                container.Register<IFoo>(r => new Foo())
                    .Scope<Singleton>()
                    .OnCreate((c, foo) => created++)
                    .OnActivate((c, foo) => activated++);

                // Two resolves of the singleton: OnCreate runs for the one creation, and
                // OnActivate runs on both resolves, giving 1 and 2.
                Assert.Same(container.Resolve<IFoo>(), container.Resolve<IFoo>());
                Assert.Equal(1, created);
                Assert.Equal(2, activated);
            }
        }

        [Fact]
        public void OnlyAContainerOwnedInstanceIsDisposedWithTheContainer()
        {
            var owned = new Tracked();
            var lent = new Tracked();

            var container = new Container();
            // Registered as container owned; lent is registered without ownership.
            container.Register(owned).ContainerOwned();
            container.Register<IDisposable>(lent);

            Assert.Same(owned, container.Resolve<Tracked>());
            Assert.Same(lent, container.Resolve<IDisposable>());

            // Disposes owned but leaves lent untouched.
            container.Dispose();

            Assert.True(owned.Disposed);
            Assert.False(lent.Disposed);
        }

        [Fact]
        public void NamedAndDefaultRegistrationsAreToldApart()
        {
            using (var container = new Container())
            {
                container.Register<IFoo, Foo>();
                container.Register<IFoo, OtherFoo>().Named("other");
                container.Register<IFoo, ThirdFoo>().Named("third");

                // The constructor parameter asks for "other" and the property asks for "third"; a
                // plain Resolve<IFoo> still returns the unnamed Foo.
                var consumer = container.Resolve<NamedConsumer>();

                Assert.IsType<OtherFoo>(container.Resolve<IFoo>("other"));
                Assert.IsType<Foo>(container.Resolve<IFoo>());
                Assert.IsType<OtherFoo>(consumer.Foo);
                Assert.IsType<ThirdFoo>(consumer.Injected);
            }

            using (var container = new Container())
            {
                // An AsDefault registration wins over a later unnamed one of the same service.
                container.Register<IFoo, Foo>().AsDefault();
                container.Register<IFoo, OtherFoo>();

                Assert.IsType<Foo>(container.Resolve<IFoo>());
            }
        }

        [Fact]
        public void NamedMappingStaysRegisteredAfterItIsResolved()
        {
            using (var container = new Container())
            {
                container.Register<IFoo, OtherFoo>().Named("other");

                Assert.IsType<OtherFoo>(container.Resolve<IFoo>("other"));
                Assert.IsType<OtherFoo>(container.Resolve<IFoo>("other"));
                Assert.True(container.IsRegistered<IFoo>("other"));
                // ResolveAll includes named registrations.
                Assert.IsType<OtherFoo>(Assert.Single(container.ResolveAll<IFoo>()));
            }
        }

        [Fact]
        public void ResolveAllFillsCollectionParameters()
        {
            using (var container = new Container())
            {
                container.Register<IFoo, Foo>();
                container.Register<IFoo, OtherFoo>();
                container.Register<IFoo, ThirdFoo>().Named("third");

                var all = container.ResolveAll<IFoo>();
                Assert.Equal(3, all.Count());
                // Counting twice shows that the returned sequence can be enumerated again with the
                // same result.
                Assert.Equal(3, all.Count());
                Assert.Equal(3, container.ResolveAll<IFoo>().Count());

                // Each collection shape receives all three registrations, the named one included.
                var consumer = container.Resolve<CollectionConsumer>();

                Assert.Equal(3, consumer.Array.Length);
                Assert.Equal(3, consumer.Sequence.Count);
                Assert.Equal(3, consumer.List.Count);
            }
        }

        [Fact]
        public void UnregisteredTypesAndLookups()
        {
            using (var container = new Container())
            {
                // The open generic mapping closes for any type argument, e.g. IRepo<int> resolves
                // to Repo<int>.
                container.Register(typeof(IRepo<>), typeof(Repo<>));
                container.Register<IList<string>, List<string>>();

                // An unregistered concrete class resolves, while the unregistered interface below
                // throws a ResolveException naming it.
                Assert.IsType<Foo>(container.Resolve<Foo>());
                Assert.IsType<Repo<int>>(container.Resolve<IRepo<int>>());
                Assert.IsType<List<string>>(container.Resolve<IList<string>>());
                Assert.Single(container.ResolveAll<IList<string>>());

                var error = Assert.Throws<ResolveException>(() => container.Resolve<IFoo>());
                Assert.Contains(typeof(IFoo).FullName, error.Message);

                // CanResolve accepts an unregistered concrete type. IsRegistered sees
                // IRepo<string> only through the open generic mapping.
                Assert.True(container.CanResolve<Foo>());
                Assert.False(container.CanResolve<IFoo>());
                Assert.False(container.IsRegistered<IFoo>());
                Assert.True(container.IsRegistered<IRepo<string>>());
                // Both TryResolve forms report a missing service without throwing: one returns
                // null and the other returns false.
                Assert.Null(container.TryResolve<IFoo>());
                Assert.False(container.TryResolve<IFoo>("missing", out IFoo named));
            }
        }

        [Fact]
        public void PropertiesAreInjectedInOrderAndExecuteMethodsRunAfterThem()
        {
            using (var container = new Container())
            {
                container.Register<IFoo, Foo>();

                var injected = container.Resolve<Injected>();

                // Properties go first by Inject order (First 1, Second 2), then execute methods by
                // Execute order (Early 1, Last 2).
                Assert.Equal(new[] { "First", "Second", "Early:2", "Last" }, injected.Order);
                Assert.Null(injected.Ignored);
                Assert.NotNull(injected.PrivatelySet);

                var existing = new Injected();
                container.Inject(existing);
                // Inject on an existing instance sets the properties but runs no execute methods.
                Assert.Equal(new[] { "First", "Second" }, existing.Order);

                var exploding = new WithExploding();
                Assert.Throws<ResolveException>(() => container.Inject(exploding));
                // TryInject does not let the failure escape and leaves the property null.
                container.TryInject(exploding);
                Assert.Null(exploding.Exploding);
            }
        }

        [Fact]
        public void ScopesKeepTheirInstances()
        {
            using (var container = new Container())
            {
                container.Register<Foo>();
                container.Register<Tracked>().Scope<Singleton>();
                // PerThread keeps one instance per thread. Hybrid, outside a web request, also
                // differs per thread, as the second thread shows.
                container.Register<IFoo, OtherFoo>().Scope(Scopes.PerThread());
                container.Register<IFoo, ThirdFoo>().Named("hybrid").Scope<Hybrid>();

                Assert.NotSame(container.Resolve<Foo>(), container.Resolve<Foo>());

                var tracked = container.Resolve<Tracked>();
                Assert.Same(tracked, container.Resolve<Tracked>());

                var perThread = container.Resolve<IFoo>();
                var hybrid = container.Resolve<IFoo>("hybrid");
                Assert.Same(perThread, container.Resolve<IFoo>());
                Assert.Same(hybrid, container.Resolve<IFoo>("hybrid"));

                IFoo otherThread = null, otherHybrid = null;
                var thread = new Thread(() =>
                {
                    otherThread = container.Resolve<IFoo>();
                    otherHybrid = container.Resolve<IFoo>("hybrid");
                });
                thread.Start();
                thread.Join();

                Assert.NotSame(perThread, otherThread);
                Assert.NotSame(hybrid, otherHybrid);

                // Disposing the container disposes the singleton Tracked it created.
                container.Dispose();
                Assert.True(tracked.Disposed);
            }
        }

        [Fact]
        public void WebRequestScopesKeepOneInstanceWithinARequest()
        {
            try
            {
                using (var container = new Container())
                {
                    // PerWebRequest keeps one instance per HttpContext. Hybrid gives a different
                    // instance inside a request than outside it, and a new one for each request.
                    container.Register<Foo>().Scope<PerWebRequest>();
                    container.Register<IFoo, Foo>().Scope<Hybrid>();
                    var outside = container.Resolve<IFoo>();

                    HttpContext.Current = NewRequest();
                    var first = container.Resolve<Foo>();
                    var hybrid = container.Resolve<IFoo>();
                    Assert.Same(first, container.Resolve<Foo>());
                    Assert.Same(hybrid, container.Resolve<IFoo>());
                    Assert.NotSame(outside, hybrid);

                    HttpContext.Current = NewRequest();
                    Assert.NotSame(first, container.Resolve<Foo>());
                    Assert.NotSame(hybrid, container.Resolve<IFoo>());
                }
            }
            finally
            {
                // Resets the static HttpContext.Current so other tests run outside a request.
                HttpContext.Current = null;
            }
        }

        [Fact]
        public void DefaultScopeSettingAppliesToLaterRegistrations()
        {
            using (var container = new Container())
            {
                // The default scope applies to registrations made after it is set, so Foo becomes
                // a singleton.
                container.Setting.DefaultScope<Singleton>();
                container.Register<Foo>();

                Assert.Same(container.Resolve<Foo>(), container.Resolve<Foo>());
            }
        }

        [Fact]
        public void ChildResolvesThroughItsParentAndIsDisposedWithIt()
        {
            var tracked = new Tracked();
            var parent = new Container();
            parent.Register<IFoo, Foo>();

            // The child and the grandchild resolve IFoo through the parent. The parent does not
            // see the child's registration. Disposing the parent disposes the child's owned
            // instance.
            var child = parent.CreateChild();
            child.Register(tracked).ContainerOwned();

            Assert.IsType<Foo>(child.CreateChild().Resolve<IFoo>());
            Assert.IsType<Foo>(child.Resolve<IFoo>());
            Assert.False(parent.IsRegistered<Tracked>());

            parent.Dispose();
            Assert.True(tracked.Disposed);
        }

        [Fact]
        public void ErrorPaths()
        {
            using (var container = new Container())
            {
                // Null and blank arguments fail with the messages and parameter name the checks
                // give.
                var nullError = Assert.Throws<ArgumentNullException>(() => container.Resolve(null));
                Assert.StartsWith("Cannot be null.", nullError.Message);
                Assert.Equal("serviceType", nullError.ParamName);

                var blankError = Assert.Throws<ArgumentException>(() => container.Resolve<IFoo>(" "));
                Assert.StartsWith("Cannot be blank.", blankError.Message);

                // A registration cannot be both named and default.
                var defaultError = Assert.Throws<ArgumentException>(() => container.Register<IFoo, Foo>().Named("a").AsDefault());
                Assert.StartsWith("Cannot set IsDefault to true when Name is not blank.", defaultError.Message);

                var constructorError = Assert.Throws<ArgumentException>(() => container.Resolve<NoUsableConstructor>());
                Assert.Contains(typeof(NoUsableConstructor).FullName, constructorError.Message);
            }

            // A ServiceCatalog used directly rejects a second registration of the same service
            // type under the same name.
            var catalog = new ServiceCatalog();
            catalog.Register(new ExternallyCreatedServiceRegistration(typeof(IFoo), new Foo()) { Name = "a" });
            var duplicateError = Assert.Throws<InvalidOperationException>(
                () => catalog.Register(new ExternallyCreatedServiceRegistration(typeof(IFoo), new OtherFoo()) { Name = "a" }));
            Assert.Equal("The service name 'a' is already registered.", duplicateError.Message);
        }

        private static HttpContext NewRequest()
        {
            // Builds a request for the root URL with empty file and query and a response writing
            // to a StringWriter, enough for HttpContext.Current.
            return new HttpContext(new HttpRequest(string.Empty, "http://localhost/", string.Empty), new HttpResponse(new StringWriter()));
        }
    }
}
