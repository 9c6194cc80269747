/*
 * Internal pairing of a numeric document type with an optional book date.
 */
using System;

namespace NorleZo.Fiscalisation.Model.Helper;

internal class BookDateEntry
{
    public int DocumentType { get; set; }
    public DateTimeOffset? BookDate { get; set; }
}
