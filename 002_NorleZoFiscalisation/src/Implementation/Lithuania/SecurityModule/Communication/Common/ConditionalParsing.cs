/*
 * Holds a set of parsing flags, each optionally carrying a value, keyed by ConditionalParsingCode.
 * Answer parsers receive it and adjust what they read, for example by skipping the base part.
 */
using System.Collections.Generic;
using NorleZo.Fiscalisation.Implementation.Lithuania.SecurityModule.Communication.RequestParams;

namespace NorleZo.Fiscalisation.Implementation.Lithuania.SecurityModule.Communication.Common;

internal class ConditionalParsing
{
    public ConditionalParsing()
    {
    }

    public ConditionalParsing(params ConditionalParsingCode[] parsingCodesWithoutValues)
    {
        // A null params array leaves the set empty instead of throwing.
        if(parsingCodesWithoutValues == null) return;
            
        foreach (var conditionalParsingCode in parsingCodesWithoutValues)
        {
            // A flag is stored with a null value; presence alone counts. Duplicate codes simply
            // overwrite the same key.
            this[conditionalParsingCode] = null;
        }
    }
        
    public bool HasConditions => _conditions.Count > 0;

    public bool HasCondition(ConditionalParsingCode conditionKey)
    {
        return _conditions.ContainsKey(conditionKey);
    }
        
    public object this[ConditionalParsingCode conditionKey]
    {
        // Returns null both for an absent key and for a flag stored without a value, so use
        // HasCondition to test presence.
        get => _conditions.TryGetValue(conditionKey, out var item) ? item : null;

        set => _conditions[conditionKey] = value;
    }

    private IDictionary<ConditionalParsingCode, object> _conditions = new Dictionary<ConditionalParsingCode, object>();
}
