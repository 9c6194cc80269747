/*
 * Checks and builds Hungarian fiscal responses. CheckCountryAdditionalFields uses reflection to
 * treat the names of this class's other public static methods as required keys in an
 * additional-fields dictionary. GetFiscalResponseHungary wraps its arguments in a FiscalResponse
 * for Hungary.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Reflection;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Implementation.Hungary;
using System.Collections.ObjectModel;
using NorleZo.Fiscalisation.Model.Document;
using NorleZo.Common;
using NorleZo.Fiscalisation.Model;

namespace NorleZo.Fiscalisation.Implementation.Hungary
{
    public class FiscalResponseHungary
    {
        public static void CheckCountryAdditionalFields(ReadOnlyDictionary<string, object> additionalFields)
        {
            if (additionalFields == null)
            {
                throw new ArgumentNullException(nameof(additionalFields));
            }

            // Only public static methods declared on this class are listed, because
            // FlattenHierarchy is not set. Adding another public static method here therefore adds
            // another required field name.
            var methodInfo = typeof(FiscalResponseHungary).GetMethods(BindingFlags.Static | BindingFlags.Public);

            foreach (MethodInfo info in methodInfo)
            {
                // The two helper methods are skipped, so their names are never demanded as keys.
                if (info.Name == nameof(CheckCountryAdditionalFields) ||
                    info.Name == nameof(GetFiscalResponseHungary))
                {
                    continue;
                }
                // The check goes by key only. A key that is present with a null value still
                // passes.
                if (!additionalFields.ContainsKey(info.Name))
                {
                    throw new MissingMemberException("Field \'" + info.Name + "\' does not exist.");

                }
            }
        }

        public static FiscalResponse GetFiscalResponseHungary(int fiscalisationDocumentNumber,
            string fiscalDocumentNumber,
            List<DocumentTaxPosition> taxPositions,
            long fiscalDocumentStartTime,
            string signature,
            string cashRegisterId,
            string printMessage,
            string errorDescription)
        {
            // This starts empty, so the response carries no Hungarian additional fields. The
            // string dictionary passed below is also new and empty.
            var additionalFields = new Dictionary<string, object>();

            // errorDescription is passed by name, while every earlier argument is matched by
            // position.
            return new FiscalResponse(FiscalCountry.Hungary, fiscalisationDocumentNumber,
                fiscalDocumentNumber,
                taxPositions,
                fiscalDocumentStartTime,
                signature,
                cashRegisterId,
                printMessage,
                new Dictionary<string, string>(),
                additionalFields,
                errorDescription: errorDescription);
        }
    }
}
