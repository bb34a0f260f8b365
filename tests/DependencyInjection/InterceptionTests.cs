/*
 * Checks that a Worker resolved from the container comes back as a generated subtype whose matched
 * methods are wrapped by registered handlers. The test's one log list is registered as an
 * instance, so Worker and RecordingHandler append to the same list. The order of the entries shows
 * which calls were intercepted and when the handlers ran.
 */
namespace Telerik.Tests.DependencyInjection
{
    using System.Collections.Generic;
    using Telerik.DependencyInjection;
    using Telerik.DependencyInjection.Abstraction;
    using Telerik.DynamicProxy.Abstraction;
    using Xunit;

    /// <summary>
    /// Work and Rest are virtual, which lets a generated subtype override them. Each appends its
    /// own name to the injected log.
    /// </summary>
    public class Worker
    {
        public Worker(IFoo foo, List<string> log)
        {
            this.Foo = foo;
            this.Log = log;
        }

        public IFoo Foo { get; }

        public List<string> Log { get; }

        public virtual void Work()
        {
            this.Log.Add("Work");
        }

        public virtual void Rest()
        {
            this.Log.Add("Rest");
        }
    }

    /// <summary>
    /// Adds Pre or Post plus the invoked method's name, so for Work the log gets PreWork before the
    /// body's entry and PostWork after it.
    /// </summary>
    public class RecordingHandler : IInvocationHandler
    {
        private readonly List<string> log;

        public RecordingHandler(List<string> log)
        {
            this.log = log;
        }

        public void PreHandle(IInvocation invocation)
        {
            this.log.Add("Pre" + invocation.Method.Name);
        }

        public void PostHandle(IInvocation invocation)
        {
            this.log.Add("Post" + invocation.Method.Name);
        }
    }

    public class InterceptionTests
    {
        [Fact]
        public void MatchedMethodRunsBetweenTheHandlers()
        {
            var log = new List<string>();

            using (var container = new Container())
            {
                container.Register<IFoo, Foo>();
                // Registering the list instance is what lets Worker's constructor receive the same
                // list that the handler writes to.
                container.Register(log);
                container.Register<Priced>().ConstructorArguments(new { price = 5, label = "five" });
                // Only methods named Work match, so Rest runs without any handler entries.
                container.Intercept(r => new Interceptor
                {
                    Matchers = { new DelegateBasedMatcher { Predicate = method => method.Name == "Work" } },
                    Handlers = { new RecordingHandler(log) }
                });

                var worker = container.Resolve<Worker>();

                // The resolved object is a subtype of Worker, not Worker itself, while Foo is
                // still injected normally.
                Assert.NotEqual(typeof(Worker), worker.GetType());
                Assert.IsAssignableFrom<Foo>(worker.Foo);

                worker.Work();
                worker.Rest();

                // Expected trace: Work yields PreWork, Work, PostWork, and the unmatched Rest adds
                // only Rest.
                Assert.Equal(new[] { "PreWork", "Work", "PostWork", "Rest" }, log);
                Assert.Equal(5, container.Resolve<Priced>().Price);
            }
        }
    }
}
