/*
 * Contract for validating a document, optionally as a reprint of a given type, that returns the
 * validation errors found.
 */
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.Document;

namespace NorleZo.Fiscalisation;

public interface IDocumentInterface
{
    List<DocumentValidationError> ValidateDocument(Document document, bool reprintDocument = false, ReprintType? reprintType = null);
}
