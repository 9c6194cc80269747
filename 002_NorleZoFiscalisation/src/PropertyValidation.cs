/*
 * Walks the public instance properties of a type through reflection and calls a callback for each
 * property that carries exactly the given required-attribute type. The instance overload can
 * descend into nested class-typed values and into the elements of collection properties, passing
 * the owning object to the callback. The type-only overload descends through property types
 * instead, tracking the types on the current path. In both, nested properties are visited before
 * the attribute check of the property that led to them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reflection;

namespace NorleZo.Fiscalisation
{
    public class PropertyValidation
    {
        /// <summary>
        /// A null objectToCheck is allowed: its properties are still checked and the callback gets
        /// null as the owner, but nothing is descended into.
        /// </summary>
        public static void ProcessRequiredAttributes<RequiredAttributeType>(object objectToCheck, Type t, Action<PropertyInfo, object> action, bool recursive = false) where RequiredAttributeType : RequiredAttribute
        {
            if (t == null)
            {
                throw new ArgumentNullException(nameof(t));
            }
            if (action == null)
            {
                throw new ArgumentNullException(nameof(action));
            }

            foreach (var pInfo in t.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                // Only the non-generic interface has the exact name "ICollection", because generic
                // interface names carry an arity suffix. Each non-null element is walked using its
                // own runtime type.
                if (recursive && objectToCheck != null && pInfo.PropertyType.GetInterfaces().Count(w => w.Name == "ICollection") > 0)
                {
                    var enumerable = (ICollection) pInfo.GetValue(objectToCheck);
                    if (enumerable != null)
                    {
                        foreach (var collectionInstance in enumerable)
                        {
                            if (collectionInstance == null)
                            {
                                continue;
                            }

                            ProcessRequiredAttributes<RequiredAttributeType>(collectionInstance, collectionInstance.GetType(), action, recursive);
                        }
                    }
                }

                // Indexers are skipped because their getters take parameters. A null nested value
                // still gets its attributes reported, with a null owner.
                if (recursive && objectToCheck != null && pInfo.PropertyType.IsClass && !_ExcludedTypes(pInfo.PropertyType) && pInfo.GetMethod.GetParameters().Length == 0)
                {
                    ProcessRequiredAttributes<RequiredAttributeType>(pInfo.GetValue(objectToCheck), pInfo.PropertyType, action, recursive);
                }

                // The exact type comparison means attributes derived from RequiredAttributeType do
                // not match.
                var attribute = pInfo.GetCustomAttributes<RequiredAttributeType>().FirstOrDefault(a => a.GetType() == typeof(RequiredAttributeType));

                if (attribute != null && attribute.GetType() == typeof(RequiredAttributeType))
                {
                    action.Invoke(pInfo, objectToCheck);
                }
            }
        }

        /// <summary>
        /// Type-only walk with no instance: every class-typed property is followed, including
        /// strings, and a type already on the current path is not followed again.
        /// </summary>
        public static void ProcessRequiredAttributes<RequiredAttributeType>(Type t, Action<PropertyInfo> action) where RequiredAttributeType : RequiredAttribute
        {
            if (t == null)
            {
                throw new ArgumentNullException(nameof(t));
            }
            if (action == null)
            {
                throw new ArgumentNullException(nameof(action));
            }

            _ProcessRequiredAttributesInType<RequiredAttributeType>(t, action, new HashSet<Type>());
        }

        private static void _ProcessRequiredAttributesInType<RequiredAttributeType>(Type t, Action<PropertyInfo> action, HashSet<Type> typesOnPath) where RequiredAttributeType : RequiredAttribute
        {
            // The type is added on entry and removed on exit, so the set holds only the current
            // chain and a type reached through another branch is walked again. Example: if A has a
            // B property and B has an A property, the walk goes from A into B, sees A on the path,
            // and stops there.
            typesOnPath.Add(t);

            foreach (var pInfo in t.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (pInfo.PropertyType.IsClass && !typesOnPath.Contains(pInfo.PropertyType))
                {
                    _ProcessRequiredAttributesInType<RequiredAttributeType>(pInfo.PropertyType, action, typesOnPath);
                }

                var attribute = pInfo.GetCustomAttributes<RequiredAttributeType>().FirstOrDefault(a => a.GetType() == typeof(RequiredAttributeType));

                if (attribute != null && attribute.GetType() == typeof(RequiredAttributeType))
                {
                    action.Invoke(pInfo);
                }
            }

            typesOnPath.Remove(t);
        }

        /// <summary>
        /// Returns true for string, decimal and DateTime, which the instance walk never descends
        /// into.
        /// </summary>
        private static bool _ExcludedTypes(Type type)
        {
            if (type == typeof(string))
            {
                return true;
            }

            if (type == typeof(decimal))
            {
                return true;
            }

            if (type == typeof(DateTime))
            {
                return true;
            }

            return false;
        }
    }
}
