/*
 * Checks a document against the f-link rules and returns every error found, not just the first.
 * Item positions must not have a quantity of 0. PayIn, PayOut and OpeningBalance documents may
 * hold only booking or text positions and only cash payments.
 */
using System.Collections.Generic;
using System.Linq;
using NorleZo.Common;
using NorleZo.Common.Validation;
using NorleZo.Fiscalisation.Model.Document;

namespace NorleZo.Fiscalisation.Implementation.Flink
{
    public class FlinkValidation
    {
        /// <summary>
        /// Each rule adds its own fatal error, so one document can give several errors. An empty
        /// list means the document passed.
        /// </summary>
        public static List<DocumentValidationError> ValidateDocument(Document document)
        {
            List<DocumentValidationError> errorList = new List<DocumentValidationError>();

            if (document.Positions != null && document.Positions.Any() &&
                document.Positions.Any(a => a.Type == DocumentPositionType.Item))
            {
                // Positions of type Item are cast to DocumentPositionItem to read Quantity. Each
                // zero-quantity item gives one error that names its position number.
                List<DocumentValidationError> result = document.Positions
                    .Where(w => w.Type == DocumentPositionType.Item)
                    .Cast<DocumentPositionItem>().Where(w => w.Quantity == 0)
                    .Select(s => new DocumentValidationError(ErrorLevel.Fatal, DocumentLevel.Position,
                        string.Format("Quantity must not be 0 at position with number: '{0}'", s.PositionNumber)))
                    .ToList();
                if (result != null) errorList.AddRange(result);
            }

            if (document.DocumentType.In(new[]
                {DocumentType.PayIn, DocumentType.PayOut, DocumentType.OpeningBalance}))
            {
                // Text positions count as allowed here, along with booking positions.
                if (document.Positions.Any(a =>
                    a.Type != DocumentPositionType.Booking && a.Type != DocumentPositionType.Text))
                    errorList.Add(new DocumentValidationError(ErrorLevel.Fatal, DocumentLevel.Position,
                        "Document with type of 'PayIn, PayOut, OpeningBalance' must not have any position with type not equal to Booking."));

                if (document.Payments.Any(a => a.PaymentType != PaymentType.Cash))
                    errorList.Add(new DocumentValidationError(ErrorLevel.Fatal, DocumentLevel.Payment,
                        "Document with type of 'PayIn, PayOut, OpeningBalance' must not have any payment except cash payment."));
            }

            return errorList;
        }
    }
}
