/*
 * Adapts a caller-supplied predicate to IMatcher: Matching decides per method by invoking
 * Predicate, so Predicate must be set before Matching is called.
 */
using System;
using System.Linq.Expressions;
using Telerik.DependencyInjection.Abstraction;
using Telerik.DependencyInjection.Extension;
using Telerik.DependencyInjection.Infrastructure;

namespace Telerik.DependencyInjection
{
    public class DelegateBasedMatcher : IMatcher
    {
        public Predicate<System.Reflection.MethodBase> Predicate { get; set; }

        public bool Matching(System.Reflection.MethodBase method)
        {
            return this.Predicate.Invoke(method);
        }
    }
}
