/*
 * Turns a fiscal document's positions into Danish cash-transaction line records. Positions of type
 * NotForFiscalPrinting or LoyaltyProgramUpdateMessage are dropped before mapping, and each
 * remaining position gives exactly one line, in the document's order. Every line gets the document
 * number and position number first, then amounts, article, employee and line type chosen by
 * position type. Booking and standard item lines also get a VAT block from MapVatPosition. The
 * caller's item group dictionary is filled as a side effect while standard items are mapped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NorleZo.Common;
using NorleZo.Fiscalisation.Implementation.Denmark.Model;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.Document;

namespace NorleZo.Fiscalisation.Implementation.Denmark;

public partial class SaftGenerator
{
    public static auditfileCompanyLocationCashregisterCashtransactionCtLine[] MapPositions(Document document, Dictionary<string, string> itemGroupDictionary)
    {
        var returnList = new List<auditfileCompanyLocationCashregisterCashtransactionCtLine>();
        foreach (DocumentPositionBase position in document.Positions.Where(w => !w.Type.In(
                                                                              DocumentPositionType.NotForFiscalPrinting,
                                                                              DocumentPositionType.LoyaltyProgramUpdateMessage)))
        {
            auditfileCompanyLocationCashregisterCashtransactionCtLine line = new auditfileCompanyLocationCashregisterCashtransactionCtLine
                                                                             {
                                                                                 nr = document.DocumentNumber,
                                                                                 lineID = position.PositionNumber.ToString()
                                                                             };

            // lineDate and lineTime are both taken from the same timestamp, and both keep their
            // defaults when the position has no create date.
            if (position.CreateDate.HasValue)
            {
                line.lineDate = position.CreateDate.Value;
                line.lineTime = position.CreateDate.Value;
            }

            // This cast needs Booking and StandardItem positions to be DocumentPositionVatPosition
            // instances, or it throws InvalidCastException.
            if (position.Type.In(DocumentPositionType.Booking, DocumentPositionType.StandardItem))
                line.vat = MapVatPosition((DocumentPositionVatPosition)position);
            // qntSpecified is set for every line, so qnt is emitted even for text and booking
            // lines, where it keeps its default. artID stays "00" unless the item branch overrides
            // it.
            line.qntSpecified = true;
            line.artID = "00";
            switch (position.Type)
            {
                case DocumentPositionType.StandardItem:
                case DocumentPositionType.DepositItem:
                    // The `as` with throw turns a position whose class doesn't match its type into
                    // an InvalidOperationException instead of a null dereference further on.
                    var itemPositionBase = position as DocumentPositionItemBase ?? throw new InvalidOperationException();
                    // The line type is the key of the first LineTypeMapping entry whose Item1
                    // equals the position type. First throws if the type has no entry.
                    line.lineType = DenmarkValidation.LineTypeMapping.First(w => w.Value.Item1.Equals(position.Type)).Key.ToString();
                    line.artID = itemPositionBase.ItemId;
                    line.qnt = itemPositionBase.Quantity;
                    line.lineAmntIn = Math.Round(itemPositionBase.GrossValue, 2);
                    line.lineAmntEx = Math.Round(itemPositionBase.NetValue, 2);
                    // Zero gross counts as non-negative here, so a 0.00 line gets the same code as
                    // a positive one for that document type.
                    line.amntTp = GetDebitCreditCode(document.DocumentType, itemPositionBase.GrossValue >= 0);

                    // The position's own user wins over the document user. If both are null, empID
                    // is left unset.
                    if (itemPositionBase.User != null)
                        line.empID = itemPositionBase.User.Id;
                    else if (document.User != null)
                        line.empID = document.User.Id;

                    if (position.Type == DocumentPositionType.StandardItem)
                    {
                        DocumentPositionItem item = (DocumentPositionItem)itemPositionBase;
                        line.artGroupID = item.ItemGroupId;
                        // Positions with an empty group id add nothing. Repeated group ids go
                        // through AddOrUpdate, so the caller's dictionary ends with one entry per
                        // group id.
                        if (!string.IsNullOrEmpty(item.ItemGroupId))
                            itemGroupDictionary.AddOrUpdate(item.ItemGroupId, item.ItemCaption.IsNullOrEmpty(item.ItemGroupId), true);
                    }
                    break;
                case DocumentPositionType.Booking:
                    var bookingPosition = position as DocumentPositionBooking ?? throw new InvalidOperationException();
                    line.lineType = DenmarkValidation.LineTypeMapping.First(w => w.Value.Item1.Equals(position.Type)).Key.ToString();
                    line.lineAmntIn = Math.Round(bookingPosition.GrossValue, 2);
                    line.lineAmntEx = Math.Round(bookingPosition.NetValue, 2);
                    break;
                case DocumentPositionType.Text:
                    // Text lines carry only a description, with both amounts forced to zero.
                    var textPosition = position as DocumentPositionText ?? throw new InvalidOperationException();
                    line.lineType = DenmarkValidation.LineTypeMapping.First(w => w.Value.Item1.Equals(position.Type)).Key.ToString();
                    line.cashTransLineDescr = textPosition.Text;
                    line.lineAmntIn = Decimal.Zero;
                    line.lineAmntEx = Decimal.Zero;
                    break;
                case DocumentPositionType.NotForFiscalPrinting:
                    line.lineType = DenmarkValidation.LineTypeMapping.First(w => w.Value.Item1.Equals(position.Type)).Key.ToString();
                    break;
                case DocumentPositionType.LoyaltyProgramUpdateMessage:
                    line.lineType = DenmarkValidation.LineTypeMapping.First(w => w.Value.Item1.Equals(position.Type)).Key.ToString();
                    line.lineAmntIn = Math.Round(document.GetTotalGrossAmount(), 2);
                    line.lineAmntEx = Math.Round(document.GetTotalNetAmount(), 2);
                    break;
                default:
                    // Any other position type aborts the whole mapping, so no partial array is
                    // returned.
                    throw new NotImplementedException("Position type not implemented.");
            }
            returnList.Add(line);
        }
        return returnList.ToArray();
    }

    /// <summary>
    /// Builds the VAT block from one position. Tax and base amounts are rounded to two decimals,
    /// for example a net of 80.004 becomes 80.00. Both Specified flags are set, so the percent and
    /// base amount are always serialized. The VAT code is the string form of VatIdentification.
    /// </summary>
    public static auditfileCompanyLocationCashregisterCashtransactionCtLineVat MapVatPosition(DocumentPositionVatPosition position)
    {
        return new auditfileCompanyLocationCashregisterCashtransactionCtLineVat
               {
                   vatPerc = position.VatPercent,
                   vatAmnt = Math.Round(position.TaxValue, 2),
                   vatBasAmnt = Math.Round(position.NetValue, 2),
                   vatBasAmntSpecified = true,
                   vatCode = position.VatIdentification.ToString(),
                   vatPercSpecified = true
               };
    }
}
