/*
 * Builds a dictionary key from a type handle and named constructor arguments, so two requests for
 * the same type with equal argument values compare equal and hash alike. The hash is computed once
 * in the constructor, and equality compares handles, counts and each value with object.Equals. The
 * class is also its own IEqualityComparer, so one instance can serve as the comparer for a
 * dictionary of these keys.
 */
using System;
using System.Collections.Generic;
using Telerik.DependencyInjection.Extension;

namespace Telerik.DependencyInjection.Infrastructure
{
    public class ConstructorInvokerManagerCacheKey : IEqualityComparer<ConstructorInvokerManagerCacheKey>
    {
        private readonly int hashCode;

        public ConstructorInvokerManagerCacheKey(Type type, IDictionary<string, object> arguments)
        {
            Invariant.IsNotNull(type, "type");

            TypeHandle = type.TypeHandle;
            // A null argument set becomes an empty dictionary, so keys built with null and with no
            // arguments are equal.
            Arguments = arguments ?? new Dictionary<string, object>();

            // Fixed here, so the Arguments dictionary must not change afterwards or the stored
            // hash stops agreeing with Equals.
            hashCode = CalaculateHashCode();
        }

        public RuntimeTypeHandle TypeHandle { get; private set; }

        public IDictionary<string, object> Arguments { get; private set; }

        public override bool Equals(object obj)
        {
            return Equals(this, obj as ConstructorInvokerManagerCacheKey);
        }

        /// <summary>
        /// Two nulls are equal and one null is not; otherwise handles and counts must match and
        /// each key of x must be in y with an equal value, which with equal counts makes the key
        /// sets identical.
        /// </summary>
        public bool Equals(ConstructorInvokerManagerCacheKey x, ConstructorInvokerManagerCacheKey y)
        {
            if (object.Equals(null, x) && object.Equals(null, y))
                return true;

            if (object.Equals(null, x) || object.Equals(null, y))
                return false;

            if (!x.TypeHandle.Equals(y.TypeHandle))
                return false;

            if (x.Arguments.Count != y.Arguments.Count)
                return false;

            foreach (var item in x.Arguments.Keys)
            {
                if (!y.Arguments.ContainsKey(item))
                    return false;

                if (!object.Equals(x.Arguments[item], y.Arguments[item]))
                    return false;
            }

            return true;
        }

        public override int GetHashCode()
        {
            return hashCode;
        }

        public int GetHashCode(ConstructorInvokerManagerCacheKey obj)
        {
            return obj.GetHashCode();
        }

        private int CalaculateHashCode()
        {
            // XOR makes the hash independent of enumeration order, so {a=1, b=2} and {b=2, a=1}
            // hash alike; null values contribute nothing.
            var hash = TypeHandle.GetHashCode();

            if (!Arguments.IsEmpty())
            {
                foreach (var item in Arguments)
                {
                    hash ^= item.Key.GetHashCode();

                    if (item.Value != null)
                        hash ^= item.Value.GetHashCode();
                }
            }

            return hash;
        }
    }
}
