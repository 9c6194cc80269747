/*
 * Builds the eKasa location-registration request for one fiscal client and serializes it to XML
 * text. GenerateEKasaLocationXML fills a header (request time, the caller's sending count,
 * software id and a fresh random UUID) and the location data (company tax and business
 * identifiers, cash register code, creation time). The location itself comes from
 * GetLocationDataType. CreateXML is a separate step the caller runs on the returned object to get
 * the XML string.
 */
using ICSharpCode.SharpZipLib.Zip;
using NorleZo.Common;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Implementation.Slovakia.eKasa;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Xml.Serialization;
using ServiceReference2;

namespace NorleZo.Fiscalisation.Implementation.Slovakia.eKasa.Mapping {
    public class Location {
        /// <summary>
        /// sendingCount is written into the header unchanged. The request time and the creation
        /// time each read the clock separately, so they can differ slightly.
        /// </summary>
        public static RegisterLocationRequest1 GenerateEKasaLocationXML(FiscalClient fiscalClient,uint sendingCount)
        {
            return new RegisterLocationRequest1()
            {
                RegisterLocationRequest = new RegisterLocationRequest()
                {
                    Header = new RegisterLocationRequestHeaderCType()
                    {
                        RequestDate = DateTime.Now.TruncateMilliseconds(),
                        SendingCount = sendingCount,
                        SwId = Shared.GetSwId(fiscalClient),
                        Uuid = GetUuid()
                    },
                    LocationData = new CashRegisterLocationDataCType()
                    {
                        Dic = fiscalClient.CompanyTaxNumber,
                        Ico = fiscalClient.CompanyBusinessIdenticationNumber,
                        CashRegisterCode = Shared.GetCashRegisterCode(fiscalClient),
                        CreateDate = DateTime.Now.TruncateMilliseconds(),
                        Location = new LocationDataCType() { Item = GetLocationDataType(fiscalClient) }
                    }
                }
            };
        }

        /// <summary>
        /// Generate UUID like: b850a5e3-4803-41e6-91a7-a03467f99ee6
        /// </summary>
        /// <returns>UUID</returns>
        private static string GetUuid()
        {
            return Guid.NewGuid().ToString();
        }

        /// <summary>
        /// Determines the type of location data to be used based on the provided fiscal client configuration.
        /// It checks for GPS coordinates and if found uses them, otherwise it checks for a physical address.
        /// </summary>
        /// <param name="fiscalClient">The fiscal client.</param>
        /// <returns>{GpsCType or PhysicalAddressSRCType}.</returns>
        private static object GetLocationDataType(FiscalClient fiscalClient)
        {
            string gpsAxisX = fiscalClient.GetParameter("GpsAxisX", null);
            string gpsAxisY = fiscalClient.GetParameter("GpsAxisY", null);

            // GPS is used only when both parameters exist and both parse as invariant-culture
            // decimals; e.g. "12.5" parses, while "12,5" fails and drops to the address branch.
            if (gpsAxisX != null && gpsAxisY != null &&
                decimal.TryParse(gpsAxisX, NumberStyles.Float, CultureInfo.InvariantCulture, out decimal longitude) &&
                decimal.TryParse(gpsAxisY, NumberStyles.Float, CultureInfo.InvariantCulture, out decimal latitude))
            {
                // GpsAxisX supplies AxisX and GpsAxisY supplies AxisY; the local variables call
                // them longitude and latitude.
                return new GpsCType() {  AxisX = longitude, AxisY = latitude };
            }

            // The store address takes precedence; the company address is used only when
            // StoreAddress is null.
            Configuration.Address? address = fiscalClient.StoreAddress ?? fiscalClient.CompanyAddress;

            // Setting PropertyRegistrationNumberSpecified to false makes XmlSerializer leave that
            // element out, since no property registration number is mapped.
            return new PhysicalAddressSRCType()
            {
                BuildingNumber = address.StreetNumber,
                Municipality = address.City,
                PostalCode = address.PostalCode,
                PropertyRegistrationNumberSpecified = false,
                StreetName = address.Street
            };
        }

        public static string CreateXML(RegisterLocationRequest1 eKasaLocation)
        {
            XmlSerializerNamespaces nameSpace = new XmlSerializerNamespaces();
            // Mapping the schema namespace to the empty prefix makes it the default namespace, so
            // elements are written without a prefix.
            nameSpace.Add("", "http://financnasprava.sk/ekasa/schema/v2");
            XmlSerializer serializer = new XmlSerializer(typeof(RegisterLocationRequest1));
            using (var stringWriter = new StringWriter())
            {
                serializer.Serialize(stringWriter, eKasaLocation, nameSpace);
                return stringWriter.ToString();
            }
        }
    }
}
