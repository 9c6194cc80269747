/*
 * Kind of a document position, read through IBusinessTransactionTypePosition.Type. Items,
 * sub-items, text and bookings take 0 to 3, and subtotal and total take 9 and 10, each with a
 * matching "[n] = Name" label.
 */
using System.Runtime.Serialization;

namespace NorleZo.Fiscalisation.Model.Document
{
    [DataContract]
    public enum DocumentPositionType
    {
        [EnumMember(Value = "[0] = " + nameof(Item))]
        Item = 0,
        [EnumMember(Value = "[1] = " + nameof(SubItem))]
        SubItem = 1,
        [EnumMember(Value = "[2] = " + nameof(Text))]
        Text = 2,
        [EnumMember(Value = "[3] = " + nameof(Booking))]
        Booking = 3,
        [EnumMember(Value = "[9] = " + nameof(SubTotal))]
        SubTotal = 9,
        [EnumMember(Value = "[10] = " + nameof(Total))]
        Total = 10
    }

}
