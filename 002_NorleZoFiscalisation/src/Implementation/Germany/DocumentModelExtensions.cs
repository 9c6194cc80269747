/*
 * Reads the base net, gross and tax amounts of a position that carries a business transaction
 * type, choosing the source by the position's concrete type. Item positions give their Base*
 * values and booking positions give their plain values. Any other implementation of the interface
 * throws NotSupportedException.
 */
using NorleZo.Fiscalisation.Model.Document;
using System;

namespace NorleZo.Fiscalisation.Implementation.Germany
{
    public static class DocumentModelExtensions
    {
        public static decimal GetBaseNetValue(this IBusinessTransactionTypePosition position)
        {
            // The item check comes first, so an object matching both types would give its Base*
            // value here.
            if (position is DocumentPositionItemBase documentPositionItemBase) 
                return documentPositionItemBase.BaseNetValue;

            if (position is DocumentPositionBooking documentPositionBooking) 
                return documentPositionBooking.NetValue; // Note: The Base*Values of 'DocumentPositionBooking' is always zero!

            // A null position fails both type tests and reaches this line, where GetType() throws
            // NullReferenceException rather than NotSupportedException.
            throw new NotSupportedException($"Type '{position.GetType()}' not supported.");
        }

        public static decimal GetBaseGrossValue(this IBusinessTransactionTypePosition position)
        {
            if (position is DocumentPositionItemBase documentPositionItemBase) 
                return documentPositionItemBase.BaseGrossValue;

            if (position is DocumentPositionBooking documentPositionBooking)
                return documentPositionBooking.GrossValue; // Note: The Base*Values of 'DocumentPositionBooking' is always zero!

            throw new NotSupportedException($"Type '{position.GetType()}' not supported.");
        }

        public static decimal GetBaseTaxValue(this IBusinessTransactionTypePosition position)
        {
            if (position is DocumentPositionItemBase documentPositionItemBase) 
                return documentPositionItemBase.BaseTaxValue;

            if (position is DocumentPositionBooking documentPositionBooking)
                return documentPositionBooking.TaxValue; // Note: The Base*Values of 'DocumentPositionBooking' is always zero!

            throw new NotSupportedException($"Type '{position.GetType()}' not supported.");
        }
    }
}
