/*
 * Checks a fiscal document against Portugal-specific rules and gathers every problem as a
 * DocumentValidationError rather than stopping at the first one. ValidateDocument is the only
 * public entry point. It first lets through, unchecked, any document whose type is not one of
 * Portugal's fiscal document types. It then runs each private check in turn, and all of them
 * append to one shared list, so the caller gets the full set of problems at once.
 * SupportedVatDefinitions separately lists the VAT rates and zero-rate exemption codes this
 * country accepts.
 */
namespace NorleZo.Fiscalisation.Implementation.Portugal
{
    using NorleZo.Common;
    using NorleZo.Fiscalisation.Configuration;
    using NorleZo.Fiscalisation.Model;
    using NorleZo.Fiscalisation.Model.Document;

    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;

    public static class PortugalValidation
    {
        /// <summary>
        /// Read-only list of VAT definitions, each with a distinct VatIdentification: first the
        /// positive standard, reduced and intermediate rates for the mainland, Azores and Madeira,
        /// then zero-percent entries for exemption, reverse-charge and not-subject codes. For those
        /// codes the identification is the M-code number plus 30, so M04 becomes 34 and M46 becomes
        /// 76. M99 is the one exception and maps to 99. Only the Madeira reduced rate sets
        /// ValidFrom; every other entry leaves it unset.
        /// </summary>
        public static readonly ReadOnlyCollection<Vat> SupportedVatDefinitions = new(new List<Vat>
        {
            //=============Portugal==============
            // Portugal VAT Rates
            new Vat { VatIdentification=1 , VatPercent=23m, Caption= "Taxa normal", Caption_EN= "Standard rate"},
            new Vat { VatIdentification=2 , VatPercent=6m, Caption= "Taxa reduzida", Caption_EN= "Reduced rate"},
            new Vat { VatIdentification=6 , VatPercent=13m, Caption= "Taxa intermédia", Caption_EN= "Intermediate rate"},
            // Azores VAT Rates (Região Autónoma dos Açores)
            new Vat { VatIdentification=11 , VatPercent=16m, Caption= "Taxa normal - Acores", Caption_EN= "Standard rate - Azores"},
            new Vat { VatIdentification=12 , VatPercent= 4m, Caption= "Taxa reduzida - Acores", Caption_EN= "Reduced rate - Azores"},
            new Vat { VatIdentification=16 , VatPercent= 9m, Caption= "Taxa intermédia - Acores", Caption_EN= "Intermediate rate - Azores"},
            // Madeira VAT Rates (Região Autónoma da Madeira)
            new Vat { VatIdentification=21 , VatPercent=22m, Caption= "Taxa normal - Madeira", Caption_EN= "Standard rate - Madeira"},
            new Vat { VatIdentification=22 , VatPercent= 4m, Caption= "Taxa reduzida - Madeira", Caption_EN= "Reduced rate - Madeira", ValidFrom = new DateTimeOffset(2024,10,1,0,0,0,TimeSpan.Zero)},
            new Vat { VatIdentification=26 , VatPercent=12m, Caption= "Taxa intermédia - Madeira", Caption_EN= "Intermediate rate - Madeira"},
            
            // VAT Exemptions (Legal Exemption Grounds) - Códigos de Isenção
            new Vat { VatIdentification=31 , VatPercent=0m, Caption= "M01 - Artigo 16.º, n.º 6 do CIVA", Caption_EN= "M01 - Article 16(6) of the CIVA"},
            new Vat { VatIdentification=32 , VatPercent=0m, Caption= "M02 - Artigo 6.º do Decreto-Lei n.º 198/90, de 19 de junho", Caption_EN= "M02 - Article 6 of Decree-Law No. 198/90 of 19 June"},
            new Vat { VatIdentification=34 , VatPercent=0m, Caption= "M04 - Isento artigo 13.º do CIVA", Caption_EN= "M04 - Exempt under Article 13 of the CIVA"},
            new Vat { VatIdentification=35 , VatPercent=0m, Caption= "M05 - Isento artigo 14.º do CIVA", Caption_EN= "M05 - Exempt under Article 14 of the CIVA"},
            new Vat { VatIdentification=36 , VatPercent=0m, Caption= "M06 - Isento artigo 15.º do CIVA", Caption_EN= "M06 - Exempt under Article 15 of the CIVA"},
            new Vat { VatIdentification=37 , VatPercent=0m, Caption= "M07 - Isento artigo 9.º do CIVA", Caption_EN= "M07 - Exempt under Article 9 of the CIVA"},
            new Vat { VatIdentification=39 , VatPercent=0m, Caption= "M09 - IVA - não confere direito a dedução", Caption_EN= "M09 - VAT - does not confer the right to deduction"},
            new Vat { VatIdentification=40 , VatPercent=0m, Caption= "M10 - IVA – regime de isenção", Caption_EN= "M10 - VAT – exemption scheme"},
            new Vat { VatIdentification=41 , VatPercent=0m, Caption= "M11 - Regime particular do tabaco", Caption_EN= "M11 - Special tobacco regime"},
            new Vat { VatIdentification=42 , VatPercent=0m, Caption= "M12 - Regime da margem de lucro – Agências de viagens", Caption_EN= "M12 - Profit margin regime – Travel agencies"},
            new Vat { VatIdentification=43 , VatPercent=0m, Caption= "M13 - Regime da margem de lucro – Bens em segunda mão", Caption_EN= "M13 - Profit margin scheme – Second-hand goods"},
            new Vat { VatIdentification=44 , VatPercent=0m, Caption= "M14 - Regime da margem de lucro – Objetos de arte", Caption_EN= "M14 - Profit margin regime – Art objects"},
            new Vat { VatIdentification=45 , VatPercent=0m, Caption= "M15 - Regime da margem de lucro – Objetos de coleção e antiguidades", Caption_EN= "M15 - Profit margin regime – Collectibles and antiques"},
            new Vat { VatIdentification=46 , VatPercent=0m, Caption= "M16 - Isento artigo 14.º do RITI", Caption_EN= "M16 - Exempt from Article 14 of the RITI"},
            new Vat { VatIdentification=49 , VatPercent=0m, Caption= "M19 - Outras isenções", Caption_EN= "M19 - Other exemptions"},
            new Vat { VatIdentification=50 , VatPercent=0m, Caption= "M20 - IVA - regime forfetário", Caption_EN= "M20 - VAT - flat-rate scheme"},
            new Vat { VatIdentification=51 , VatPercent=0m, Caption= "M21 - IVA – não confere direito à dedução (ou expressão similar)", Caption_EN= "M21 - VAT – does not confer the right to deduction (or similar expression)"},
            new Vat { VatIdentification=55 , VatPercent=0m, Caption= "M25 - Mercadorias à consignação", Caption_EN= "M25 - Consignment goods"},
            new Vat { VatIdentification=56 , VatPercent=0m, Caption= "M26 - Isenção de IVA com direito à dedução no cabaz alimentar", Caption_EN= "M26 - Exemption from VAT with the right to deduction in the food basket"},
            
            // VAT - Reverse Charge (M30-M44)
            new Vat { VatIdentification=60 , VatPercent=0m, Caption= "M30 - IVA - autoliquidação", Caption_EN= "M30 - VAT - reverse charge"},
            new Vat { VatIdentification=61 , VatPercent=0m, Caption= "M31 - IVA - autoliquidação", Caption_EN= "M31 - VAT - reverse charge"},
            new Vat { VatIdentification=62 , VatPercent=0m, Caption= "M32 - IVA - autoliquidação", Caption_EN= "M32 - VAT - reverse charge"},
            new Vat { VatIdentification=63 , VatPercent=0m, Caption= "M33 - IVA - autoliquidação", Caption_EN= "M33 - VAT - reverse charge"},
            new Vat { VatIdentification=64 , VatPercent=0m, Caption= "M34 - IVA - autoliquidação", Caption_EN= "M34 - VAT - reverse charge"},
            new Vat { VatIdentification=70 , VatPercent=0m, Caption= "M40 - IVA - autoliquidação", Caption_EN= "M40 - VAT - reverse charge"},
            new Vat { VatIdentification=71 , VatPercent=0m, Caption= "M41 - IVA - autoliquidação", Caption_EN= "M41 - VAT - reverse charge"},
            new Vat { VatIdentification=72 , VatPercent=0m, Caption= "M42 - IVA - autoliquidação", Caption_EN= "M42 - VAT - reverse charge"},
            new Vat { VatIdentification=73 , VatPercent=0m, Caption= "M43 - IVA - autoliquidação", Caption_EN= "M43 - VAT - reverse charge"},
            new Vat { VatIdentification=74 , VatPercent=0m, Caption= "M44 - IVA - Regras específicas - artigo 6.º", Caption_EN= "M44 - VAT – Specific rules – Article 6"},
            new Vat { VatIdentification=75 , VatPercent=0m, Caption= "M45 - IVA - regime transfronteiriço de isenção", Caption_EN= "M45 - VAT – Cross-border exemption rules"},
            new Vat { VatIdentification=76 , VatPercent=0m, Caption= "M46 - IVA - e-TaxFree", Caption_EN= "M46 - VAT – e-TaxFree"},
            
            // VAT - Not Subject/Not Taxed
            new Vat { VatIdentification=99 , VatPercent=0m, Caption= "M99 - IVA - Não sujeito ou não tributado", Caption_EN= "M99 - VAT - Not subject or not taxed"},

        });

        /// <summary>
        /// Returns the collected errors. An empty list results both when the document type is
        /// outside Portugal's fiscal types and when every check passes. Each error these checks add
        /// uses ErrorLevel.Error with an empty last argument.
        /// </summary>
        public static List<DocumentValidationError> ValidateDocument(Document document, ClientConfigurationPortugal clientConfiguration)
        {
            var errors = new List<DocumentValidationError>();

            // Loads Portugal's fiscal country properties; only its FiscalDocumentTypes is read, to
            // decide whether the document needs validating at all.
            var configuration = FiscalCountryPropertiesBase<PortugalFiscalisationRequiredAttribute>.GetFiscalCountryProperties(FiscalCountry.Portugal);
            if (!document.DocumentType.In(configuration.FiscalDocumentTypes.ToArray()))
            {
                // Non-fiscal document types are accepted with no checks at all, returning the
                // still-empty list.
                return errors;
            }

            // None of the checks below depends on another's outcome; each appends to the same
            // list, so their order only sets the order of the reported errors.
            ValidateGeneralProperties(document, errors);
            ValidatePartner(document, errors);
            ValidateAllowedDocumentsPerProgramType(document, errors, clientConfiguration);
            ValidatePositions(document, errors);
            ValidateDocumentDates(document, errors);
            ValidatePayments(document, errors);
            // The SAF-T-only checks run just for clients with SupportOnlySafTExport set; otherwise
            // a missing DocumentId or missing Portugal additional fields are not reported.
            if (clientConfiguration.SupportOnlySafTExport)
            {
                ValidateOnlySaftVersion(document, errors);
            }

            return errors;
        }

        /// <summary>
        /// Requires a non-blank user Id; through the null-conditional access, a null User is
        /// reported the same way as a missing Id.
        /// </summary>
        private static void ValidateGeneralProperties(Document document, List<DocumentValidationError> errors)
        {
            if (String.IsNullOrWhiteSpace(document.User?.Id))
            {
                errors.Add(
                    new DocumentValidationError(
                        Common.Validation.ErrorLevel.Error,
                        DocumentLevel.Header,
                        "User Id is required",
                        ""
                        )
                    );
            }
        }

        /// <summary>
        /// Validates the document partner: whether one must exist, its identity fields, its billing
        /// (or default) and delivery addresses, and, for business partners, which tax identifiers
        /// are needed depending on whether the billing country matches the client's fiscal country.
        /// </summary>
        private static void ValidatePartner(Document document, List<DocumentValidationError> errors)
        {
            var guid = document.DocumentGuid;
            var partner = document.Partner;

            // A partner becomes mandatory only for a non-cancellation Invoice with at least one
            // BankAccount payment; the comparison with true makes a null Payments list count as
            // having no such payment.
            var hasPartnerPaymentTypeState = document.DocumentType == DocumentType.Invoice && document.Payments?.Any(p => p.PaymentType == PaymentType.BankAccount) == true && !document.CancellationDocument;
            if (partner == null)
            {
                if (hasPartnerPaymentTypeState)
                {
                    errors.Add(
                        new DocumentValidationError(
                            Common.Validation.ErrorLevel.Error,
                            DocumentLevel.Header,
                            $"Partner is required for document: {guid}",
                            ""
                            )
                        );
                }
                // Without a partner nothing further can be checked, whether or not an error was
                // just added.
                return;
            }

            // A missing IsBusiness is reported, and because GetValueOrDefault later reads null as
            // false, such a partner also skips the business checks.
            if (!partner.IsBusiness.HasValue)
            {
                errors.Add(
                    new DocumentValidationError(
                        Common.Validation.ErrorLevel.Error,
                        DocumentLevel.Header,
                        $"Partner ({nameof(Partner.IsBusiness)}) should be set for document: {guid}",
                        ""
                        )
                    );
            }

            // Id and Caption must both be non-blank; a whitespace-only value counts as missing.
            if (String.IsNullOrWhiteSpace(partner.Id))
            {
                errors.Add(
                    new DocumentValidationError(
                        Common.Validation.ErrorLevel.Error,
                        DocumentLevel.Header,
                        $"Partner {nameof(Partner.Id)} is null for document: {guid}",
                        ""
                        )
                    );
            }

            // VatNumber is optional here; only a non-blank value shorter than three characters is
            // rejected, so "PT" fails while an empty value passes.
            if (!String.IsNullOrWhiteSpace(partner.VatNumber) && partner.VatNumber.Length < 3)
            {
                errors.Add(
                    new DocumentValidationError(
                        Common.Validation.ErrorLevel.Error,
                        DocumentLevel.Header,
                        $"Partner {nameof(Partner.VatNumber)} has invalid length for document: {guid}",
                        ""
                        )
                    );
            }

            if (String.IsNullOrWhiteSpace(partner.Caption))
            {
                errors.Add(
                    new DocumentValidationError(
                        Common.Validation.ErrorLevel.Error,
                        DocumentLevel.Header,
                        $"Partner {nameof(Partner.Caption)} is null for document: {guid}",
                        ""
                        )
                    );
            }

            // Comprobar campos del pais - por defecto se usa la direccion de facturación para mostrar la dirección del partner
            var firstAddress = partner.Addresses.Where(a => a.AddressType == AddressType.BillingAddress).FirstOrDefault();
            // The first billing address takes priority; GetDefaultAddress is consulted only when
            // the partner has no billing address.
            if (firstAddress == null)
            {
                // no billing address set -> default address
                firstAddress = partner.GetDefaultAddress();
            }
            // An address that is null, or has all four fields blank, is skipped. Once any one
            // field is filled, ValidatePartnerAddress requires all four, so a street with no city
            // yields a City error.
            if (!IsEmptyAddress(firstAddress))
            {
                ValidatePartnerAddress(errors, firstAddress, guid);
            }

            // Comprobar campos del pais - opcionlamente cada partner (cliente) puede introducir una dirección de entrega
            var deliverAddress = partner.Addresses.Where(a => a.AddressType == AddressType.DeliveryAddress).FirstOrDefault();
            // The delivery address is optional and gets the same all-or-nothing treatment; only
            // the first DeliveryAddress is checked.
            if (!IsEmptyAddress(deliverAddress))
            {
                ValidatePartnerAddress(errors, deliverAddress, guid);
            }


            // Extra validaciones para empresas
            if (partner.IsBusiness.GetValueOrDefault())
            {
                // en esta fase por defecto se comprueba siempre la dirección de facturación
                var firstInvoiceAddress = partner.Addresses.Where(a => a.AddressType == AddressType.BillingAddress).FirstOrDefault();

                // The country is taken only from a billing address, never from the default-address
                // fallback used above. Without a billing address, countryCode is null and the
                // partner falls under the domestic rule below.
                var countryCode = firstInvoiceAddress?.CountryCode;

                var hasVatPartnerNumber = !String.IsNullOrWhiteSpace(partner.VatNumber);
                var hasTaxPartnerNumber = !String.IsNullOrWhiteSpace(partner.TaxNumber);

                // The client's own country as an ISO alpha-2 code, the reference for deciding
                // whether the partner is foreign.
                var isoAlpha2CountryCodeClient = FiscalCountryMapper.GetIsoAlpha2CountryCode(document.FiscalClient.FiscalCountry);

                // Stays false when the billing country is missing or matches the client's, which
                // makes the either-number rule below apply.
                var isIso2CodeDifferentFromClient = false;

                if (!String.IsNullOrWhiteSpace(countryCode))
                {
                    // align data
                    var isoAlpha2CountryCode = Common.Globalization.CultureInfo.GetIsoAlpha2Code(countryCode, "");

                    // The partner is foreign when its normalised code differs from the client's,
                    // for example a Portugal client with billing country "ES". Such a partner must
                    // have a VatNumber; a TaxNumber alone does not satisfy it.
                    if (isoAlpha2CountryCodeClient != isoAlpha2CountryCode)
                    {
                        isIso2CodeDifferentFromClient = true;
                        // Business partner from other countries must have a VAT number
                        if (!hasVatPartnerNumber)
                        {
                            errors.Add(
                                new DocumentValidationError(
                                    Common.Validation.ErrorLevel.Error,
                                    DocumentLevel.Header,
                                    $"Business partner with country code {isoAlpha2CountryCode} must have VatNumber",
                                    ""
                                    )
                                );
                        }
                    }
                }

                // otherwise VatNumber or TaxNumber must be present
                if (!isIso2CodeDifferentFromClient && !hasVatPartnerNumber && !hasTaxPartnerNumber)
                {
                    // Reached for domestic partners and for those without a billing country.
                    // Foreign partners are judged only by the VatNumber rule above, so they never
                    // get this second error as well.
                    errors.Add(
                        new DocumentValidationError(
                            Common.Validation.ErrorLevel.Error,
                            DocumentLevel.Header,
                            $"Business partner must have either {nameof(Partner.VatNumber)} or {nameof(Partner.TaxNumber)} for document: {guid}",
                            ""
                            )
                        );
                }

                // In case it is a business partner without VAT number but with a tax number
                // check the minimum lenght of the tax number
                if (!hasVatPartnerNumber & hasTaxPartnerNumber)
                {
                    // Applies only when TaxNumber is the sole identifier. When a VatNumber exists,
                    // the TaxNumber length is not checked, so TaxNumber "AB" alongside a VatNumber
                    // passes.
                    if (partner.TaxNumber.Length < 3)
                    {
                        errors.Add(
                            new DocumentValidationError(
                                Common.Validation.ErrorLevel.Error,
                                DocumentLevel.Header,
                                $"Partner {nameof(Partner.TaxNumber)} has invalid length for document: {guid}",
                                ""
                                )
                            );
                    }
                }
            }
        }

        /// <summary>
        /// Reports each blank field of one address as a separate error, so a fully blank address
        /// would give four errors; the callers above avoid that by filtering with IsEmptyAddress
        /// first.
        /// </summary>
        private static void ValidatePartnerAddress(List<DocumentValidationError> errors, DocumentAddress address, Guid documentGuid)
        {
            if (String.IsNullOrWhiteSpace(address.Street))
            {
                errors.Add(
                    new DocumentValidationError(
                        Common.Validation.ErrorLevel.Error,
                        DocumentLevel.Header,
                        $"Partner address {nameof(Address.Street)} is null for document: {documentGuid}",
                        ""
                        )
                    );
            }
            if (String.IsNullOrWhiteSpace(address.City))
            {
                errors.Add(
                    new DocumentValidationError(
                        Common.Validation.ErrorLevel.Error,
                        DocumentLevel.Header,
                        $"Partner address {nameof(Address.City)} is null for document: {documentGuid}",
                        ""
                        )
                    );
            }
            if (String.IsNullOrWhiteSpace(address.PostalCode))
            {
                errors.Add(
                    new DocumentValidationError(
                        Common.Validation.ErrorLevel.Error,
                        DocumentLevel.Header,
                        $"Partner address {nameof(Address.PostalCode)} is null for document: {documentGuid}",
                        ""
                        )
                    );
            }

            if (String.IsNullOrWhiteSpace(address.CountryCode))
            {
                errors.Add(
                    new DocumentValidationError(
                        Common.Validation.ErrorLevel.Error,
                        DocumentLevel.Header,
                        $"Partner address {nameof(Address.CountryCode)} is null for document: {documentGuid}",
                        ""
                        )
                    );
            }
        }

        /// <summary>
        /// A missing ProgramType is reported and ends this check early, so the Receipts rule below
        /// is never evaluated.
        /// </summary>
        private static void ValidateAllowedDocumentsPerProgramType(Document document, List<DocumentValidationError> errors, ClientConfigurationPortugal clientConfiguration)
        {
            if (clientConfiguration.ProgramType == null)
            {
                errors.Add(
                    new DocumentValidationError(
                        Common.Validation.ErrorLevel.Error,
                        DocumentLevel.Header,
                        "ProgramType is required",
                        ""
                        )
                    );
                return;
            }

            // A Receipts program may not issue Invoice documents; every other pairing of program
            // type and document type passes.
            if ((clientConfiguration.ProgramType == ProgramType.Receipts) && document.DocumentType == DocumentType.Invoice)
            {
                errors.Add(
                    new DocumentValidationError(
                        Common.Validation.ErrorLevel.Error,
                        DocumentLevel.Header,
                        "It is not allowed to issue Invoice for Program Type Receipts",
                        ""
                        )
                    );
            }
        }

        /// <summary>
        /// Only positions deriving from DocumentPositionItemBase are checked, and other position
        /// kinds are skipped. The errors carry DocumentLevel.Position but do not say which position
        /// failed, and each failing position adds its own copy.
        /// </summary>
        private static void ValidatePositions(Document document, List<DocumentValidationError> errors)
        {
            foreach (var position in document.Positions.Where(p => p is DocumentPositionItemBase).Cast<DocumentPositionItemBase>())
            {
                // A null QuantityUnit, or an IsoCode that is null or 0, counts as missing.
                if (position.QuantityUnit == null || position.QuantityUnit.IsoCode.GetValueOrDefault() == 0)
                {
                    errors.Add(
                        new DocumentValidationError(
                            Common.Validation.ErrorLevel.Error,
                            DocumentLevel.Position,
                            "Quantity unit IsoCode is required",
                            ""
                            )
                        );
                }

                // The serial number is required only for the DocumentPositionItem subtype, not for
                // every item-base position.
                if (position is DocumentPositionItem itemPosition && String.IsNullOrWhiteSpace(itemPosition.ItemSerialNumber))
                {
                    errors.Add(
                        new DocumentValidationError(
                            Common.Validation.ErrorLevel.Error,
                            DocumentLevel.Position,
                            "ItemSerialNumber is required",
                            ""
                            )
                        );
                }
            }
        }

        private static void ValidateDocumentDates(Document document, List<DocumentValidationError> errors)
        {
            // Only invoices need ServicePeriodEnd; no other date and no other document type is
            // checked.
            if (document.DocumentType == DocumentType.Invoice)
            {
                if (!document.ServicePeriodEnd.HasValue)
                {
                    errors.Add(
                        new DocumentValidationError(
                            Common.Validation.ErrorLevel.Error,
                            DocumentLevel.Header,
                            $"{nameof(Document.ServicePeriodEnd)} is required for DocumentType.Invoice for document: {document.DocumentGuid}",
                            ""
                            )
                        );
                }
            }
        }

        /// <summary>
        /// Enforces two payment rules: at most one currency other than EUR, and a single exchange
        /// rate across all non-EUR payments. A null Payments list passes both.
        /// </summary>
        private static void ValidatePayments(Document document, List<DocumentValidationError> errors)
        {
            if (document.Payments == null)
            {
                return;
            }

            // All payments should have the same currency
            int distinctItems = document.Payments
                .Select(p => (p as DocumentPayment).CurrencyIsoCode)
                .Where(c => c.ToUpper() != "EUR")
                .Distinct().Count();

            // Counts distinct non-EUR currency codes, with EUR matched regardless of case.
            // Payments in EUR, USD and USD give 1 and pass; EUR, USD and GBP give 2 and fail.
            if (distinctItems > 1)
            {
                errors.Add(
                    new DocumentValidationError(
                        Common.Validation.ErrorLevel.Error,
                        DocumentLevel.Payment,
                        "Just one currency except EUR is allowed",
                        ""
                        )
                    );
            }

            // All payments should have the same exchange rate
            distinctItems = document.Payments
                .Where(c => c.CurrencyIsoCode.ToUpper() != "EUR")
                .Select(p => p.ForeignAmountExchangeRate)
                .Distinct()
                .Count();

            // Counts distinct exchange rates among non-EUR payments only, so EUR payments may
            // carry any rate. USD at 1.1 and 1.1 passes; USD at 1.1 and 1.2 fails, even though
            // only one foreign currency is involved.
            if (distinctItems > 1)
            {
                errors.Add(
                    new DocumentValidationError(
                        Common.Validation.ErrorLevel.Error,
                        DocumentLevel.Payment,
                        "It is not allowed to have different exchange rates",
                        ""
                        )
                    );
            }
        }

        /// <summary>
        /// Checks only that DocumentId is non-blank and that the four Portugal additional-field
        /// keys exist. The values behind the keys are not inspected, so a key that is present with
        /// an empty value passes.
        /// </summary>
        private static void ValidateOnlySaftVersion(Document document, List<DocumentValidationError> errors)
        {
            // this is required since validation ATCUD, Hash, Document type, Invoice NO
            if (String.IsNullOrWhiteSpace(document.DocumentId))
            {
                errors.Add(
                    new DocumentValidationError(
                        Common.Validation.ErrorLevel.Error,
                        DocumentLevel.Header,
                        $"Value for {nameof(Document.DocumentId)} is required",
                        ""
                        )
                    );
            }

            // Each missing key adds its own error, so a document lacking DocumentId and all four
            // keys reports five errors.
            if (!document.AdditionalFields.ContainsKey(PortugalDocumentAdditionalFields.HashControl))
            {
                errors.Add(
                    new DocumentValidationError(
                        Common.Validation.ErrorLevel.Error,
                        DocumentLevel.Header,
                        $"Value for hash control is required with key {PortugalDocumentAdditionalFields.HashControl}",
                        ""
                        )
                    );
            }

            if (!document.AdditionalFields.ContainsKey(PortugalDocumentAdditionalFields.ATCUD))
            {
                errors.Add(
                    new DocumentValidationError(
                        Common.Validation.ErrorLevel.Error,
                        DocumentLevel.Header,
                        $"Value for ATCUD is required with key {PortugalDocumentAdditionalFields.ATCUD}",
                        ""
                        )
                    );
            }

            if (!document.AdditionalFields.ContainsKey(PortugalDocumentAdditionalFields.Hash))
            {
                errors.Add(
                    new DocumentValidationError(
                        Common.Validation.ErrorLevel.Error,
                        DocumentLevel.Header,
                        $"Value for hash is required with key {PortugalDocumentAdditionalFields.Hash}",
                        ""
                        )
                    );
            }

            if (!document.AdditionalFields.ContainsKey(PortugalDocumentAdditionalFields.FiscalDocumentType))
            {
                errors.Add(
                    new DocumentValidationError(
                        Common.Validation.ErrorLevel.Error,
                        DocumentLevel.Header,
                        $"Value for document type is required with key {PortugalDocumentAdditionalFields.FiscalDocumentType}",
                        ""
                        )
                    );
            }
        }

        /// <summary>
        /// True for null, or when street, city, postal code and country code are all blank; one
        /// filled field is enough to make the address non-empty.
        /// </summary>
        private static bool IsEmptyAddress(Address address)
        {
            if (address == null)
            {
                return true;
            }

            return String.IsNullOrWhiteSpace(address.PostalCode)
                && String.IsNullOrWhiteSpace(address.Street)
                && String.IsNullOrWhiteSpace(address.City)
                && String.IsNullOrWhiteSpace(address.CountryCode);
        }
    }
}
