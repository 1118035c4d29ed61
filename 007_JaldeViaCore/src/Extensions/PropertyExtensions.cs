/*
 * Reads property values by reflection, either by name or from a lambda such as x => x.Name. The
 * lambda overload validates the expression, takes the property's name and then defers to the name
 * lookup, so both paths share the same cast and not-found behavior.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace JaldeVia.Core.Extensions
{
    public static class PropertyExtensions
    {
        public static TValue GetPropertyValue<TValue>(this object obj, string propertyName)
        {
            // Searches the runtime type's public properties, so a property declared only on a
            // derived type is still found; the first name match wins.
            var propertyInfo = obj.GetType().GetProperties().FirstOrDefault(x => x.Name == propertyName);

            if (propertyInfo != null)
            {
                // The cast throws InvalidCastException when the stored value is not a TValue.
                return (TValue)propertyInfo.GetValue(obj);
            }

            throw new ArgumentException($"Property {propertyName} not found");
        }


        public static TValue GetPropertyValue<TSource, TValue>(
            this TSource source,
            Expression<Func<TSource, TValue>> expression)
        {
            var memberInfo = GetPropertyInfo(expression);

            return GetPropertyValue<TValue>(source, memberInfo.Name);
        }


        private static PropertyInfo GetPropertyInfo<TSource, TValue>(
            Expression<Func<TSource, TValue>> expression)
        {
            Type type = typeof(TSource);

            // Only a bare member access body passes; a lambda whose body converts or calls
            // something, such as x => (object)x.Id, lands here.
            if (expression.Body is not MemberExpression member)
            {
                throw new ArgumentException($"Expression '{expression}' refers to a method, not a property.");
            }

            if (member.Member is not PropertyInfo propInfo)
            {
                throw new ArgumentException($"Expression '{expression}' refers to a field, not a property.");
            }

            // ReflectedType must be TSource itself or one of its base classes.
            if (type != propInfo.ReflectedType &&
                !type.IsSubclassOf(propInfo.ReflectedType))
            {
                throw new ArgumentException($"Expression '{expression}' refers to a property that is not from type {type}.");
            }

            return propInfo;
        }
    }
}
