/*
 * Compares two objects property by property through reflection and reports each difference, either
 * as ObjectComparerResult rows or as ValidationError entries. The two public overloads run the
 * same generic walk and differ only in which private mapper turns a mismatch into an entry. The
 * walk compares simple values directly and descends into dictionaries, sequences and nested
 * objects. A per-thread stack of object pairs keeps nested-object recursion from looping on
 * cycles. A difference inside a nested object also adds an entry for the property that contains
 * it.
 */
using System.Collections;
using System.Reflection;
using NorleZo.Common.Security;
using NorleZo.Common.Validation;

namespace NorleZo.Common.Reflection;

/// <summary>
/// One reported difference. It holds the type's full name, the property name with any suffix such
/// as " Count", and both values as text, where null shows as "NULL".
/// </summary>
public class ObjectComparerResult
{
    public string ObjectType { get; set; }
    public string PropertyName { get; set; }
    public string FirstValue { get; set; }
    public string SecondValue { get; set; }
}

public static class ObjectComparer
{
    /// <summary>
    /// Reference pairs whose nested comparison is in progress on this thread, used as a stack. Each
    /// thread starts with null, so IsBeingCompared creates the list on first use.
    /// </summary>
    [ThreadStatic]
    private static List<KeyValuePair<object, object>> _comparing;
    /// <summary>
    /// Returns true only when no entry was recorded; the walk's own return value is not used. An
    /// exception during the walk is rethrown when throwOnError is set and otherwise yields false,
    /// leaving any entries already added.
    /// </summary>
    public static bool AreObjectsEqual(object objectA, object objectB, List<string> ignoreList, bool truncateDateSeconds, bool throwOnError, out List<ObjectComparerResult> compareResult)
    {
        compareResult = new List<ObjectComparerResult>();
        var mapper = new ObjectComparerResultMapper();
        var success = false;
        try
        {
            AreObjectsEqualInternal(objectA, objectB, ignoreList, truncateDateSeconds, mapper, compareResult);
            success = compareResult.Count == 0;
        }
        catch (Exception )
        {
            if (throwOnError)
            {
                throw;
            }

            success = false;
        }
        return success;
    }

    /// <summary>
    /// Same walk as above, but each mismatch becomes a ValidationError with a message text.
    /// </summary>
    public static bool AreObjectsEqual(object objectA, object objectB, List<string> ignoreList, bool truncateDateSeconds, bool throwOnError, out List<ValidationError> compareResult)
    {
        compareResult = new List<ValidationError>();
        var mapper = new ValidationErrorMapper();
        var success = false;
        try
        {
            AreObjectsEqualInternal(objectA, objectB, ignoreList, truncateDateSeconds, mapper, compareResult);
            success = compareResult.Count == 0;
        }
        catch (Exception )
        {
            if (throwOnError)
            {
                throw;
            }

            success = false;
        }

        return success;
    }

    /// <summary>
    /// objectA's runtime type supplies the PropertyInfo objects that read both sides, so objectB
    /// must be that type or derived from it, or GetValue throws. ignoreList is matched by simple
    /// property name at every nesting level and must not be null.
    /// </summary>
    private static bool AreObjectsEqualInternal<T>(object objectA, object objectB, List<string> ignoreList, bool truncateDateSeconds, IValidationMapper<T> mapper, List<T> compareResult)
    {
        var result = true;

        Type objectType;

        if (objectA != null)
            objectType = objectA.GetType();
        else if (objectB != null)
            objectType = objectB.GetType();
        else
            return true;        //they're both null

        //unequal if one is null
        if (objectA == null || objectB == null)
        {
            // Example: null against a non-null object gives one entry whose first value is "NULL".
            compareResult.Add(mapper.MapNullObjects(objectType, objectA, objectB));
            return false;
        }

        // Only public instance properties with a getter are read; fields and non-public members
        // are never compared.
        foreach (var propertyInfo in objectType.GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.CanRead && !ignoreList.Contains(p.Name)))
        {
            var valueA = propertyInfo.GetValue(objectA, null);
            var valueB = propertyInfo.GetValue(objectB, null);

            //treat both nulls as equal
            if (valueA == null || valueB == null)
            {
                if (valueA != null || valueB != null)
                {
                    compareResult.Add(mapper.Map(objectType, propertyInfo, valueA, valueB));
                    result = false;
                }
                else
                    result = true;              //both null
            }

            //directly compare value types
            else if (CanDirectlyCompare(valueA))
            {
                // Strings, enums, primitives and other structs land here, because
                // CanDirectlyCompare accepts any IComparable or value type. Strings are therefore
                // compared whole and never reach the IEnumerable branch.
                if (!AreValuesEqual(valueA, valueB, truncateDateSeconds))
                {
                    compareResult.Add(mapper.Map(objectType, propertyInfo, valueA, valueB));
                    result = false;
                }
            }
            else if (typeof(IDictionary).IsAssignableFrom(propertyInfo.PropertyType))
                result = CompareDictionaries(ignoreList, truncateDateSeconds, mapper, compareResult, objectType, propertyInfo, valueA, valueB);
            else if (typeof(IEnumerable).IsAssignableFrom(propertyInfo.PropertyType))
                result = CompareEnumerables(ignoreList, truncateDateSeconds, mapper, compareResult, objectType, propertyInfo, valueA, valueB);
            //if we reach this point, we know valueA and valueB are both classes
            else if (propertyInfo.PropertyType.IsClass || propertyInfo.PropertyType.IsInterface)
            {
                // This exact pair of references is already being compared further up, so it is
                // skipped and counted as equal rather than recursed into forever.
                if (IsBeingCompared(valueA, valueB))
                    continue;
                // The pop in finally keeps an exception in the nested walk from leaving a stale
                // pair that would make later comparisons on this thread skip it.
                _comparing.Add(new KeyValuePair<object, object>(valueA, valueB));
                try
                {
                    if (!AreObjectsEqualInternal(valueA, valueB, ignoreList, truncateDateSeconds, mapper, compareResult))
                    {
                        // The nested walk has already added entries for inner differences; this
                        // extra entry marks the property and holds the text of the two parent
                        // objects, not the property values.
                        compareResult.Add(mapper.Map(objectType, propertyInfo, objectA, objectB));
                        result = false;
                    }
                }
                finally
                {
                    _comparing.RemoveAt(_comparing.Count - 1);
                }
            }
            else
            {
                //unknown, just compare
                compareResult.Add(mapper.Map(objectType, propertyInfo, objectA, objectB));
                result = false;
            }
        }
        return result;
    }

    /// <summary>
    /// Compares sequences by count, then element by element by position, so equal items in a
    /// different order are reported as mismatches.
    /// </summary>
    private static bool CompareEnumerables<T>(List<string> ignoreList, bool truncateDateSeconds, IValidationMapper<T> mapper, List<T> compareResult, Type objectType, PropertyInfo propertyInfo, object valueA, object valueB)
    {
        var result = true;
        //treat both nulls as equal
        if (valueA == null || valueB == null)
        {
            if (valueA != null || valueB != null)
            {
                compareResult.Add(mapper.Map(objectType, propertyInfo, valueA, valueB));
                result = false;
            }
            else
                result = true;              //both null
        }
        else
        {
            // Both sequences are enumerated once for Count and again for each ElementAt, so they
            // must yield the same items in the same order on every pass.
            var sequenceA = ((IEnumerable)valueA).Cast<object>();
            var sequenceB = ((IEnumerable)valueB).Cast<object>();
            var countA = sequenceA.Count();
            var countB = sequenceB.Count();

            //first compare counts
            if (countA != countB)
            {
                // Example: lists of 3 and 4 items give one entry for property "Items Count" with
                // values "3" and "4", and no elements are compared.
                compareResult.Add(mapper.Map(objectType, propertyInfo, countA, countB, "Count"));
                result = false;
            }
            else
            {
                for (var index = 0; index < countA; index++)
                {
                    var valueAElement = sequenceA.ElementAt(index);
                    var valueBElement = sequenceB.ElementAt(index);

                    if (valueAElement == null || valueBElement == null)
                    {
                        //one is null
                        if (valueAElement != null || valueBElement != null)
                        {
                            compareResult.Add(mapper.Map(objectType, propertyInfo, valueAElement, valueBElement));
                            result = false;
                        }
                        else
                            result = true;                  //both null
                    }
                    else if (CanDirectlyCompare(valueAElement))
                    {
                        //direct comparison
                        if (!AreValuesEqual(valueAElement, valueBElement, truncateDateSeconds))
                        {
                            compareResult.Add(mapper.Map(objectType, propertyInfo, valueAElement, valueBElement));
                            result = false;
                        }
                    }
                    else
                    {
                        //custom object
                        if (!AreObjectsEqualInternal(valueAElement, valueBElement, ignoreList, truncateDateSeconds, mapper, compareResult))
                        {
                            // The element's inner differences are already recorded; this adds the
                            // element texts under the sequence property's name.
                            compareResult.Add(mapper.Map(objectType, propertyInfo, valueAElement, valueBElement));
                            result = false;
                        }
                    }
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Pairs entries by key instead of position, so insertion order does not matter. Callers reach
    /// it only with both values non-null.
    /// </summary>
    private static bool CompareDictionaries<T>(List<string> ignoreList, bool truncateDateSeconds, IValidationMapper<T> mapper, List<T> compareResult, Type objectType, PropertyInfo propertyInfo, object valueA, object valueB)
    {
        var result = true;
        if (valueA == null || valueB == null)
        {
            compareResult.Add(mapper.Map(objectType, propertyInfo, valueA, valueB));
            result = false;
        }
        else
        {
            var dictionaryA = (IDictionary)valueA;
            var dictionaryB = (IDictionary)valueB;
            var countA = dictionaryA.Count;
            var countB = dictionaryB.Count;

            //first compare counts
            if (countA != countB)
            {
                compareResult.Add(mapper.Map(objectType, propertyInfo, countA, countB, "Count"));
                result = false;
            }
            else
            {
                // With equal counts, finding every key of A in B leaves no room for extra keys in
                // B, as long as both use the same key equality. So B's keys need no separate scan.
                foreach (var key in dictionaryA.Keys)
                {
                    if (!dictionaryB.Contains(key))
                    {
                        // Example: key "x" missing from B gives an entry for property "Map Not
                        // Exists" with values "x" and an empty string.
                        compareResult.Add(mapper.Map(objectType, propertyInfo, key, string.Empty, "Not Exists"));
                        result = false;
                    }
                    else
                    {
                        var valueAElement = dictionaryA[key];
                        var valueBElement = dictionaryB[key];

                        if (valueAElement == null || valueBElement == null)
                        {
                            //one is null
                            if (valueAElement != null || valueBElement != null)
                            {
                                compareResult.Add(mapper.Map(objectType, propertyInfo, valueAElement, valueBElement));
                                result = false;
                            }
                            else
                                result = true; // both null
                        }
                        else if (CanDirectlyCompare(valueAElement))
                        {
                            //direct comparison
                            if (!AreValuesEqual(valueAElement, valueBElement, truncateDateSeconds))
                            {
                                compareResult.Add(mapper.Map(objectType, propertyInfo, valueAElement, valueBElement));
                                result = false;
                            }
                        }
                        else
                        {
                            //custom object
                            if (!AreObjectsEqualInternal(valueAElement, valueBElement, ignoreList, truncateDateSeconds, mapper, compareResult))
                            {
                                compareResult.Add(mapper.Map(objectType, propertyInfo, valueAElement, valueBElement));
                                result = false;
                            }
                        }
                    }
                }
            }
        }
        return result;
    }

    /// <summary>
    /// With truncateDateSeconds set, DateTime and DateTimeOffset compare only to the minute. valueB
    /// is cast to the same type, so another type throws, and the public methods catch that.
    /// Otherwise an IComparable must both compare as 0 and satisfy Equals, while other structs use
    /// Equals alone.
    /// </summary>
    private static bool AreValuesEqual(object valueA, object valueB, bool truncateDateSeconds)
    {
#pragma warning disable S6602
        //compare dates to minutes
        if (valueA is DateTime && truncateDateSeconds)
            return AreDateValuesEqual((DateTime)valueA, (DateTime)valueB);
        if (valueA is DateTimeOffset && truncateDateSeconds)
            return AreDateTimeOffsetValuesEqual((DateTimeOffset)valueA, (DateTimeOffset)valueB);
#pragma warning restore S6602

        //Compare as IComparable
        if (valueA is IComparable firstComparable)
        {
            if (valueA == null && valueB != null || valueA != null && valueB == null)
                return false;

            //use CompareTo method
            if (firstComparable.CompareTo(valueB) != 0)
                return false;
        }
        //Compare equality with Equals() method
        if (!Equals(valueA, valueB))
            return false;

        return true;
    }

    /// <summary>
    /// Only objectA's type is checked; the second value is assumed to compare the same way.
    /// </summary>
    private static bool CanDirectlyCompare(object objectA)
    {
        var type = objectA.GetType();
        return typeof(IComparable).IsAssignableFrom(type) || type.IsPrimitive || type.IsValueType;
    }

    private static bool IsBeingCompared(object objectA, object objectB)
    {
        _comparing ??= new List<KeyValuePair<object, object>>();
        // Matching is by reference on both sides, so equal but distinct objects never count as
        // already under comparison.
        return _comparing.Exists(p => ReferenceEquals(p.Key, objectA) && ReferenceEquals(p.Value, objectB));
    }

    /// <summary>
    /// Seconds and smaller units are set to zero, so values are truncated, not rounded. For
    /// example, 10:15:59 and 10:15:01 match, while 10:15:59 and 10:16:00 do not.
    /// </summary>
    private static bool AreDateValuesEqual(DateTime valueA, DateTime valueB)
    {
        //compare to minutes
        var dateA = new DateTime(valueA.Year, valueA.Month, valueA.Day, valueA.Hour, valueA.Minute, 0);
        var dateB = new DateTime(valueB.Year, valueB.Month, valueB.Day, valueB.Hour, valueB.Minute, 0);

        return dateA.Equals(dateB);
    }

    /// <summary>
    /// Each copy keeps its own offset, and DateTimeOffset equality compares the UTC instant. So
    /// 12:30+02:00 equals 10:30+00:00.
    /// </summary>
    private static bool AreDateTimeOffsetValuesEqual(DateTimeOffset valueA, DateTimeOffset valueB)
    {
        //compare to minutes
        var dateA = new DateTimeOffset(valueA.Year, valueA.Month, valueA.Day, valueA.Hour, valueA.Minute, 0, valueA.Offset);
        var dateB = new DateTimeOffset(valueB.Year, valueB.Month, valueB.Day, valueB.Hour, valueB.Minute, 0, valueB.Offset);

        return dateA.Equals(dateB);
    }


    /// <summary>
    /// Null becomes "NULL", and strings that PasswordEncryption.IsEncryptedPasswordString accepts
    /// are masked. Anything else uses ToString, which for types without an override gives the type
    /// name.
    /// </summary>
    private static string GetObjectValueOrNullString(object obj)
    {
        if (obj == null)
            return "NULL";

        if (obj is string text && !string.IsNullOrWhiteSpace(text) && PasswordEncryption.IsEncryptedPasswordString(text))
            return "***Encrypted***";

        return obj.ToString();
    }

    /// <summary>
    /// Null gives an empty string; "Count" gives " Count", ready to append to a property name.
    /// </summary>
    private static string FormatAdditionalPropertyName(string property)
    {
        if (property == null)
            property = string.Empty;
        else
            property = ' ' + property.Trim();
        return property;
    }

    /// <summary>
    /// Turns one mismatch into an entry of the caller's result type; Map's optional text becomes a
    /// suffix on the property name.
    /// </summary>
    private interface IValidationMapper<out T>
    {
        T Map(Type objectType, PropertyInfo propertyInfo, object valueA, object valueB, string property = null);

        T MapNullObjects(Type objectType, object valueA, object valueB);
    }

    /// <summary>
    /// Builds error-level entries whose message holds the type's full name, the property, any
    /// suffix and both values as text.
    /// </summary>
    private class ValidationErrorMapper : IValidationMapper<ValidationError>
    {
        public ValidationError Map(Type objectType, PropertyInfo propertyInfo, object valueA, object valueB, string property = null)
        {
            var message = $"Mismatch with property '{objectType.FullName}.{propertyInfo.Name}'{FormatAdditionalPropertyName(property)} found." +
                          $"{GetObjectValueOrNullString(valueA)} - {GetObjectValueOrNullString(valueB)}";

            return new ValidationError(ErrorLevel.Error, message, "");
        }

        public ValidationError MapNullObjects(Type objectType, object valueA, object valueB)
        {
            return new ValidationError(ErrorLevel.Error, $"One of object '{objectType.FullName}' is NULL. {GetObjectValueOrNullString(valueA)} - {GetObjectValueOrNullString(valueB)}", "");
        }
    }

    private class ObjectComparerResultMapper : IValidationMapper<ObjectComparerResult>
    {
        public ObjectComparerResult Map(Type objectType, PropertyInfo propertyInfo, object valueA, object valueB, string property = null)
        {
            return new ObjectComparerResult
            {
                ObjectType = objectType.FullName,
                FirstValue = GetObjectValueOrNullString(valueA),
                PropertyName = propertyInfo.Name + FormatAdditionalPropertyName(property),
                SecondValue = GetObjectValueOrNullString(valueB)
            };
        }

        /// <summary>
        /// Used when exactly one of the two compared objects is null, so there is no property to
        /// name.
        /// </summary>
        public ObjectComparerResult MapNullObjects(Type objectType, object valueA, object valueB)
        {
            return new ObjectComparerResult
            {
                ObjectType = objectType.FullName,
                FirstValue = GetObjectValueOrNullString(valueA),
                PropertyName = "One of objects is null",
                SecondValue = GetObjectValueOrNullString(valueB)
            };
        }
    }
}
