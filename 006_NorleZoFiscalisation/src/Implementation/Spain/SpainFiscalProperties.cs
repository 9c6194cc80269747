/*
 * Supplies the Spanish country module's answers to the base class's property queries: supported
 * document, payment, transaction and sector types, identification rules, VAT definitions and
 * endpoint settings. Regions fall into two disjoint groups, one for TicketBai and one for
 * Verifactu, and Regions turns them into the strings a client stores as FiscalRegion. The same
 * enum-name strings key the per-region TicketBai settings, so a client's region string also
 * selects its endpoint set. ValidateClientImplementation brings these together: it checks a
 * client's tax number, region, software details and Spain configuration, and it reports every
 * problem it finds rather than stopping at the first.
 */
using NorleZo.Fiscalisation.Configuration;
using static NorleZo.Fiscalisation.Configuration.CompanyIdentification;
using NorleZo.Fiscalisation.Entities;
using NorleZo.Fiscalisation.Implementation.Spain.TicketBai;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.Document;
using NorleZo.Fiscalisation.Model.Helper;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using NorleZo.Common.Validation;
using NorleZo.Fiscalisation.Implementation.Spain.Verifactu;

namespace NorleZo.Fiscalisation.Implementation.Spain
{
    public class SpainFiscalProperties : FiscalCountryPropertiesBase<SpainFiscalisationRequiredAttribute>
    {
        /// <summary>
        /// These are the TicketBai regions, and none of them appears in VerifactuRegions, so a
        /// parsed region can satisfy at most one of the two system checks in
        /// ValidateClientImplementation. Both lists are public, static and mutable, so an edit made
        /// anywhere changes FiscalRegions and validation for every instance.
        /// </summary>
        public static List<Region> TicketBaiRegions = new List<Region>
        {
            Region.Araba,
            Region.Bizkaia,
            Region.Gipuzkoa
        };

        /// <summary>
        /// Seventeen regions belong to Verifactu. Navarre has a name in Regions but sits in neither
        /// list, so FiscalRegions omits it. A client set to "Navarre" therefore fails the fiscal
        /// region check even though Enum.TryParse accepts the name.
        /// </summary>
        public static List<Region> VerifactuRegions = new List<Region>
        {
            Region.Andalusia,
            Region.Aragon,
            Region.Asturias,
            Region.IslasBaleares,
            Region.IslasCanarias,
            Region.Cantabria,
            Region.CastileyLeon,
            Region.CastileLaMancha,
            Region.Catalonia,
            Region.Extremadura,
            Region.Galicia,
            Region.LaRioja,
            Region.Madrid,
            Region.Murcia,
            Region.Valencia,
            Region.Ceuta,
            Region.Melilla
        };
        /// <summary>
        /// These identification values are static and not readonly, so an assignment from anywhere
        /// changes them for every user of the class.
        /// </summary>
        public static string IdSistemaInformatico = "F1";
        public static string SoftwareCompanyName = "NorleZo Software GmbH";
        public static string SoftwareCompanyTaxNumber = "ATU00000000";
        public static int SoftwareCompanyCountry = 14;

        /// <summary>
        /// Each UrlStore here pairs a production address with a test address. Readonly fixes only
        /// the field's reference, so the object's properties, Production included, can still be set
        /// after construction. The NIF verification store holds the same address for test and for
        /// production.
        /// </summary>
        public readonly VerifactuProperties verifactuProperties = new VerifactuProperties
        {
            VerifactuSOAPUrl = new UrlStore
            {
                ProdUrl = "https://www1.agenciatributaria.gob.es/wlpl/TIKE-CONT/ws/SistemaFacturacion/VerifactuSOAP",
                TestUrl = "https://prewww1.aeat.es/wlpl/TIKE-CONT/ws/SistemaFacturacion/VerifactuSOAP"
            },
            NIFVerificationUrl =  new UrlStore
            {
                ProdUrl = "https://www1.agenciatributaria.gob.es/wlpl/BURT-JDIT/ws/VNifV2SOAP",
                TestUrl = "https://www1.agenciatributaria.gob.es/wlpl/BURT-JDIT/ws/VNifV2SOAP"
            },
            QrCodeUrl = new UrlStore
            {
                ProdUrl = "https://www2.agenciatributaria.gob.es/wlpl/TIKE-CONT/ValidarQR",
                TestUrl = "https://prewww2.aeat.es/wlpl/TIKE-CONT/ValidarQR"
            },
            XsdUrl = "https://www2.agenciatributaria.gob.es/static_files/common/internet/dep/aplicaciones/es/aeat/tike/cont/ws/SuministroLR.xsd",
            Production = false
        };
        public override FiscalCountry FiscalCountry => FiscalCountry.Spain;
        public override Version CountryModuleVersion => new Version(1, 2, 9);

        public override CertificationType CertificationType
        {
            get
            {
                return CertificationType.NotNecessary;
            }
        }

        public override string SupportedLegislation
        {
            get
            {
                return
                    "TicketBAI ARAVA-ALAVA 1.2.1; TicketBAI BIZKAIA-BATUZ 1.2; TicketBAI GIPUZKOA 1.2.1; Verifactu";
            }
        }

        /// <summary>
        /// Expression-bodied and getter lists in this class are built anew on every read, so a
        /// caller that changes a returned list does not affect later reads.
        /// </summary>
        public override List<PlatformType> SupportedPlatformTypes => new List<PlatformType>
        {
            PlatformType.Linux, 
            PlatformType.Windows,
            PlatformType.Ios,
            PlatformType.Android
        };

        public override FiscalisationType FiscalisationType
        {
            get
            {
                return FiscalisationType.SignatureWithOnline;
            }
        }

        public override bool FiscalLineInterface
        {
            get { return false; }
        }

        /// <summary>
        /// Only receipts and invoices are marked fiscal, and both also appear in
        /// SupportedDocumentTypes below.
        /// </summary>
        public override List<DocumentType> FiscalDocumentTypes
        {
            get
            {
                return new List<DocumentType>
                {
                    DocumentType.Receipt,
                    DocumentType.Invoice
                };
            }
        }

        public override List<FiscalModuleEnvironment> SupportedEnvironments
        {
            get
            {
                return new List<FiscalModuleEnvironment>
                {
                    FiscalModuleEnvironment.Local,
                    FiscalModuleEnvironment.Cloud
                };
            }
        }

        public override List<DocumentType> SupportedDocumentTypes
        {
            get
            {
                return new List<DocumentType>
                {
                    DocumentType.Receipt,
                    DocumentType.EndOfDay,
                    DocumentType.OpeningBalance,
                    DocumentType.NullReceipt,
                    DocumentType.PayIn,
                    DocumentType.PayOut,
                    DocumentType.Invoice,
                    DocumentType.LongTermOrder,
                    DocumentType.PreliminaryReceipt,
                    DocumentType.CustomerOrder,
                    DocumentType.DeliveryNote,
                    DocumentType.Inventory,
                    DocumentType.ProformaInvoice,
                    DocumentType.Purchase,
                    DocumentType.CashCheck,
                    DocumentType.PaymentReceipt,
                    DocumentType.AuditLog
                };
            }
        }

        /// <summary>
        /// No type appears both here and in SupportedDocumentTypes. The payment and business
        /// transaction Supported/NotSupported pairs below are disjoint in the same way.
        /// </summary>
        public override List<DocumentType> NotSupportedDocumentTypes
        {
            get
            {
                return new List<DocumentType>()
                {
                    DocumentType.MiscellaneousNonFiscal,
                    DocumentType.PrintingReceipt
                };
            }
        }

        public override List<PaymentType> SupportedPaymentTypes
        {
            get
            {
                return new List<PaymentType>
                {
                    PaymentType.Crypto,
                    PaymentType.BankAccount,
                    PaymentType.Cash,
                    PaymentType.Cheque,
                    PaymentType.CreditCard,
                    PaymentType.CreditNote,
                    PaymentType.Deposit,
                    PaymentType.EcCard,
                    PaymentType.CustomerCard,
                    PaymentType.MobilePhoneApps,
                    PaymentType.MultiPurposeVoucher,
                    PaymentType.NoCash,
                    PaymentType.None,
                    PaymentType.Loyalty,
                    PaymentType.PaymentProvider
                };
            }
        }

        public override List<PaymentType> NotSupportedPaymentTypes
        {
            get
            {
                return new List<PaymentType>()
                {
                    PaymentType.SinglePurposeVoucher
                };
            }
        }

        public override List<PaymentType> OverpaymentNotAllowed
        {
            get { return new List<PaymentType>(); }
        }

        /// <summary>
        /// SinglePurposeVoucher is supported here as a business transaction type, while the payment
        /// type of the same name is listed as not supported; the two belong to different enums.
        /// </summary>
        public override List<BusinessTransactionType> SupportedBusinessTransactionTypes
        {
            get
            {
                return new List<BusinessTransactionType>
                {
                    BusinessTransactionType.PayIn,
                    BusinessTransactionType.PayOut,
                    BusinessTransactionType.Revenue,
                    BusinessTransactionType.MoneyTransfer,
                    BusinessTransactionType.MultiPurposeVoucher, 
                    BusinessTransactionType.SinglePurposeVoucher,
                    BusinessTransactionType.CashDifference,
                    BusinessTransactionType.Tip,
                    BusinessTransactionType.CompanyTip,
                    BusinessTransactionType.DepositOnEmpties
                };
            }
        }

        public override List<BusinessTransactionType> NotSupportedBusinessTransactionTypes
        {
            get
            {
                return new List<BusinessTransactionType>()
                {
                    BusinessTransactionType.GrantGenuine,
                    BusinessTransactionType.GrantUnreal,
                    BusinessTransactionType.Deposit,
                    BusinessTransactionType.Discount
                };
            }
        }

        /// <summary>
        /// This delegates to SpainValidation, so the VAT table has one source, which TaxFreeVat
        /// also reads.
        /// </summary>
        public override ReadOnlyCollection<NorleZo.Fiscalisation.Model.Vat> SupportedVatDefinitions
        {
            get
            {
                return SpainValidation.SupportedVatDefinitions;
            }
        }

        /// <summary>
        /// A new dictionary is returned on each read, with the tax number (NIF) mandatory and the
        /// VAT number optional. ValidateClientImplementation checks only the mandatory tax number.
        /// </summary>
        public override Dictionary<IdentificationType, CompanyIdentificationInformation> CompanyIdentification
        {
            get
            {
                return new Dictionary<IdentificationType, CompanyIdentificationInformation>
                {
                    {
                       IdentificationType.VatNumber
                       , new CompanyIdentificationInformation(
                          "Número IVA",
                           MandatoryType.Optional,
                           "")
                    },
                    {
                        IdentificationType.TaxNumber, new CompanyIdentificationInformation(
                            "NIF",
                            MandatoryType.Mandatory,
                            "")
                    },
                };
            }
        }

        public override bool CustomerDisplayMandatory
        {
            get { return false; }
        }

        public override bool TerminalSlaveSupported
        {
            get { return true; }
        }

        public override bool AuditLogMandatory
        {
            get { return false; }
        }

        public override bool MustRecordDocumentReprint
        {
            get { return false; }
        }

        public override ReceiptDomain ReprintAllowedDomain
        {
            get { return ReceiptDomain.All; }
        }

        public override bool MustSendClosingPerDay
        {
            get { return false; }
        }

        public override int MaximumHourIntervalForClosing
        {
            get { return -1; }
        }

        public override ReturnAndSaleBehavior ReturnAndSaleBehavior
        {
            get { return ReturnAndSaleBehavior.MultiReceipt; }
        }

        public override ReceiptDomain ReturnDomainAllowed
        {
            get { return ReceiptDomain.All; }
        }

        public override ReturnReferenceBehavior ReturnReferenceBehavior
        {
            get { return ReturnReferenceBehavior.Single; }
        }

        public override bool PrintFiscalDocumentNumber
        {
            get { return false; }
        }

        public override string GetCloudArchiveAccessLicense
        {
            get { return "CloudArchiveES"; }
        }

        public override Vat TaxFreeVat
        {
            get
            {
                // First throws InvalidOperationException when no definition has VatIdentification
                // 5, so reading this property depends on the SpainValidation table keeping such an
                // entry.
                return SpainValidation.SupportedVatDefinitions.First(f => f.VatIdentification == 5);
            }
        }

        public override List<string> FiscalRegions
        {
            get
            {
                // TicketBai regions come first, then Verifactu ones, and each passes through
                // Regions, giving 20 names from "Araba" to "Melilla". Every region in both lists
                // has a name entry; an unmapped one would throw when the list is built. Validation
                // compares these strings with ==, so FiscalRegion must match their exact spelling
                // and case.
                return new List<string>(Regions.GetRegions(TicketBaiRegions.Concat(VerifactuRegions)));
            }
        }

        /// <summary>
        /// The keys come from Region.ToString(), which yields the enum identifier, so they equal
        /// the Regions names and FiscalRegions strings; for example, Region.Bizkaia gives
        /// "Bizkaia". Lookups use the inner Dictionary's default comparer, so they are
        /// case-sensitive. A new read-only dictionary is built on each read.
        /// </summary>
        public ReadOnlyDictionary<string, TicketBaiProperties> FiscalRegionTicketBaiProperties
        {
            get
            {
                // Each region entry holds a signature policy id with its hash, test and production
                // pairs for the QR, invoice and cancellation endpoints, Production set to false,
                // and test client identity values. For Bizkaia, invoices and cancellations share
                // one endpoint, and the QR test and production addresses are identical.
                return new ReadOnlyDictionary<string, TicketBaiProperties>(new Dictionary<string, TicketBaiProperties> { 
                    {Region.Gipuzkoa.ToString(), new TicketBaiProperties { 
                        PolicyId = "https://www.gipuzkoa.eus/ticketbai/sinadura", 
                        PolicyIdHash = "vSe1CH7eAFVkGN0X2Y7Nl9XGUoBnziDA5BGUSsyt8mg=",
                        QrCodeUrl = new UrlStore()
                        {
                            TestUrl = "https://tbai.prep.gipuzkoa.eus/qr/",
                            ProdUrl = "https://tbai.egoitza.gipuzkoa.eus/qr/"
                        },
                        InvoiceUrl = new UrlStore()
                        {
                            TestUrl = "https://tbai-prep.egoitza.gipuzkoa.eus/WAS/HACI/HTBRecepcionFacturasWEB/rest/recepcionFacturas/alta",
                            ProdUrl = "https://tbai-z.egoitza.gipuzkoa.eus/sarrerak/alta"
                        },
                        CancelInvoiceUrl = new UrlStore()
                        {
                            TestUrl = "https://tbai-prep.egoitza.gipuzkoa.eus/WAS/HACI/HTBRecepcionFacturasWEB/rest/recepcionFacturas/anulacion",
                            ProdUrl = "https://tbai-z.egoitza.gipuzkoa.eus/sarrerak/baja"
                        },
                        Production = false,
                        EmisorNIFTestClient = "A99800948",
                        RazonSocialTestClient = "tM3rBgPAdLLqAgaVvqdBFV8k6YNiCe"
                    } },
                    {Region.Araba.ToString(), new TicketBaiProperties {
                        PolicyId = "https://ticketbai.araba.eus/tbai/sinadura/",
                        PolicyIdHash = "d69VEBc4ED4QbwnDtCA2JESgJiw+rwzfutcaSl5gYvM=",
                        QrCodeUrl = new UrlStore()
                        {
                            TestUrl = "https://pruebas-ticketbai.araba.eus/tbai/qrtbai/",
                            ProdUrl = "https://ticketbai.araba.eus/tbai/qrtbai/"
                        },
                        InvoiceUrl = new UrlStore()
                        {
                            TestUrl = "https://pruebas-ticketbai.araba.eus/TicketBAI/v1/facturas/",
                            ProdUrl = "https://ticketbai.araba.eus/TicketBAI/v1/facturas/"
                        },
                        CancelInvoiceUrl = new UrlStore()
                        {
                            TestUrl = "https://pruebas-ticketbai.araba.eus/TicketBAI/v1/anulaciones/",
                            ProdUrl = "https://ticketbai.araba.eus/TicketBAI/v1/anulaciones/"
                        },
                        Production = false,
                        EmisorNIFTestClient = "B00000000",
                        RazonSocialTestClient = "NorleZo Software GmbH",
                        DeveloperTestLicense = "DEVELOPER_TEST_LICENSE_PLACEHOLDER"
                    } },
                    {Region.Bizkaia.ToString(), new TicketBaiProperties {
                        PolicyId = "https://www.batuz.eus/fitxategiak/batuz/ticketbai/sinadura_elektronikoaren_zehaztapenak_especificaciones_de_la_firma_electronica_v1_0.pdf",
                        PolicyIdHash = "Quzn98x3PMbSHwbUzaj5f5KOpiH0u8bvmwbbbNkO9Es=",
                        QrCodeUrl = new UrlStore()
                        {
                            TestUrl = "https://batuz.eus/QRTBAI/",
                            ProdUrl = "https://batuz.eus/QRTBAI/"
                        },
                        InvoiceUrl = new UrlStore()
                        {
                            TestUrl = "https://pruesarrerak.bizkaia.eus/N3B4000M/aurkezpena",
                            ProdUrl = "https://sarrerak.bizkaia.eus/N3B4000M/aurkezpena"
                        },
                        CancelInvoiceUrl = new UrlStore()
                        {
                            TestUrl = "https://pruesarrerak.bizkaia.eus/N3B4000M/aurkezpena",
                            ProdUrl = "https://sarrerak.bizkaia.eus/N3B4000M/aurkezpena"
                        },
                        Production = false,
                        EmisorNIFTestClient = "A99800948",
                        RazonSocialTestClient = "tM3rBgPAdLLqAgaVvqdBFV8k6YNiCe"
                    } }
                });
            }
        }

        public override string RequiredTimeZone => null;

        public override bool SurchargesPossible
        {
            get { return true; }
        }
        public override bool TrainingModeAllowed
        {
            get { return false; }
        }

        public override bool AdditionalTaxesMayApply
        {
            get { return false; }
        }

        /// <summary>
        /// A null or non-Spain client makes the method throw instead of adding an error. After
        /// that, every check runs independently and adds to one list, so a client can get several
        /// errors at once. For example, FiscalRegion "Madrid" with a TicketBai configuration and an
        /// empty developer license yields two errors besides any tax number or software ones: the
        /// missing license and the region mismatch.
        /// </summary>
        protected override List<ValidationError> ValidateClientImplementation(FiscalClient client, bool isNewClient)
        {
            if (client == null) throw new ArgumentNullException("client");
            if (client.FiscalCountry != FiscalCountry.Spain)
            {
                throw new ArgumentException("Client is not a spain client.");
            }

            List<ValidationError> errors = new List<ValidationError>();

            // Only the tax number is required here, matching the single Mandatory entry in
            // CompanyIdentification; this method does not check the VAT number.
            if (!CompanyIdentificationSet(client, IdentificationType.TaxNumber))
            {
                errors.Add(new ValidationError(ErrorLevel.Error,
                    "Tax number must be set for spain fiscal client.", ""));
            }

            // The membership test uses ==, so it is ordinal and case-sensitive. "madrid" fails it
            // even though the case-insensitive Enum.TryParse below accepts it.
            if (string.IsNullOrEmpty(client.FiscalRegion))
            {
                errors.Add(new ValidationError(ErrorLevel.Error,
                    "Fiscal region must be set.", ""));
            }
            else if (!FiscalRegions.Any(a => a == client.FiscalRegion))
            {
                errors.Add(new ValidationError(ErrorLevel.Error,
                    "Fiscal region must be one of the fiscal regions of the fiscal country properties.", ""));
            }

            // The null-conditional covers both a missing CashRegister and a missing Software.
            // Because of that, the else branch can read Brand and Version without a null
            // reference.
            if (client.CashRegister?.Software == null)
            {
                errors.Add(new ValidationError(ErrorLevel.Error,
                    "Software element in configuration must be set.", ""));
            }
            else
            {
                if (string.IsNullOrEmpty(client.CashRegister.Software.Brand))
                {
                    errors.Add(new ValidationError(ErrorLevel.Error,
                        "Software.Brand element in configuration must be set.", ""));
                }

                if (string.IsNullOrEmpty(client.CashRegister.Software.Version))
                {
                    errors.Add(new ValidationError(ErrorLevel.Error,
                        "Software.Version element in configuration must be set.", ""));
                }
            }

            // This parse ignores case, so "ARABA" gives Region.Araba. It returns false for null or
            // empty input, so an unset region produces this error in addition to "Fiscal region
            // must be set".
            var successfulParse = Enum.TryParse(client.FiscalRegion,true, out Region region);

            if(!successfulParse)
            {
                errors.Add(new ValidationError(ErrorLevel.Error,
                    $"Region {client.FiscalRegion} is not valid region", ""));
            }

            // The as cast yields null both when no configuration is attached and when it is
            // another type, and both cases get the same error.
            var config = client.FiscalModulImplementationConfiguration as ClientConfigurationSpain;

            if (config == null)
            {
                errors.Add(new ValidationError(ErrorLevel.Error,
                    "Client configuration for spain not set.", ""));
            }
            else
            {
                // The developer license is required only when the system is TicketBai; Verifactu
                // configurations skip this check.
                if (config.FiscalAuthoritySystem == FiscalAuthoritySystemSpain.TicketBai && string.IsNullOrEmpty(config.TicketBaiDevLicense))
                {
                    errors.Add(new ValidationError(ErrorLevel.Error,
                        "TicketBai developer license must be set.", ""));
                }

                // This check needs successfulParse because a failed parse leaves region at
                // default(Region). Without the guard, that default value would be tested against
                // the lists as if it were a real choice, while the parse error above already
                // reports the bad input.
                if (successfulParse && config.FiscalAuthoritySystem == FiscalAuthoritySystemSpain.TicketBai &&
                    !TicketBaiRegions.Contains(region))
                {
                    errors.Add(new ValidationError(ErrorLevel.Error,
                        $"TicketBai configuration is assigned to invalid region {client.FiscalRegion}", ""));
                }

                // The same rule applies to Verifactu. Because the lists are disjoint, "Araba"
                // under Verifactu fails here, while "Araba" under TicketBai passes the check
                // above.
                if (successfulParse && config.FiscalAuthoritySystem == FiscalAuthoritySystemSpain.Verifactu &&
                    !VerifactuRegions.Contains(region))
                {
                    errors.Add(new ValidationError(ErrorLevel.Error,
                        $"Verifactu configuration is assigned to invalid region {client.FiscalRegion}", ""));
                }
            }

            // An empty list means the client passed every check in this method.
            return errors;
        }

        /// <summary>
        /// The same seven sectors, in the same order, get legislation data in FiscalBusinessSectors
        /// below.
        /// </summary>
        public override List<BusinessSector> SupportedBusinessSectors => new List<BusinessSector>
        {
            BusinessSector.Retail,
            BusinessSector.Hospitality,
            BusinessSector.PersonTransport,
            BusinessSector.ECharging,
            BusinessSector.Parking,
            BusinessSector.VendingMachines,
            BusinessSector.GasStation
        };

        /// <summary>
        /// Each sector gets null Remarks and one legislation record with Id 1 and the same
        /// description.
        /// </summary>
        public override List<BusinessSectorData> FiscalBusinessSectors => new List<BusinessSectorData>
        {
            new BusinessSectorData(){ BusinessSector = BusinessSector.Retail, Remarks = null, Legislations = new List<BusinessSectorLegislations>
            {
                new BusinessSectorLegislations()
                {
                    // Every sector's list holds only this one record, so the Id is unique only
                    // within its sector.
                    Id = 1,
                    Description = "Real Decreto 1007/2023"
                }
            } },
            new BusinessSectorData(){ BusinessSector = BusinessSector.Hospitality, Remarks = null, Legislations = new List<BusinessSectorLegislations>
            {
                new BusinessSectorLegislations()
                {
                    Id = 1,
                    Description = "Real Decreto 1007/2023"
                }
            } },
            new BusinessSectorData(){ BusinessSector = BusinessSector.PersonTransport, Remarks = null, Legislations = new List<BusinessSectorLegislations>
            {
                new BusinessSectorLegislations()
                {
                    Id = 1,
                    Description = "Real Decreto 1007/2023"
                }
            } },
            new BusinessSectorData(){ BusinessSector = BusinessSector.ECharging, Remarks = null, Legislations = new List<BusinessSectorLegislations>
            {
                new BusinessSectorLegislations()
                {
                    Id = 1,
                    Description = "Real Decreto 1007/2023"
                }
            } },
            new BusinessSectorData(){ BusinessSector = BusinessSector.Parking, Remarks = null, Legislations = new List<BusinessSectorLegislations>
            {
                new BusinessSectorLegislations()
                {
                    Id = 1,
                    Description = "Real Decreto 1007/2023"
                }
            } },
            new BusinessSectorData(){ BusinessSector = BusinessSector.VendingMachines, Remarks = null, Legislations = new List<BusinessSectorLegislations>
            {
                new BusinessSectorLegislations()
                {
                    Id = 1,
                    Description = "Real Decreto 1007/2023"
                }
            } },
            new BusinessSectorData(){ BusinessSector = BusinessSector.GasStation, Remarks = null, Legislations = new List<BusinessSectorLegislations>
            {
                new BusinessSectorLegislations()
                {
                    Id = 1,
                    Description = "Real Decreto 1007/2023"
                }
            } }
        };
    }
}
