/*
 * Bit flags combined for each certificate; Unknown (0) means no bit was set.
 */
using System;

namespace NorleZo.Fiscalisation.Implementation.Lithuania.SecurityModule.Communication
{
    [Flags]
    public enum CertificateStatusCode : byte
    {
        Unknown = 0,
        Exists = 1,
        Valid = 2,
        WillExpireSoon = 4
    }
}
