/*
 * Maps writer and workflow manager enum values to concrete instances, with each subclass limiting
 * the values it accepts through the two allowed sets.
 */
using System;
using System.Collections.Generic;
using NorleZo.Fiscalisation.Implementation.Saft.Models;

namespace NorleZo.Fiscalisation.Implementation.Saft.Implementation
{
    public abstract class BaseSaftGeneratorFactory<T> where  T : new()
    {
        protected abstract HashSet<SaftWriterTypesEnum> AllowedWriterTypes { get; }
        protected abstract HashSet<SaftWorkflowManagerTypesEnum> AllowedWorkflowManagerTypes { get; }

        /// <summary>
        /// The allowed-set check runs before the switch, so a value the subclass does not list
        /// fails with NotImplementedException even if a writer exists for it. A listed value with
        /// no case also ends up in NotImplementedException.
        /// </summary>
        protected ISaftStreamWriter<T> CreateWriter(SaftWriterTypesEnum writerType, System.Text.Encoding encoding,
            string identificationString)
        {
            if (!AllowedWriterTypes.Contains(writerType))
            {
                throw new NotImplementedException($"{writerType} is not implemented for this country");
            }
            switch (writerType)
            {
                case SaftWriterTypesEnum.Xml:
                    return new SaftXmlWriter<T>(encoding);
                case SaftWriterTypesEnum.XmlZip:
                    // The zip writer throws ArgumentNullException for a null or blank
                    // identificationString.
                    return new SaftXmlZipWriter<T>(encoding, identificationString);
                default:
                    throw new NotImplementedException($"Serializer {writerType} is not implemented");
            }
        }
        
        /// <summary>
        /// dateFrom and dateTo are used only by the date-based managers; the closing-identifier
        /// managers ignore them.
        /// </summary>
        protected ISaftWorkflowManager CreateWorkflowManager(SaftWorkflowManagerTypesEnum saftWorkflowManagerType, DateTime dateFrom, DateTime dateTo)
        {
            if (!AllowedWorkflowManagerTypes.Contains(saftWorkflowManagerType))
            {
                throw new NotImplementedException($"{saftWorkflowManagerType} is not implemented for this country");
            }
            switch (saftWorkflowManagerType)
            {
                case SaftWorkflowManagerTypesEnum.ByClosingIdentifier_NoExportPerClose:
                    return new SaftClosingIdentifierWorkflowManager(false);
                case SaftWorkflowManagerTypesEnum.ByClosingIdentifier_ExportPerClose:
                    return new SaftClosingIdentifierWorkflowManager(true);
                // Both date-based managers are built with the audit log turned off, so they never
                // request audit log pushes. Daily and monthly differ only in the first flag.
                case SaftWorkflowManagerTypesEnum.ByDate_Daily:
                    return new SaftDateWorkflowManager(true, false, dateFrom, dateTo);
                case SaftWorkflowManagerTypesEnum.ByDate_Monthly:
                    return new SaftDateWorkflowManager(false, false, dateFrom, dateTo);
                default:
                    throw new NotImplementedException($"{saftWorkflowManagerType} is not implemented for Denmark");
            }
        }
    }
}
