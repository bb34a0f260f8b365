/*
 * Raises an EventHandler by calling each subscriber separately, so that an exception from one
 * handler is swallowed and the later handlers still run.
 */
using System;
using System.Linq;

namespace Telerik.DependencyInjection.Extension
{
    internal static class EventHandlerExtensions
    {
        public static void Raise(this EventHandler @event, object sender, EventArgs args)
        {
            var handler = @event;

            // A null delegate means there are no subscribers, so nothing is raised.
            if (handler == null)
                return;

            foreach (EventHandler invocation in handler.GetInvocationList().OfType<EventHandler>())
            {
                try
                {
                    invocation(sender, args);
                }
                catch { }
            }
        }
    }
}
