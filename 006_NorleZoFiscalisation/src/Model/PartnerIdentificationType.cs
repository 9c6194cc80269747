/*
 * Kinds of identity document for a partner; Passport, 0, is the default.
 */
namespace NorleZo.Fiscalisation.Model;

public enum PartnerIdentificationType
{
    Passport = 0,
    OfficialIdDocument = 1,
    ResidenceCertificate = 2,
    Other = 3,
    BusinessIdentificationNumber = 4, // used by Slovakia
}
