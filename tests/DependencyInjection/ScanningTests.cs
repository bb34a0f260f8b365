/*
 * Supplies modules, convention targets and mapping targets in separate namespaces, so each scan
 * can be filtered by namespace, and tests how the container loads modules and registers scanned
 * types. LoadAll discovers and runs modules, and Load runs the module instances it is given.
 * RegisterAll maps each scanned type, with an optional callback per mapping that can rename,
 * scope, ignore, configure or decorate it.
 */
namespace Telerik.Tests.DependencyInjection.Modules
{
    using Telerik.DependencyInjection;

    public interface IAlpha
    {
    }

    public class Alpha : IAlpha
    {
    }

    public class AlphaModule : IModule
    {
        public void Load(IServiceContainer container)
        {
            container.Register<IAlpha, Alpha>();
        }
    }

    public class BetaModule : IModule
    {
        public void Load(IServiceContainer container)
        {
            container.Register<Alpha>().Named("beta");
        }
    }

    /// <summary>
    /// Its only constructor takes a string. The scan-based test expects LoadAll not to run this
    /// module, while passing an instance to Load does run it.
    /// </summary>
    public class ModuleWithArgument : IModule
    {
        public ModuleWithArgument(string name)
        {
        }

        public void Load(IServiceContainer container)
        {
            container.Register<Alpha>().Named("argument");
        }
    }
}

namespace Telerik.Tests.DependencyInjection.Conventions
{
    /// <summary>
    /// Two implementations of INamingService let the convention test check which one becomes the
    /// default while both stay resolvable.
    /// </summary>
    public interface INamingService
    {
    }

    public class OtherNamingService : INamingService
    {
    }

    public class NamingService : INamingService
    {
    }

    public abstract class HandlerBase
    {
    }

    public class Handler : HandlerBase
    {
    }
}

namespace Telerik.Tests.DependencyInjection.Mappings
{
    /// <summary>
    /// Each type here is the target of one branch of the mapping callback in
    /// MappingCallbackShapesWhatIsRegistered.
    /// </summary>
    public interface IIgnored
    {
    }

    public class Ignored : IIgnored
    {
    }

    public interface IGadget
    {
    }

    public class Gadget : IGadget
    {
    }

    public interface IShared
    {
    }

    public class Shared : IShared
    {
    }

    public interface IPriced
    {
        int Price { get; }
    }

    /// <summary>
    /// Price comes only from the constructor, so its value shows which constructor argument the
    /// mapping supplied.
    /// </summary>
    public class PricedItem : IPriced
    {
        public PricedItem(int price)
        {
            this.Price = price;
        }

        public int Price { get; }
    }

    public interface ICounted
    {
    }

    public class Counted : ICounted
    {
    }

    public interface IMessage
    {
        string Text { get; }
    }

    public class Message : IMessage
    {
        public string Text
        {
            get { return "hello"; }
        }
    }
}

namespace Telerik.Tests.DependencyInjection
{
    using System.Linq;
    using Telerik.DependencyInjection;
    using Telerik.Tests.DependencyInjection.Conventions;
    using Telerik.Tests.DependencyInjection.Mappings;
    using Telerik.Tests.DependencyInjection.Modules;
    using Xunit;

    /// <summary>
    /// Decorator that forwards Text to the wrapped message and upper-cases it with the invariant
    /// culture, so hello becomes HELLO.
    /// </summary>
    public class LoudMessage : IMessage
    {
        private readonly IMessage inner;

        public LoudMessage(IMessage inner)
        {
            this.inner = inner;
        }

        public string Text
        {
            get { return this.inner.Text.ToUpperInvariant(); }
        }
    }

    public class ScanningTests
    {
        [Fact]
        public void LoadAllLoadsTheModulesFound()
        {
            using (var container = new Container())
            {
                // The namespace filter also finds ModuleWithArgument, but the test expects it not
                // to run; its constructor needs a string.
                container.LoadAll(s => s.Add(typeof(AlphaModule).Assembly).Include(type => type.Namespace == typeof(AlphaModule).Namespace).Scan());

                Assert.IsType<Alpha>(container.Resolve<IAlpha>());
                Assert.True(container.IsRegistered<Alpha>("beta"));
                Assert.False(container.IsRegistered<Alpha>("argument"));
            }

            using (var container = new Container())
            {
                // BetaModule is both included and excluded, and the assertions expect the
                // exclusion to win, so only AlphaModule registers.
                container.LoadAll(s => s.Add(typeof(AlphaModule).Assembly).Include(typeof(AlphaModule), typeof(BetaModule)).Exclude(typeof(BetaModule)).Scan());

                Assert.True(container.IsRegistered<IAlpha>());
                Assert.False(container.IsRegistered<Alpha>("beta"));
            }

            using (var container = new Container())
            {
                container.Load(new BetaModule(), new ModuleWithArgument("given"));

                Assert.True(container.IsRegistered<Alpha>("beta"));
                Assert.True(container.IsRegistered<Alpha>("argument"));
            }
        }

        [Fact]
        public void RegisterAllMapsByTheDefaultConventions()
        {
            using (var container = new Container())
            {
                // An empty mapping callback leaves every mapping at the default conventions.
                container.RegisterAll(s => s.Add(typeof(NamingService).Assembly).Include(type => type.Namespace == typeof(NamingService).Namespace).Scan(m => { }));

                // Both naming services are registered, yet the unnamed resolve is expected to give
                // NamingService. The abstract HandlerBase maps to its concrete subclass Handler.
                Assert.IsType<NamingService>(container.Resolve<INamingService>());
                Assert.Equal(2, container.ResolveAll<INamingService>().Count());
                Assert.IsType<Handler>(container.Resolve<HandlerBase>());
            }
        }

        [Fact]
        public void MappingCallbackShapesWhatIsRegistered()
        {
            var created = 0;
            var activated = 0;

            using (var container = new Container())
            {
                // The callback runs once per discovered mapping. Each branch changes one type's
                // registration, and the other types keep the defaults.
                container.RegisterAll(s => s.Add(typeof(Gadget).Assembly).Include(type => type.Namespace == typeof(Gadget).Namespace).Scan(m =>
                {
                    if (m.ImplementationType == typeof(Ignored))
                    {
                        m.Ignore();
                    }
                    else if (m.ImplementationType == typeof(Gadget))
                    {
                        // Naming replaces the unnamed registration, so IGadget resolves only by
                        // the name gadget.
                        m.Named("gadget");
                    }
                    else if (m.ImplementationType == typeof(Shared))
                    {
                        m.Scope<Singleton>();
                    }
                    else if (m.ImplementationType == typeof(PricedItem))
                    {
                        m.ConstructorArguments(new { price = 7 });
                    }
                    else if (m.ImplementationType == typeof(Counted))
                    {
                        // Both callbacks run on every resolve, so two resolves give created 2 and
                        // activated 2.
                        m.OnCreate<ICounted>((r, c) => created++).OnActivate<ICounted>((r, c) => activated++);
                    }
                    else if (m.ImplementationType == typeof(Message))
                    {
                        // The factory receives the built Message and returns the wrapper, so
                        // resolving IMessage yields a LoudMessage.
                        m.DecorateWith<IMessage>((r, message) => new LoudMessage(message));
                    }
                }));

                // Ignored types are not registered under their interface.
                Assert.False(container.IsRegistered<IIgnored>());
                Assert.False(container.IsRegistered<IGadget>());
                Assert.IsType<Gadget>(container.Resolve<IGadget>("gadget"));
                // Singleton scope makes both resolves return the same instance.
                Assert.Same(container.Resolve<IShared>(), container.Resolve<IShared>());
                Assert.Equal(7, container.Resolve<IPriced>().Price);

                container.Resolve<ICounted>();
                container.Resolve<ICounted>();
                Assert.Equal(2, created);
                Assert.Equal(2, activated);

                var decorated = container.Resolve<IMessage>();
                Assert.IsType<LoudMessage>(decorated);
                Assert.Equal("HELLO", decorated.Text);
            }
        }
    }
}
