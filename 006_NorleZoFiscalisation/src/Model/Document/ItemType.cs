/*
 * Two item classifications: ItemTaxType is marked Obsolete, so each use raises a warning, and its
 * values 0 and 1 line up with Article and Service in ItemType.
 */
using System;
using System.Runtime.Serialization;

namespace NorleZo.Fiscalisation.Model.Document;

[Obsolete("Use ItemType instead")]
public enum ItemTaxType
{
    /// <summary>
    /// Goods
    /// </summary>
    Deliveries = 0,
    /// <summary>
    /// Services
    /// </summary>
    Services = 1,
}

public enum ItemType
{
    [EnumMember(Value = "[0] = Article")]
    Article = 0,
    [EnumMember(Value = "[1] = Service")]
    Service = 1,
    [EnumMember(Value = "[2] = Item")]
    Item = 2, // used by Portugal
}
