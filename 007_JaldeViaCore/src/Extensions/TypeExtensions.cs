/*
 * Tests whether a type or any of its base classes equals, or is assignable to, a given type,
 * comparing generic types by their open definitions.
 */
using System;

namespace JaldeVia.Core.Extensions
{
    public static class TypeExtensions
    {
        public static bool IsSubclassOfRawGeneric(this Type toCheck, Type baseType)
        {
            while (toCheck != typeof(object))
            {
                // For example, List<int> is compared as List<>, so checking it against
                // typeof(List<>) returns true.
                var cur = toCheck.IsGenericType ? toCheck.GetGenericTypeDefinition() : toCheck;
                if (baseType == cur || baseType.IsAssignableFrom(cur))
                {
                    return true;
                }

                toCheck = toCheck.BaseType;

                if (toCheck == null)
                {
                    return false;
                }
            }

            return false;
        }
    }
}
