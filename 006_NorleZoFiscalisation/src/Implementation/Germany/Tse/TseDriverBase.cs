/*
 * Shared ground for the German TSE drivers: parameter name constants, encryption of parameter
 * values, reading one parameter from a TseConfiguration, and a catalogue of the supported drivers
 * with the parameters each takes. Encryption uses a password built from the client id plus a fixed
 * salt. Both directions pass through values that are empty or already in the target form, so they
 * can be applied to lists mixing plain and encrypted values. GetTseParameter ties these together:
 * it finds a stored parameter by name and decrypts it on the way out when it is encrypted.
 */
using NorleZo.Common.Logging;
using NorleZo.Common.Security;
using NorleZo.Common.Validation;
using NorleZo.Fiscalisation.Configuration;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace NorleZo.Fiscalisation.Implementation.Germany.Tse;

public abstract class TseDriverBase : LoggingBase
{
    /// <summary>
    /// These strings are the keys stored in TseConfiguration.TseParameter and the ParameterInfo
    /// names in the catalogue. GetTseParameter matches them by exact, case-sensitive comparison, so
    /// changing a value stops stored parameters from being found; the differing casing between
    /// drivers is part of each key.
    /// </summary>
    public const string FiskalyCloud_ApiKeyParameterName = "apiKey";
    public const string FiskalyCloud_ApiSecretParameterName = "apiSecret";
    public const string FiskalyCloud_TseMaxClientsParameterName = "tseMaxClients";
    public const string FiskalyCloud_TseAdminPukParameterName = "tseAdminPuk";
    public const string FiskalyCloud_TseAdminPinParameterName = "tseAdminPin";
    public const string FiskalyCloud_TseConnectionTimeout = "tseConnectionTimeout";

    public const string SwissbitCloudTse_ConnectorUrlParameterName = "connectorUrl";
    public const string SwissbitCloudTse_ErsCodeParameterName = "ErsCode";
    public const string SwissbitCloudTse_FccIdParameterName = "FccId";
    public const string SwissbitCloudTse_FccSecretParameterName = "FccSecret";
    public const string SwissbitCloudTse_TseSerialParameterName = "TseConfiguredSerial";

    public const string SwissbitHardware_AdminPukParameterName = "adminPuk";
    public const string SwissbitHardware_AdminPinParameterName = "adminPin";
    public const string SwissbitHardware_TimeAdminPinParameterName = "timeAdminPin";
    public const string SwissbitHardware_SecuritySeedParameterName = "securitySeed";

    public const string SwissbitCloud2Tse_TseSerialNumberParameterName = "tseSerialNumber";
    public const string SwissbitCloud2Tse_TseAccessTokenParameterName = "tseAccessToken";


    /// <summary>
    /// Null or empty values come back unchanged, and so do values PasswordEncryption already
    /// recognises as encrypted, so calling this twice doesn't encrypt a value twice. The password
    /// is built from the client id, so DecryptTseParameter needs that same client id to read the
    /// value back.
    /// </summary>
    public static string EncryptTseParameter(Guid clientId, string parameterValue)
    {
        if (string.IsNullOrEmpty(parameterValue) || PasswordEncryption.IsEncryptedPasswordString(parameterValue))
        {
            return parameterValue;
        }
        // The salt bytes are turned back into a UTF-8 string here and again in decryption; both
        // sides must use the same text.
        return PasswordEncryption.EncryptString(parameterValue, $"PW$-{clientId}", Encoding.UTF8.GetString(_tseEncryptionSalt));
    }

    /// <summary>
    /// Mirror of EncryptTseParameter: values not recognised as encrypted, including null and empty
    /// ones, are returned as they are, so plain stored values keep working.
    /// </summary>
    public static string DecryptTseParameter(Guid clientId, string parameterValueEncrypted)
    {
        if (string.IsNullOrEmpty(parameterValueEncrypted) || !PasswordEncryption.IsEncryptedPasswordString(parameterValueEncrypted))
        {
            return parameterValueEncrypted;
        }

        return PasswordEncryption.DecryptPasswordString(parameterValueEncrypted, $"PW$-{clientId}", Encoding.UTF8.GetString(_tseEncryptionSalt));
    }

    /// <summary>
    /// Argument checks come first: an empty Guid is reported as ArgumentNullException, and a
    /// missing parameter list as NullReferenceException. For a required parameter that is absent,
    /// First throws InvalidOperationException; if the name appears more than once, the first entry
    /// wins.
    /// </summary>
    public static string GetTseParameter(TseConfiguration configuration, Guid clientId, string parameterName, bool optional = false)
    {
        if (configuration is null) throw new ArgumentNullException(nameof(configuration));
        if (clientId == Guid.Empty) throw new ArgumentNullException(nameof(clientId));
        if (string.IsNullOrEmpty(parameterName)) throw new ArgumentNullException(nameof(parameterName));
        if (configuration.TseParameter is null) throw new NullReferenceException("TseParameter not set.");

        // Only an absent name gives null; a parameter that is present with an empty value returns
        // that empty value.
        if (optional && configuration.TseParameter!.All(f => f.ParameterName != parameterName))
        {
            return null;
        }

        var foundParam = configuration.TseParameter!.First(f => f.ParameterName == parameterName).ParameterValue;
        // E.g. a stored encrypted admin pin is returned decrypted with this client's id, while a
        // plain value such as a max-clients count is returned untouched.
        if (!string.IsNullOrEmpty(foundParam) && PasswordEncryption.IsEncryptedPasswordString(foundParam))
        {
            return DecryptTseParameter(clientId, foundParam);
        }
        return foundParam;
    }

    /// <summary>
    /// One static salt is shared by every client and every driver; encryption and decryption both
    /// read this array.
    /// </summary>
    private static readonly byte[] _tseEncryptionSalt = Encoding.UTF8.GetBytes("<TSE_ENCRYPTION_SALT>");

    /// <summary>
    /// Every driver logs under the fixed name "TseBase" that is passed to LoggingBase.
    /// </summary>
    protected TseDriverBase(Microsoft.Extensions.Logging.ILogger logger) : base(logger, "TseBase")
    {

    }

    /// <summary>
    /// Builds a new list on each call, so a caller that changes an entry affects no other caller.
    /// Four drivers are listed, each with UseGuid false, and SwissbitCloud is marked Deprecated.
    /// The ranges and lengths in the descriptions, such as 1 to 15 max clients, are only text here;
    /// this method enforces none of them.
    /// </summary>
    public static List<TseDriverInfo> GetTseDriverInfos()
    {
        return new List<TseDriverInfo>
        {
            new() { TseDriver = TseDriver.Fiskaly,
                UseGuid = false,
                Parameters = new List<ParameterInfo>
                {
                    new() {Name = FiskalyCloud_ApiKeyParameterName, Caption = "Api key", Description = "Given api key from fiskaly for communication with cloud tse. At automatic provisioning leave empty.", Required = false, Encrypted = true, ClientEncrypted = true},
                    new() {Name = FiskalyCloud_ApiSecretParameterName, Caption = "Api secret", Description = "Given api secret from fiskaly for communication with cloud tse. At automatic provisioning leave empty.", Required = false, Encrypted = true, ClientEncrypted = true},
                    new() {Name = FiskalyCloud_TseAdminPukParameterName, Caption = "Admin Puk", Description = "The puk for resetting the admin pin. Must be at least 10 characters long.", Encrypted = true, Required = false, ClientEncrypted = true },
                    new() {Name = FiskalyCloud_TseAdminPinParameterName, Caption = "Admin Pin", Description = "The admin pin for special secured operations. Must be at least 6 characters long.", Encrypted = true, Required = true, ClientEncrypted = true },
                    new() {Name = FiskalyCloud_TseMaxClientsParameterName, Caption = "Max Clients per Tse", Description = "Defines the maximum numbers of clients per tse (default: 5, min: 1, max: 15)", Encrypted = false, PortalHidden = false },
                    new() {Name = FiskalyCloud_TseConnectionTimeout, Caption = "Fiskaly connection timeout", Description = "Defines the timeout when connecting to fiskaly and requesting data from fiskaly. Default is 5000ms. If value is smaller 500 or greater 10000 default value is used.", Encrypted = false, Required = false, ClientEncrypted = false}
                }
            },
            new() { TseDriver = TseDriver.Swissbit,
                UseGuid = false,
                Parameters = new List<ParameterInfo>
                {
                    new() {Name = SwissbitHardware_AdminPukParameterName, Caption = "Admin puk", Description = "The admin puk for the hardware tse. 6 digits.", Required = true, Encrypted = true},
                    new() {Name = SwissbitHardware_AdminPinParameterName, Caption = "Admin pin", Description = "The admin pin for the hardware tse. 5 digits.", Required = true, Encrypted = true},
                    new() {Name = SwissbitHardware_TimeAdminPinParameterName, Caption = "Time admin pin", Description = "The time admin pin for the hardware tse. 5 digits.", Required = true, Encrypted = true},
                    new() {Name = SwissbitHardware_SecuritySeedParameterName, Caption = "Security Seed", Description = "The security seed to initial pin/puk calculation. Default for Swissbit 'SwissbitSwissbit'. Can be omitted", Required = false, Encrypted = false}
                }
            },
            new() { TseDriver = TseDriver.SwissbitCloud,
                Deprecated = true,
                UseGuid = false,
                Parameters = new List<ParameterInfo>
                {
                    new() { Name = SwissbitCloudTse_ErsCodeParameterName, Caption = "Ers code for authentication to swissbit cloud connector", Description = "Use 'AUTO' for automatic provisioning.", Required = true, Encrypted = true},
                    new() { Name = SwissbitCloudTse_ConnectorUrlParameterName, Caption = "Connector url", Description = "Base url to the local cloud connector, default: http://localhost:20001. Use 'AUTO' for automatic search from port 20001 to 20010.", Required = false, Encrypted = false},
                    new() { Name = SwissbitCloudTse_FccIdParameterName, Caption = "Swissbit Fiscal Cloud Connector-Id", Description = "Needed to install fiscal cloud connector software.", Required = false, Encrypted = true, PortalHidden = true},
                    new() { Name = SwissbitCloudTse_FccSecretParameterName, Caption = "FCC Install Password", Description = "Needed to install fiscal cloud connector software", Required = false, Encrypted = true, PortalHidden = true},
                    new() { Name = SwissbitCloudTse_TseSerialParameterName, Caption = "Configured Tse Serial No.", Description = "Needed to install fiscal cloud connector software", Required = false, Encrypted = true, PortalHidden = true}
                }
            },
            new() { TseDriver = TseDriver.SwissbitCloud2,
                UseGuid = false,
                Parameters = new List<ParameterInfo>
                {
                    new() { Name = SwissbitCloud2Tse_TseSerialNumberParameterName, Caption = "TSE Serial Number", Description = "Given serial number for communication with cloud tse. At automatic provisioning leave empty.", Required = false, Encrypted = true, ClientEncrypted = true},
                    new() { Name = SwissbitCloud2Tse_TseAccessTokenParameterName, Caption = "TSE Access Token", Description = "Given api secret for communication with cloud tse. At automatic provisioning leave empty.", Required = false, Encrypted = true, ClientEncrypted = true}
                }
            }
        };
    }

    /// <summary>
    /// Returns null when the driver has no catalogue entry. The full list is rebuilt on each call,
    /// so a caller needing several lookups can call the parameterless overload once instead.
    /// </summary>
    public static TseDriverInfo GetTseDriverInfos(TseDriver driver)
    {
        return GetTseDriverInfos().FirstOrDefault(f => f.TseDriver == driver);
    }

}
