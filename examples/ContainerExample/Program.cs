/*
 * Registers an unnamed and a "french" greeter plus a singleton clock, resolves Welcome, and prints
 * how the container filled it. The constructor parameter gets the unnamed mapping, the
 * [Inject("french")] property the named one, the [Inject] property the clock, and the [Execute]
 * method runs once both greeters are set.
 */
namespace ContainerExample
{
    using System;
    using Telerik.DependencyInjection;

    public interface IGreeter
    {
        string Greet(string name);
    }

    public class EnglishGreeter : IGreeter
    {
        public string Greet(string name)
        {
            return "Hello, " + name;
        }
    }

    public class FrenchGreeter : IGreeter
    {
        public string Greet(string name)
        {
            return "Bonjour, " + name;
        }
    }

    public class Clock
    {
        public DateTime Started { get; } = DateTime.Now;
    }

    public class Welcome
    {
        public Welcome(IGreeter greeter)
        {
            this.Greeter = greeter;
        }

        public IGreeter Greeter { get; private set; }

        [Inject("french")]
        public IGreeter SecondGreeter { get; set; }

        [Inject]
        public Clock Clock { get; set; }

        public string Text { get; private set; }

        [Execute]
        public void Prepare()
        {
            // Needs both Greeter and SecondGreeter already set, which holds because the execute
            // method runs after construction and property injection.
            this.Text = this.Greeter.Greet("world") + " / " + this.SecondGreeter.Greet("monde");
        }
    }

    public static class Program
    {
        public static void Main()
        {
            using (var container = new Container())
            {
                // A mapping, a named service and a singleton.
                container.Register<IGreeter, EnglishGreeter>();
                container.Register<IGreeter, FrenchGreeter>().Named("french");
                container.Register<Clock>().Scope<Singleton>();

                var welcome = container.Resolve<Welcome>();

                Console.WriteLine("constructor argument: " + welcome.Greeter.GetType().Name);
                Console.WriteLine("[Inject] property: " + welcome.SecondGreeter.GetType().Name);
                Console.WriteLine("[Execute] call: " + welcome.Text);
                // Prints True because the Clock registration is a singleton, so the injected
                // property and this later Resolve get one instance.
                Console.WriteLine("singleton shared: " + ReferenceEquals(welcome.Clock, container.Resolve<Clock>()));
            }
        }
    }
}
