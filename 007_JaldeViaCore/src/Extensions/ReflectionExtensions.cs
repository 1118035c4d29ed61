/*
 * Builds strongly typed delegates from a MethodInfo at run time, and extracts the MethodInfo from
 * a call lambda.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace JaldeVia.Core.Extensions
{
    public static class ReflectionExtensions
    {
        public static Delegate CreateDelegate(this MethodInfo methodInfo, object target)
        {
            Func<Type[], Type> getType;
            var isAction = methodInfo.ReturnType.Equals(typeof(void));
            // The delegate type is built from the parameter types, plus the return type for
            // non-void methods: a method taking (int, string) and returning bool gives Func<int,
            // string, bool>, and a void one gives Action<int, string>.
            var types = methodInfo.GetParameters().Select(p => p.ParameterType);

            if (isAction)
            {
                getType = Expression.GetActionType;
            }
            else
            {
                getType = Expression.GetFuncType;
                types = types.Concat(new[] { methodInfo.ReturnType });
            }

            if (methodInfo.IsStatic)
            {
                return Delegate.CreateDelegate(getType(types.ToArray()), methodInfo);
            }

            // Instance methods are bound to target by name, so target's type must have a method
            // with that name and matching signature.
            return Delegate.CreateDelegate(getType(types.ToArray()), target, methodInfo.Name);
        }

        public static MethodInfo GetMethodInfo<T>(this Expression<Action<T>> expression)
        {
            // Only a call body such as x => x.Run() is accepted; the outermost call's method is
            // returned, not the methods of calls nested in its arguments.
            if (expression.Body is not MethodCallExpression outermostExpression)
            {
                throw new ArgumentException("Expression is not a method", nameof(expression));
            }

            return outermostExpression.Method;
        }
    }
}
