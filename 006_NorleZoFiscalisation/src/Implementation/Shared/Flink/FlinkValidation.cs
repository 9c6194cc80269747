/*
 * Checks a document against the rules shared by the Flink-based countries and returns every
 * failure in a list, which is empty when the document passes. Item positions must not have a zero
 * quantity. PayIn, PayOut and OpeningBalance documents need at least one position, may hold only
 * booking or text positions, and may take only cash payments.
 */
using NorleZo.Common;
using NorleZo.Fiscalisation.Model.Document;
using System.Collections.Generic;
using System.Linq;

namespace NorleZo.Fiscalisation.Implementation.Shared.Flink
{
    public class FlinkValidation
    {
        public static List<DocumentValidationError> ValidateDocument(Model.Document.Document document)
        {
            var errors = new List<DocumentValidationError>();

            if (document.Positions != null && document.Positions.Count > 0)
            {
                if (document.Positions.Any(a => a.Type == DocumentPositionType.Item))
                {
                    // Each position typed Item must be a DocumentPositionItem, because the cast
                    // throws otherwise. One error is added per zero-quantity item, so two such
                    // items give two errors.
                    var resultValidationWithZero = document.Positions
                        .Where(w => w.Type == DocumentPositionType.Item)
                        .Cast<DocumentPositionItem>()
                        .Where(w => w.Quantity == 0)
                        .Select(s => new DocumentValidationError(Common.Validation.ErrorLevel.Error, DocumentLevel.Position, $"Quantity must not be 0 at position with number: '{s.PositionNumber}'"))
                        .ToList();

                    if (resultValidationWithZero != null)
                    {
                        errors.AddRange(resultValidationWithZero);
                    }
                }
            }

            if (document.DocumentType.In(DocumentType.PayIn, DocumentType.PayOut, DocumentType.OpeningBalance))
            {
                if (document.Positions == null || document.Positions.Count == 0)
                {
                    errors.Add(new DocumentValidationError(Common.Validation.ErrorLevel.Error, DocumentLevel.Position, $"Document with type of 'PayIn, PayOut, OpeningBalance' must have at least one position."));
                }
                else if (document.Positions.Any(a => a.Type != DocumentPositionType.Booking && a.Type != DocumentPositionType.Text))
                {
                    errors.Add(new DocumentValidationError(Common.Validation.ErrorLevel.Error, DocumentLevel.Position, $"Document with type of 'PayIn, PayOut, OpeningBalance' must not have any position with type not equal to Booking."));
                }

                // A null payment list skips this check, and one non-cash payment or several
                // produce the same single error.
                if (document.Payments != null)
                {
                    if (document.Payments.Any(a => a.PaymentType != PaymentType.Cash))
                    {
                        errors.Add(new DocumentValidationError(Common.Validation.ErrorLevel.Error, DocumentLevel.Payment, $"Document with type of 'PayIn, PayOut, OpeningBalance' must not have any payment except cash payment."));
                    }
                }
            }

            return errors;
        }
    }
}
