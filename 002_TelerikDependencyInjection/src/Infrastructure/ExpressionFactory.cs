/*
 * Builds compiled delegates that create objects and inject their dependencies, turning
 * constructors, property setters and methods into expression trees that call the resolver. For
 * each parameter, or for the property type, the public methods choose one source. The source is
 * either an explicit argument, a registered service with an optional name, all resolved instances
 * of an enumerable's element type, or a concrete type that can be created directly. If no source
 * applies, they throw ArgumentException. Every generated lambda shares the same static resolver
 * and instance parameters. The generic Resolve and ResolveAll methods are looked up once, when the
 * class is initialized. When the container has interceptors, the constructor invoker creates a
 * proxy instead of using a new expression.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using Telerik.DependencyInjection.Extension;
using Telerik.DynamicProxy;
using Telerik.DynamicProxy.Abstraction;

namespace Telerik.DependencyInjection.Infrastructure
{
    /// <summary>
    /// Represents a factory class for creating expressions.
    /// </summary>
    internal static class ExpressionFactory
    {
        /// <summary>
        /// Static initializers run in textual order, so this field and isMatching must stay above
        /// the three method fields that filter them.
        /// </summary>
        private static readonly IEnumerable<MethodInfo> typeResolverMethods = BuildTypeResolverMethods();

        /// <summary>
        /// Matches a generic method named Resolve that has the given number of parameters. This
        /// tells Resolve&lt;T&gt;() (0 parameters) apart from Resolve&lt;T&gt;(string) (1
        /// parameter).
        /// </summary>
        private static readonly Func<MethodInfo, int, bool> isMatching =
            (method, parameterCount) => method.Name.Equals("Resolve") &&
                                        method.IsGenericMethod &&
                                        method.GetParameters().Length == parameterCount;

        /// <summary>
        /// Single throws during type initialization unless exactly one parameterless generic
        /// Resolve exists on the resolver type.
        /// </summary>
        private static readonly MethodInfo unnamedResolveMethod =
            typeResolverMethods.Single(method => isMatching(method, 0));

        /// <summary>
        /// The single parameter must also be a string, so a one-parameter generic Resolve that
        /// takes some other parameter type is not picked.
        /// </summary>
        private static readonly MethodInfo namedResolveMethod =
            typeResolverMethods.Single(
                method => isMatching(method, 1) &&
                          method.GetParameters().First().ParameterType == KnownTypes.StringType);

        /// <summary>
        /// Any generic ResolveAll qualifies, whatever its parameters, but Single still demands
        /// exactly one.
        /// </summary>
        private static readonly MethodInfo resolveAllMethod =
            typeResolverMethods.Single(method => method.Name.Equals("ResolveAll") && method.IsGenericMethod);

        /// <summary>
        /// The resolver parameter of every compiled lambda. Expression parameters bind by
        /// reference, so the bodies and the lambda declarations must use this same instance.
        /// </summary>
        private static readonly ParameterExpression containerExpression =
            Expression.Parameter(KnownTypes.TypeResolverType, "r");

        /// <summary>
        /// The target-object parameter for the property and method invokers. It is typed as object
        /// and converted to the member's declaring type inside each body.
        /// </summary>
        private static readonly ParameterExpression instanceExpression =
            Expression.Parameter(KnownTypes.ObjectType, "x");

        /// <summary>
        /// Creates a instance of constructor.
        /// </summary>
        /// <param name="constructor">The constructor infos.</param>
        /// <param name="arguments">The explicit constructor arguments by parameter name.</param>
        /// <param name="container">The container lookup.</param>
        /// <returns>An instance of <see cref="Func{T, TResult}"/>.</returns>
        public static Func<IServiceResolver, object> CreateConstructorInvoker(
            ConstructorInfo constructor,
            IDictionary<string, object> arguments,
            IContainer container)
        {
            // Each constructor parameter becomes one expression in ctorParams, at the same index.
            var parameters = constructor.GetParameters();
            var ctorParams = new Expression[parameters.Length];

            for (var index = 0; index < parameters.Length; index++)
            {
                var parameter = parameters[index];
                var parameterType = parameter.ParameterType;
                var parameterName = parameter.Name;
                Expression param = null;

                // Set arguments first
                if (!arguments.IsNullOrEmpty() && arguments.ContainsKey(parameterName))
                {
                    // Explicit arguments take priority over the container. The value is embedded
                    // as a constant, so every call of the invoker passes that same object.
                    // Expression.Constant throws if the value cannot be assigned to the parameter
                    // type.
                    param = Expression.Constant(arguments[parameterName], parameterType);
                }
                else
                {
                    // A blank name selects the unnamed registration check, and a non-blank name
                    // selects the named check.
                    var name = parameter.GetServiceName();

                    // Only the registration that matches the name is consulted. For example, a
                    // parameter named "db" is not satisfied by an unnamed registration of its
                    // type, although it may still be created directly further down.
                    if (((name.IsEmpty() && container.IsRegistered(parameterType)) ||
                         (!name.IsEmpty() && container.IsRegistered(parameterType, name))))
                    {
                        // Found registered service
                        param = BuildResolve(parameterType, name);
                    }
                    else
                    {
                        // When no registration matches, an enumerable parameter such as
                        // IEnumerable<IFoo> gets every resolved IFoo, but only if IFoo is
                        // registered or can be created.
                        var elementType = parameterType.TryGetEnumerableElementType();

                        if (elementType != null)
                        {
                            if ((container.IsRegistered(elementType) || elementType.CanCreate()))
                            {
                                param = BuildConvertedResolveAll(parameterType, elementType);
                            }
                        }
                        else if (parameterType.CanCreate())
                        {
                            // If parameter type is a concrete type, resolve it.
                            param = BuildResolve(parameterType, name);
                        }
                    }
                }

                // No source fits this parameter, so the constructor cannot be satisfied. The
                // message names both the constructor and the parameter.
                if (param == null)
                {
                    throw new ArgumentException(
                        ExceptionMessageFormatter.FormatMethod(constructor, parameter),
                        "constructor");
                }

                ctorParams[index] = param;
            }

            Func<IServiceResolver, object> invoker;

            // With interceptors, each argument expression is boxed to object and wrapped in its
            // own resolver delegate. Those delegates are handed to CreateWithProxy instead of
            // building a new expression.
            if (container.Interceptors != null && container.Interceptors.Any())
            {
                invoker = CreateWithProxy(
                    constructor.DeclaringType,
                    container.Interceptors,
                    ctorParams.Select(e => Expression.Lambda<Func<IServiceResolver, object>>(
                        Expression.Convert(e, typeof(object)), 
                        containerExpression).Compile()));
            }
            else
            {
                // Without interceptors, one new expression is compiled. Resolve calls inside it
                // run again each time the invoker is called.
                var newExpression = Expression.New(constructor, ctorParams);

                invoker = Expression.Lambda<Func<IServiceResolver, object>>(
                    newExpression,
                    containerExpression).Compile();
            }

            return invoker;
        }

        /// <summary>
        /// Creates the property invoker.
        /// </summary>
        /// <param name="property">The property.</param>
        /// <param name="container">The container.</param>
        /// <returns>An instance of <see cref="Action{T, TResult}"/>.</returns>
        public static Action<IServiceResolver, object> CreatePropertyInvoker(
            PropertyInfo property,
            IContainer container)
        {
            // The property is filled from the same sources as a constructor parameter, except
            // explicit arguments.
            var propertyType = property.PropertyType;
            var name = property.GetServiceName();
            Expression body = null;

            if (((name.IsEmpty() && container.IsRegistered(propertyType)) ||
                 (!name.IsEmpty() && container.IsRegistered(propertyType, name))))
            {
                // Found registered service
                var resolvedType = BuildResolve(propertyType, name);
                // GetSetMethod(true) also returns a non-public setter. For a property with no
                // setter it returns null, and Expression.Call then throws.
                body = Expression.Call(
                    Expression.Convert(instanceExpression, property.DeclaringType),
                    property.GetSetMethod(true),
                    resolvedType);
            }

            else
            {
                var elementType = propertyType.TryGetEnumerableElementType();
                // Unlike the constructor and method paths, this enumerable case asks
                // container.CanResolve for the element type, instead of IsRegistered or CanCreate.
                if (elementType != null && container.CanResolve(elementType))
                {
                    var converted = BuildConvertedResolveAll(propertyType, elementType);
                    body = Expression.Call(
                        Expression.Convert(instanceExpression, property.DeclaringType),
                        property.GetSetMethod(true),
                        converted);
                }
                else if (propertyType.CanCreate())
                {
                    // If property type is a concrete type, resolve it.
                    var resolvedType = BuildResolve(propertyType, name);
                    body = Expression.Call(
                        Expression.Convert(instanceExpression, property.DeclaringType),
                        property.GetSetMethod(true),
                        resolvedType);
                }
            }

            // None of the three sources applied to the property type.
            if (body == null)
            {
                throw new ArgumentException(
                    ExceptionMessageFormatter.FormatProperty(property),
                    "property");
            }

            // The delegate takes the resolver first and the target instance second, in the order
            // of the shared parameters.
            var lambda = Expression.Lambda<Action<IServiceResolver, object>>(body, containerExpression, instanceExpression);

            return lambda.Compile();
        }

        /// <summary>
        /// Creates the method invoker.
        /// </summary>
        /// <param name="method">The method info.</param>
        /// <param name="container">The container lookup.</param>
        /// <returns>An instance of <see cref="Action{T, TResult}"/>.</returns>
        public static Action<IServiceResolver, object> CreateMethodInvoker(MethodInfo method, IContainer container)
        {
            // Parameters are chosen exactly as for a constructor, but explicit arguments are not
            // supported here.
            var parameters = method.GetParameters();
            var injectParams = new Expression[parameters.Length];

            for (var index = 0; index < parameters.Length; index++)
            {
                var parameter = parameters[index];
                var parameterType = parameter.ParameterType;
                var name = parameter.GetServiceName();
                Expression param = null;

                if (((name.IsEmpty() && container.IsRegistered(parameterType)) ||
                     (!name.IsEmpty() && container.IsRegistered(parameterType, name))))
                {
                    // Found registered service
                    param = BuildResolve(parameterType, name);
                }
                else
                {
                    var elementType = parameterType.TryGetEnumerableElementType();

                    if (elementType != null)
                    {
                        if ((container.IsRegistered(elementType) || elementType.CanCreate()))
                        {
                            param = BuildConvertedResolveAll(parameterType, elementType);
                        }
                    }
                    else if (parameterType.CanCreate())
                    {
                        // If parameter type is a concrete type, resolve it.
                        param = BuildResolve(parameterType, name);
                    }
                }

                // One parameter that cannot be satisfied rejects the whole method, with the method
                // and parameter named in the message.
                if (param == null)
                {
                    throw new ArgumentException(
                        ExceptionMessageFormatter.FormatMethod(method, parameter), 
                        "method");
                }

                injectParams[index] = param;
            }

            // The method is called on the instance after it is cast to the declaring type. Because
            // the lambda is an Action, any return value is discarded.
            var body = Expression.Call(
                Expression.Convert(instanceExpression, method.DeclaringType), 
                method, 
                injectParams);

            var lambda = Expression.Lambda<Action<IServiceResolver, object>>(body, containerExpression, instanceExpression);

            return lambda.Compile();
        }

        private static Func<IServiceResolver, object> CreateWithProxy(
            Type target, 
            IEnumerable<IInterceptor> interceptors, 
            IEnumerable<Func<IServiceResolver, object>> ctorExpressions)
        {
            // A new proxy of the target type is created on every call of the returned delegate,
            // and every interceptor is registered on its settings.
            Func<IServiceResolver, object> invoker = resolver => Proxy.Create(target, settings =>
            {
                interceptors.Each(interceptor => settings.Register(interceptor));

                // The constructor arguments are resolved afresh on each call, in parameter order.
                // When there are none, CallConstructor is not invoked at all.
                if (ctorExpressions != null && ctorExpressions.Any())
                {
                    IList<object> arguments = new List<object>();
                    ctorExpressions.Each(exp => arguments.Add(exp(resolver)));
                    settings.CallConstructor(arguments.ToArray());
                }
            });

            return invoker;
        }

        /// <summary>
        /// A non-blank name produces a call to Resolve&lt;T&gt;(name), and anything else produces
        /// Resolve&lt;T&gt;(). For example, the name "  " counts as blank and resolves the unnamed
        /// service.
        /// </summary>
        [DebuggerStepThrough]
        private static Expression BuildResolve(Type type, string name)
        {
            if (!name.IsEmpty())
            {
                return BuildResolveWithName(type, name);
            }

            return BuildResolveWithoutName(type);
        }

        /// <summary>
        /// The ResolveAll&lt;T&gt;() result is reshaped to fit the target type: ToArray for arrays
        /// and ToList for generic list or collection types. Other types receive the result
        /// unchanged. For example, a Foo[] parameter becomes a ToArray call over
        /// ResolveAll&lt;Foo&gt;().
        /// </summary>
        [DebuggerStepThrough]
        private static Expression BuildConvertedResolveAll(Type type, Type elementType)
        {
            var resolveAllExpression = BuildResolveAll(elementType);
            var converted = resolveAllExpression;

            if (type.IsArray)
            {
                converted = BuildToArray(elementType, resolveAllExpression);
            }
            else if (type.IsGenericListOrCollection(elementType))
            {
                converted = BuildToList(elementType, resolveAllExpression);
            }

            return converted;
        }

        [DebuggerStepThrough]
        private static Expression BuildResolveWithoutName(Type type)
        {            
            // The cached generic definition is closed over the requested type, turning
            // Resolve<T>() into Resolve<IFoo>(), for example, and is called on the resolver
            // parameter.
            var resolveMethod = unnamedResolveMethod.MakeGenericMethod(type);
            return Expression.Call(containerExpression, resolveMethod);
        }

        [DebuggerStepThrough]
        private static Expression BuildResolveWithName(Type type, string name)
        {            
            var resolveMethod = namedResolveMethod.MakeGenericMethod(type);

            // The service name is embedded as a constant argument.
            return Expression.Call(
                containerExpression,
                resolveMethod,
                Expression.Constant(name));
        }

        [DebuggerStepThrough]
        private static Expression BuildResolveAll(Type type)
        {            
            // The local variable hides the static field, so the field is reached through the class
            // name.
            var resolveAllMethod = ExpressionFactory.resolveAllMethod.MakeGenericMethod(type);

            return Expression.Call(containerExpression, resolveAllMethod);
        }

        /// <summary>
        /// Adds converting to array method to an <see cref="Expression"/>.
        /// </summary>
        /// <param name="elementType">The type of array.</param>
        /// <param name="expression">The expression.</param>
        /// <returns>An instance of <see cref="Expression"/>.</returns>
        [DebuggerStepThrough]
        private static Expression BuildToArray(Type elementType, Expression expression)
        {
            return CreateEnumerableMethod("ToArray", elementType, expression);
        }

        /// <summary>
        /// Adds converting to list method to an <see cref="Expression"/>.
        /// </summary>
        /// <param name="elementType">The type of list.</param>
        /// <param name="expression">The expression.</param>
        /// <returns>An instance of <see cref="Expression"/>.</returns>
        [DebuggerStepThrough]
        private static Expression BuildToList(Type elementType, Expression expression)
        {
            return CreateEnumerableMethod("ToList", elementType, expression);
        }

        [DebuggerStepThrough]
        private static Expression CreateEnumerableMethod(string methodName, Type elementType, Expression expression)
        {
            // Gets the element-typed Enumerable method by name and calls it statically, with the
            // expression as its only argument.
            var method = EnumerableMethodFactory.Create(methodName, elementType);

            return Expression.Call(method, expression);
        }

        /// <summary>
        /// Builds type resolver methods.
        /// </summary>
        /// <returns>Instance of <see cref="IEnumerable{T}"/>.</returns>
        [DebuggerStepThrough]
        private static IEnumerable<MethodInfo> BuildTypeResolverMethods()
        {
            // Reads the resolver type's public instance methods once; the static fields above pick
            // the generic resolve methods out of this list.
            return KnownTypes.TypeResolverType.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.InvokeMethod);
        }
    }
}
