using NorleZo.Fiscalisation.Model.Document;

namespace NorleZo.Fiscalisation.Model
{
    /// <summary>
    /// Text of a position as shown on the receipt.
    /// </summary>
    public static class DocumentModelExtensions
    {
        /// <summary>
        /// The item caption of an item position, the caption of a booking position (the only two
        /// position types that carry a business transaction type).
        /// </summary>
        public static string GetCaption(this IBusinessTransactionTypePosition position)
        {
            return Implementation.Spain.DocumentModelExtensions.GetCaption(position);
        }
    }
}
