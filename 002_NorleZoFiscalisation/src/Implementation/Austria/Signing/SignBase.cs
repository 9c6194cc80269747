/*
 * Common base for receipt signing devices. It owns the signing flow, while subclasses provide the
 * certificate lookup, the authority lookup and the raw signing call. Sign writes the certificate
 * serial and issuer code into the receipt line before calling SignExecute, then stores the
 * returned signature on the same line. The class also converts issuer enums to and from their
 * short codes and extracts the signature part of a JWS. It also publishes the configuration
 * parameters each supported driver expects.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using NorleZo.Fiscalisation.Implementation.Austria.Dep;
using NorleZo.Fiscalisation.Implementation.Austria.FonService;
using NorleZo.Fiscalisation.Configuration;
using Microsoft.Extensions.Logging;
using System.Linq;

namespace NorleZo.Fiscalisation.Implementation.Austria.Signing
{
    public abstract class SignBase
    {
        /// <summary>
        /// Required at construction, because a null logger throws here; subclasses can therefore
        /// log without null checks.
        /// </summary>
        protected ILogger Logger;
        public abstract SecurityCertificateType CertificateType { get; }
        public abstract SignDeviceState SignDeviceState { get; }

        public abstract Certificate GetCertificate(bool throwException = false);
        public abstract SecurityCertificateIssuer GetCertificateAuthority();

        protected abstract string SignExecute(ReceiptLine receipt);

        public SignBase(ILogger logger)
        {
            this.Logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        /// <summary>
        /// Filled by subclasses' GetCertificate; once Certificate is set, Sign skips the device
        /// lookup.
        /// </summary>
        public string Serial { get; protected set; }
        public Signing.Certificate Certificate { get; protected set; }

        /// <summary>
        /// When true, Sign returns an empty string without contacting the device or changing the
        /// receipt line.
        /// </summary>
        internal bool DisableSignageForTest { get; set; }

        /// <summary>
        /// Order matters: the serial and issuer code must be on the line before SignExecute, since
        /// the drivers send the line's string form.
        /// </summary>
        public string Sign(ReceiptLine receiptLine)
        {
            if (receiptLine == null)
            {
                throw new ArgumentNullException(nameof(receiptLine));
            }

            if (DisableSignageForTest)
            {
                return string.Empty;
            }

            // Uses the cached certificate when present, otherwise asks the device, and the HSM
            // drivers cache what they fetch. A null result, from a lookup that failed without
            // throwing, stops signing.
            Signing.Certificate cert = Certificate ?? GetCertificate();

            if (cert == null)
            {
                throw new InvalidOperationException("Cannot get certificate from signature device.");
            }

            receiptLine.Certificate = cert.CertificateSerialHex;
            // The authority lookup runs on every call, and its enum is turned into the short code;
            // PrimeSign becomes AT3, while Unkown throws NotSupportedException.
            receiptLine.CertificateIssuer = GetCertificateIssuerString(GetCertificateAuthority());
            Logger.LogDebug($"Sign for receiptline '{receiptLine}' requested.");
            string signature = SignExecute(receiptLine);
            // Stored even when empty, which is what the drivers return after a failed request.
            receiptLine.Signature = signature;
            if (!string.IsNullOrEmpty(signature))
            {
                Logger.LogDebug($"Signature '{signature}' received for request.");
            }
            return signature;
        }

        protected string SignatureFromJws(string jws)
        {
            // A compact JWS has the form header.payload.signature, so for a.b.c this returns c;
            // input with fewer than three parts yields an empty string.
            string[] jwsSigValues = jws.Split('.');
            if (jwsSigValues.Length >= 3)
            {
                return jwsSigValues[2];  //3. part contains the signature
            }
            return "";
        }

        /// <summary>
        /// Inverse of GetCertificateIssuerFromString for the four known issuers; any other value,
        /// such as Unkown, throws NotSupportedException.
        /// </summary>
        public static string GetCertificateIssuerString(SecurityCertificateIssuer issuer)
        {
            switch (issuer)
            {
                case SecurityCertificateIssuer.ATrust:
                    return "AT1";

                case SecurityCertificateIssuer.GlobalTrust:
                    return "AT2";

                case SecurityCertificateIssuer.PrimeSign:
                    return "AT3";

                case SecurityCertificateIssuer.Test:
                    return "AT9";

                default:
                    throw new NotSupportedException($"Given issuer '{issuer}' is not supported.");
            }
        }

        /// <summary>
        /// Matching ignores case, so at3 gives PrimeSign. Empty input throws ArgumentNullException,
        /// and any other code throws NotImplementedException.
        /// </summary>
        public static SecurityCertificateIssuer GetCertificateIssuerFromString(string certificateIssuer)
        {
            if (string.IsNullOrEmpty(certificateIssuer))
            {
                throw new ArgumentNullException(nameof(certificateIssuer));
            }
            switch (certificateIssuer.ToUpper())
            {
                case "AT1":
                    return SecurityCertificateIssuer.ATrust;

                case "AT2":
                    return SecurityCertificateIssuer.GlobalTrust;

                case "AT3":
                    return SecurityCertificateIssuer.PrimeSign;

                case "AT9":
                    return SecurityCertificateIssuer.Test;

                default:
                    throw new NotImplementedException($"Given certificateIssuer: '{certificateIssuer}' is not supported.");
            }
        }

        /// <summary>
        /// Builds a new list on each call, with one entry for each of the three HSM drivers. Each
        /// parameter Name matches a constructor parameter of that driver, and credentials, key
        /// label and key id are flagged Encrypted.
        /// </summary>
        public static List<SignDeviceDriverInfo> GetSignDeviceDriverInfos()
        {
            return new List<SignDeviceDriverInfo>
            {
                new SignDeviceDriverInfo
                {
                    SignDeviceDriver = SignDeviceDriver.ATrustHsm,
                    Parameters = new List<ParameterInfo>
                    {
                        new ParameterInfo
                        {
                            Caption = "Username",
                            Description = "The username for the a-trust hsm service account.",
                            Name = "username",
                            Required = true,
                            Encrypted = true
                        },
                        new ParameterInfo
                        {
                            Caption = "Password",
                            Description = "The password for the a-trust hsm service account.",
                            Name = "password",
                            Required = true,
                            Encrypted = true
                        },
                        new ParameterInfo
                        {
                            Caption = "Test-Url",
                            Description = "The base url of the service connection. Should only be used for test connections.",
                            Name = "testUrl",
                            Required = false,
                            Encrypted = false
                        }
                    }
                },
                new SignDeviceDriverInfo
                {
                    SignDeviceDriver = SignDeviceDriver.ATrustHsmLocal,
                    Parameters = new List<ParameterInfo>
                    {
                        new ParameterInfo
                        {
                            Caption = "Base-Url",
                            Description = "The base url of the service connection. ",
                            Name = "baseUrl",
                            Required = false,
                            Encrypted = false
                        },
                        new ParameterInfo
                        {
                            Caption = "Key-Label",
                            Description = "The key label for the a-trust hsm local service account.",
                            Name = "keyLabel",
                            Required = true,
                            Encrypted = true
                        },
                        new ParameterInfo
                        {
                            Caption = "Username",
                            Description = "The username for the a-trust hsm local service account.",
                            Name = "username",
                            Required = true,
                            Encrypted = true
                        },
                        new ParameterInfo
                        {
                            Caption = "Password",
                            Description = "The password for the a-trust hsm local service account.",
                            Name = "password",
                            Required = true,
                            Encrypted = true
                        }
                    }
                },
                new SignDeviceDriverInfo
                {
                    SignDeviceDriver = SignDeviceDriver.PrimeSignHsm,
                    Parameters = new List<ParameterInfo>
                    {
                        new ParameterInfo
                        {
                            Caption = "Base-Url",
                            Description = "The base url of the service connection. ",
                            Name = "baseUrl",
                            Required = true,
                            Encrypted = false
                        },
                        new ParameterInfo
                        {
                            Caption = "Key-Id",
                            Description = "The key-id for the primeSign service account.",
                            Name = "keyId",
                            Required = true,
                            Encrypted = true
                        },
                        new ParameterInfo
                        {
                            Caption = "Username",
                            Description = "The username for the primeSign service account.",
                            Name = "username",
                            Required = true,
                            Encrypted = true
                        },
                        new ParameterInfo
                        {
                            Caption = "Password",
                            Description = "The password for the primeSign service account.",
                            Name = "password",
                            Required = true,
                            Encrypted = true
                        }
                    }
                },
            };
        }

        /// <summary>
        /// Finds one driver's entry by enum value; a driver missing from the list yields null.
        /// </summary>
        public static SignDeviceDriverInfo GetSignDeviceDriverInfos(SignDeviceDriver driver)
        {
            List<SignDeviceDriverInfo> all = GetSignDeviceDriverInfos();
            if (all == null) { return null; }
            return all.FirstOrDefault(f => f.SignDeviceDriver == driver);
        }

        /// <summary>
        /// Each of the three listed drivers maps to Hsm, and any other driver throws
        /// NotImplementedException.
        /// </summary>
        public static SecurityCertificateType GetSecurityCertificateTypeFromSignDeviceDriver(SignDeviceDriver driver)
        {
            if (driver == SignDeviceDriver.ATrustHsm)
            {
                return SecurityCertificateType.Hsm;
            }
            if (driver == SignDeviceDriver.ATrustHsmLocal)
            {
                return SecurityCertificateType.Hsm;
            }
            if (driver == SignDeviceDriver.PrimeSignHsm)
            {
                return SecurityCertificateType.Hsm;
            }
            throw new NotImplementedException($"Method for sign device driver '{driver.ToString()}' not implemented.");
        }
    }
}
