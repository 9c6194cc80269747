using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;
namespace NorleZo.Fiscalisation.Implementation.Germany.Tse.SwissbitCloud2.Model
{
    /// <summary>
    /// Represents a base class for all the schema object defined in the root of the OpenAPI document, and all the
    /// inline request bodies of each operation.
    /// </summary>
    public abstract class AbstractOpenAPISchema
    {
        /// <summary>
        /// Get the actual instance.
        /// </summary>
        /// <value>An object.</value>
        public abstract object ActualInstance { get; set; }

        /// <summary>
        /// Gets or Sets IsNullable to indicate whether the instance is nullable.
        /// </summary>
        public bool IsNullable { get; protected set; }

        /// <summary>
        /// Gets or Sets the schema type, which can be either `model` or `inlineModel`.
        /// </summary>
        public string SchemaType { get; protected set; }
        /// <summary>
        /// The standard serializer setting throughout the SDK generated.
        /// </summary>
        public static readonly JsonSerializerSettings SerializerSettings = new JsonSerializerSettings
        {
            // OpenAPI generated types generally hide default constructors.
            ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
            MissingMemberHandling = MissingMemberHandling.Error,
            ContractResolver = new DefaultContractResolver
            {
                NamingStrategy = new CamelCaseNamingStrategy { OverrideSpecifiedNames = false }
            }
        };
        /// <summary>
        /// The additional properties serialization settings, to allow serializing additional properties when working with AnyType schemas.
        /// </summary>
        public static readonly JsonSerializerSettings AdditionalPropertiesSerializerSettings = new JsonSerializerSettings
        {
            // OpenAPI generated types generally hide default constructors.
            ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
            MissingMemberHandling = MissingMemberHandling.Ignore,
            ContractResolver = new DefaultContractResolver
            {
                NamingStrategy = new CamelCaseNamingStrategy { OverrideSpecifiedNames = false }
            }
        };
        /// <summary>
        ///  Represents a base class for all the object schemas defined in the OpenAPI document.
        /// </summary>
        protected AbstractOpenAPISchema() { }
        /// <summary>
        /// Returns the string presentation of the object
        /// </summary>
        /// <returns>String presentation of the object</returns>
        public abstract string ToJson();
    }
}
