/*
 * Builds the error messages for a method parameter or a property whose type is not registered. For
 * a method, a readable signature of it is embedded in the message.
 */
using System.Reflection;
using System.Text;
using Telerik.DependencyInjection.Extension;

namespace Telerik.DependencyInjection.Infrastructure
{
    internal static class ExceptionMessageFormatter
    {
        public static string FormatMethod(MethodBase method, ParameterInfo parameter)
        {
            var builder = new StringBuilder();
            var methodInfo = method as MethodInfo;

            // Constructors are ConstructorInfo rather than MethodInfo, so the cast yields null for
            // them and no return type is written.
            if (methodInfo != null && !methodInfo.IsConstructor)
            {
                // Void is written as the keyword "void". Other return types use the short Name, so
                // a generic return type appears with its arity suffix, for example List`1.
                var returnType = (methodInfo.ReturnType == KnownTypes.VoidType) ? "void" : methodInfo.ReturnType.Name;
                builder.Append(returnType + " ");
            }

            builder.Append(method.Name);
            builder.Append("(");

            var parameters = method.GetParameters();

            // Example: a void method Foo(int a, string b) renders as "void Foo(Int32 a, String
            // b)".
            for (var i = 0; i < parameters.Length; i++)
            {
                if (i > 0)
                {
                    builder.Append(", ");
                }

                var p = parameters[i];

                builder.Append(p.ParameterType.Name);
                builder.Append(" ");
                builder.Append(p.Name);
            }

            builder.Append(")");

            // The format arguments are, in order: the parameter's name, its type's short name, the
            // signature, and the declaring type's full name.
            var message = Messages.TheTypeOfParameterOfMethodIsNotRegistered
                .FormatWith(parameter.Name, parameter.ParameterType.Name, builder.ToString(), method.DeclaringType.FullName);

            return message;
        }

        public static string FormatProperty(PropertyInfo property)
        {
            return Messages.ThePropertyOfTypesIsNotRegistered.FormatWith(property.Name, property.PropertyType.Name, property.DeclaringType.FullName);
        }
    }
}
