/*
 * Pairs a value with its runtime Type, and ValueEntityConverter serializes the pair.
 */
using Newtonsoft.Json;
using System;

namespace NorleZo.Fiscalisation.Cloud
{
    [JsonConverter(typeof(Entities.ValueEntityConverter))]
    public class ValueEntity
    {
        public ValueEntity()
        { }

        public ValueEntity(Type valueType, object value)
        {
            // Only this constructor rejects a null type; a null value is still accepted.
            if (valueType == null)
            {
                throw new ArgumentNullException("valueType");
            }
            this.ValueType = valueType;
            this.Value = value;
        }
        public object Value { get; set; }

        public Type ValueType { get; set; }
    }
}
