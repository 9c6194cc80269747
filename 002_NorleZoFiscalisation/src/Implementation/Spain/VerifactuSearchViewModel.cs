/*
 * Holds Verifactu search filters as strings and dates, and converts the text filters into the
 * library's typed enum and Partner values, returning null when a filter cannot be converted.
 */
using System;
using NorleZo.Fiscalisation.Model;
using Verifactu;

namespace NorleZo.Fiscalisation.Implementation.Spain;

public class VerifactuSearchViewModel
{
    public string  FiscalPeriod       { get; set; }
    public string  FiscalYear         { get; set; }
    public DateTime IssueDateStart    { get; set; }
    public DateTime IssueDateEnd      { get; set; }
    public string FacturaType         { get; set; }
    public string CustomerTaxNumber   { get; set; }
    public string CustomerCaption     { get; set; }
    public string InvoiceNumber       { get; set; }
    public string ExternalInvoiceNumber { get; set; }
    
    public string LastCreateDate { get; set; }
    public string LastNumSeries  { get; set; }
    
    public TipoPeriodoType? FiscalPeriodToEnum()
    {
        // The parse is case-sensitive, and a null or unmatched period text gives null instead of
        // throwing.
        if(!Enum.TryParse<TipoPeriodoType>(this.FiscalPeriod, out var period))
        {
            return null;
        }

        return period;
    }
    
    public ClaveTipoFacturaType? FacturaTypeToEnum()
    {
        if(!Enum.TryParse<ClaveTipoFacturaType>(this.FacturaType, out var facturaType))
        {
            return null;
        }

        return facturaType;
    }

    public Partner Customer()
    {
        // Both the tax number and the caption must be set; with only one of them, no customer is
        // built.
        if(CustomerTaxNumber != null && CustomerCaption != null)
        {
            return new Partner
            {
                Caption = CustomerCaption,
                TaxNumber = CustomerTaxNumber
            };
        }
        return null;
    }
        
}
