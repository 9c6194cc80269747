/*
 * Returns a caption for a business transaction position: ItemCaption for item positions and
 * Caption for booking positions. Any other position type throws NotSupportedException.
 */
using System;
using NorleZo.Fiscalisation.Model.Document;

namespace NorleZo.Fiscalisation.Implementation.Spain
{
    public static class DocumentModelExtensions
    {
        public static string GetCaption(this IBusinessTransactionTypePosition position)
        {
            if (position is DocumentPositionItemBase documentPositionItem)
            {
                return documentPositionItem.ItemCaption;
            }
            else if (position is DocumentPositionBooking documentPositionBooking)
            {
                return documentPositionBooking.Caption;
            }
            else
            {
                // A null position also ends here and throws NullReferenceException from GetType.
                throw new NotSupportedException($"Type '{position.GetType()}' not supported.");
            }
        }
    }
}
