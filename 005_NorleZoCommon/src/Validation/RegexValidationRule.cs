/*
 * A rule ties one property of a type to a regular expression and says whether a null or empty
 * value is acceptable. The instance Validate checks the object against the rule's type, reads the
 * named property by reflection, turns its value into a string and passes it to the static
 * Validate. The static overloads return null when the value passes and otherwise a
 * PropertyValidationError that names the object type, object id and property.
 */
using System;
using System.Text.RegularExpressions;

namespace NorleZo.Common.Validation
{
    [Serializable]
    public class PropertyValidationError
        : ValidationError
    {
        public string ObjectType { get; protected set; }

        public string ObjectId { get; protected set; }

        public string PropertyName { get; protected set; }


        /// <summary>
        /// The source text is built by a static helper because it must be passed to the base
        /// constructor before this constructor can set any properties.
        /// </summary>
        public PropertyValidationError(ErrorLevel errorLevel,
                                       string errorText,
                                       string objectType,
                                       string objectId,
                                       string propertyName)
            : base(errorLevel, errorText, _GetErrorSource(objectType, objectId, propertyName))
        {
            this.ObjectType = objectType;
            this.ObjectId = objectId;
            this.PropertyName = propertyName;
        }

        private static string _GetErrorSource(string objectType,
                                              string objectId,
                                              string propertyName)
        {
            // The doubled braces are literal braces, so type "Order", id "42" and property "Code"
            // give "Order{42}.Code".
            return $@"{objectType}{{{objectId}}}.{propertyName}";
        }
    }


    public class RegexValidationRule
    {
        private readonly Type _objectType;
        private readonly string _propertyName;
        private readonly Regex _regex;
        private readonly bool _allowNullOrEmpty;
        #region Constructors

        public RegexValidationRule(Type objectType,
                                      string propertyName,
                                      string regex,
                                      bool allowNullOrEmpty)
        {
            this._objectType = objectType;
            this._propertyName = propertyName;
            // The pattern is parsed once, when the rule is built, so an invalid pattern fails here
            // and not during validation.
            this._regex = new Regex(regex);
            this._allowNullOrEmpty = allowNullOrEmpty;
        }

        public RegexValidationRule(Type objectType,
                                      string propertyName,
                                      Regex regex,
                                      bool allowNullOrEmpty)
        {
            this._objectType = objectType;
            this._propertyName = propertyName;
            this._regex = regex;
            this._allowNullOrEmpty = allowNullOrEmpty;
        }
        #endregion

        #region Public Methods

        public PropertyValidationError Validate(object o, string objectId)
        {
            if (null == o)
                throw new ArgumentNullException(nameof(o));

            // IsAssignableFrom also accepts instances of types derived from the rule's type.
            if (!_objectType.IsAssignableFrom(o.GetType()))
                throw new ArgumentException($"The rule intended for type {this._objectType} cannot be applied to {o.GetType()}.");

            // The property is looked up on the object's runtime type by its exact name, and only
            // public properties are found.
            var prop = o.GetType().GetProperty(_propertyName);

            if (null == prop)
                throw new ArgumentException($"Property {this._propertyName} not found in object of type {o.GetType()}.");

            // A null property value stays null and goes down the null-or-empty path; any other
            // value is compared through its ToString text, so an int 0 is checked as "0".
            var value = prop.GetValue(o, null)?.ToString();

            // The object type reported in an error is the runtime type, which may be a subclass of
            // the rule's type.
            return Validate(value, this._regex, this._allowNullOrEmpty, o.GetType().ToString(), objectId, this._propertyName);
        }

        public static PropertyValidationError Validate(string value,
                                                             string regex,
                                                             bool allowNullOrEmpty,
                                                             string objectType,
                                                             string objectId,
                                                             string propertyName)
        {
            // This overload builds a new Regex on every call.
            return Validate(value, new Regex(regex), allowNullOrEmpty, objectType, objectId, propertyName);
        }

        public static PropertyValidationError Validate(string value,
                                                             Regex regex,
                                                             bool allowNullOrEmpty,
                                                             string objectType,
                                                             string objectId,
                                                             string propertyName)
        {
            // Null and empty values are decided only by the flag and never reach the regex, even a
            // pattern that would match an empty string.
            if (string.IsNullOrEmpty(value))
            {
                if (allowNullOrEmpty)
                {
                    return null;
                }
                else
                {
                    return new PropertyValidationError(ErrorLevel.Error, "Property is null or empty.",
                                                        objectType, objectId, propertyName);
                }
            }

            // IsMatch looks for a match anywhere in the text unless the pattern is anchored, so
            // "\d+" matches "ab1".
            var resultIsMatch = regex.IsMatch(value);

            if (!resultIsMatch)
            {
                return new PropertyValidationError(ErrorLevel.Error, "Property does not match regex: " + regex.ToString(),
                                                    objectType, objectId, propertyName);
            }

            // A null return means the value is valid.
            return null;
        }
        #endregion
    }
}
