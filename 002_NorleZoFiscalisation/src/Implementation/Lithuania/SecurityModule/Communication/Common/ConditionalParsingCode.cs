namespace NorleZo.Fiscalisation.Implementation.Lithuania.SecurityModule.Communication.Common;

/// <summary>
/// Keys of ConditionalParsing: the document type an answer is parsed for, and the flag that the
/// answer starts without an error code.
/// </summary>
internal enum ConditionalParsingCode
{
    DocumentType,
    DoNotParseErrorCode,
}
